/*
 * ScriptableObject asset, creatable from the Create menu, holding missed and empty key lists of
 * the same LocalizationLogUnit entries the logger keeps.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LocalizationHelpers
{
    [CreateAssetMenu(fileName = "LocalizationLoggerSO")]
    public class LocalizationLoggerSo : ScriptableObject
    {
        #region FIELDS
        [HideInInspector]
        public List<LocalizationLogUnit> _missedKeys = new List<LocalizationLogUnit>();
        [HideInInspector]
        public List<LocalizationLogUnit> _emptyKeys = new List<LocalizationLogUnit>();
        #endregion
    }
}
