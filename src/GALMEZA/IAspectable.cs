/*
 * A store of string-keyed aspects that hold any object. It offers typed reads, writes, removal, a
 * presence check, and enumeration of every key-value pair.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GALMEZA
{
    public interface IAspectable
    {
        IEnumerable<KeyValuePair<string, object>> Aspects { get; }

        T GetAspect<T>(string key);
        void SetAspect(string key, object value);

        void RemoveAspect(string key);

        bool ContainsAspect(string key);
    }
}
