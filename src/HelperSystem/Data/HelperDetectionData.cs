/*
 * Finds the component of type T on a collider or one of its parents, and remembers the result per
 * collider instance ID so later lookups skip the component search.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HelperSystem.Data
{
    public class HelperDetectionData<T> where T : Component
    {
        public HelperDetectionData()
        {
            _ignored = new List<int>();
            _cachedResources = new Dictionary<int, T>();
        }

        private List<int> _ignored;
        private Dictionary<int, T> _cachedResources;

        /// <summary>
        /// Scratch field that receives the TryGetValue result and the search result; it is shared
        /// across calls.
        /// </summary>
        private T _tempRes;

        public T GetResource( Collider col )
        {
            // A collider that once had no T is skipped at once on every later call.
            if ( _ignored.Contains( col.GetInstanceID() ) )
            {
                return null;
            }

            if ( !_cachedResources.TryGetValue(col.GetInstanceID(), out _tempRes ) )
            {
                // Looks on the collider's own object first, then up the parent chain.
                _tempRes = col.GetComponent<T>() ?? col.GetComponentInParent<T>();
                
                if ( _tempRes == null )
                {
                    // Negative results are cached permanently, so a T added to that object later
                    // is not found.
                    _ignored.Add( col.GetInstanceID() );
                    return null;
                }
                else
                {
                    _cachedResources.Add( col.GetInstanceID(), _tempRes );
                }
            }

            return _tempRes;
        }
    }
}
