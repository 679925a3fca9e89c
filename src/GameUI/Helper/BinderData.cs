using System;
using System.Collections.Generic;
using HelperSystem;
using UnityEngine;

namespace GameUI.Helper
{
    /// <summary>
    /// UI objects that are lifted onto the helper canvas while the message of MessageType is shown.
    /// </summary>
    [Serializable]
    public class BinderData
    {
        public HelperMessageType MessageType;
        public List<GameObject> Objects;
        public bool CanCloseHelperWindow;

        [NonSerialized]
        public Dictionary<int, BinderCache> CachedData;
        [NonSerialized]
        public List<Component> AddedUIComponents;
    }
}
