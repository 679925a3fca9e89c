using System;
using System.Collections.Generic;
using System.Globalization;

using Core.Items;

using Newtonsoft.Json;

using UnityEngine;

namespace Shop.Data
{
    /// <summary>
    /// An object described by aspects read from JSON: aspect name -> value, e.g. {"Name": "coins_pack", "iconName": "Coins"}.
    /// </summary>
    public class AspectableObject
    {
        [JsonProperty] private Dictionary<AspectID, string> _aspects;

        /// <summary>
        /// The aspect's value converted to T; default(T) when the aspect is not set.
        /// </summary>
        public T GetAspect<T>(AspectID id)
        {
            string value;
            if (_aspects == null || !_aspects.TryGetValue(id, out value) || value == null)
            {
                return default(T);
            }

            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The sprite that the aspect names, loaded from Resources. False when the aspect is not set or no such sprite exists.
        /// </summary>
        public bool GetAspect(AspectID id, out Sprite sprite)
        {
            string spriteName = GetAspect<string>(id);
            sprite = string.IsNullOrEmpty(spriteName) ? null : Resources.Load<Sprite>(spriteName);
            return sprite != null;
        }
    }
}
