/*
 * A placeable building piece built on the DB_Core pickup. Place raises itemPlaced unless restoring
 * from a save, then forwards Place to the object's other PlaceAble components. It registers any
 * GameWorkbench with CraftManager, makes the box colliders solid, enables mesh colliders on the
 * listed objects and activates the listed objects. Unplace reverses the collider and activation
 * steps only. Collider bounds give the item's size and its offset from the pivot, and the
 * remaining fields configure combining, grid placement and a height check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameItems;
using UI;

namespace GameItems
{
    public class PlaceItem : DB_Core, PlaceAble
    {
        public int placingID;
        public bool requierCombine;
        public bool normalize;
        public bool convex;

        private Collider _collider;

        public static event Action itemPlaced;

        public void Place( bool isFromSave = false )
        {
            // Restored placements stay silent, so only live placements notify listeners.
            if( !isFromSave && itemPlaced != null )
                itemPlaced();
            var ps = GetComponents<PlaceAble>();
            foreach( var p in ps )
            {
                // GetComponents also returns this component, so it is skipped to keep Place from
                // calling itself.
                if( p == this ) continue;
                Debug.LogWarning( "Place()" );
                p.Place( isFromSave );
            }
            AddWorkBench();
            // Called with the default false, so the box colliders stop being triggers once placed.
            if( enableTriggers ) EnableTriggers();
            AddMeshCollider();
            ActivetaObjects();
        }
        /// <summary>
        /// Unlike Place, this neither removes the workbench from CraftManager nor forwards to other
        /// PlaceAble components.
        /// </summary>
        public void Unplace()
        {
            EnableTriggers( true );
            AddMeshCollider( false );
            ActivetaObjects( false );
        }
        public void ActivetaObjects( bool state = true )
        {
            // activate must be assigned, since iterating a null array throws.
            foreach( var item in activate )
            {
                item.SetActive( state );
            }
        }

        public void AddWorkBench()
        {
            var workbench = GetComponent<GameWorkbench>();
            if( workbench != null )
                CraftManager.instance.AddWorkBench( workbench.WbStates );
        }

        /// <summary>
        /// Enables or disables each listed object's MeshCollider. When an object has none and state
        /// is true, it destroys that object's first Collider and adds a MeshCollider. Disabling
        /// never restores the removed collider.
        /// </summary>
        public void AddMeshCollider( bool state = true )
        {
            if( addMeshColider.Length == 0 ) return;
            foreach( var go in addMeshColider )
            {
                if( go.GetComponent<MeshCollider>() )
                {
                    go.GetComponent<MeshCollider>().enabled = state;
                }
                else if( state )
                {
                    Destroy( go.GetComponent<Collider>() );
                    go.AddComponent<MeshCollider>();
                }
            }
        }

        public GameObject[] addMeshColider;

        public Collider ItemCollider
        {
            get
            {
                // Looks on this object first and then in its children, and caches the result.
                if( !_collider )
                {
                    _collider = GetComponent<Collider>() ?? GetComponentInChildren<Collider>();
                }
                if( !_collider )
                {
                    Debug.Log( "Collider not found" );
                }
                return _collider;
            }
        }

        public Vector3 ItemSize
        {
            get { return ItemCollider.bounds.size; }
        }

        public Vector3 ItemPosition
        {
            // Offset of the bounds centre from the pivot, on world axes. For example, a pivot at
            // (0,0,0) with the bounds centre at (0,1,0) gives (0,1,0).
            get { return ItemCollider.bounds.center - transform.position; }
        }



        private bool IsHightDifference()
        {
            return true;
        }

        public Behaviour[] activateBeh;
        public GameObject[] activate;

        public List<AllItems> combineName;
        public List<CombinedPoints> combineBuildName;

        public BuildingTypes buildingType;

        public string[] crossTags;
        public bool enableTriggers = true;
        public bool isCheckCollisions = true;

        public struct CheckHightDifference
        {
            public bool isCheckDif;
            public Vector3 rayOffSet;
            public float maxHeightDif;
        }
        public bool isCheckDif;
        public Vector3 rayOffSet;
        public float maxHeightDif;

        public int matrixId;
        public Vector2 pointDelta;
        public bool isMatrixPart;

        private void OnDrawGizmos()
        {
            // Shows the height-check ray, starting at rayOffSet from the position and running
            // maxHeightDif down along local up.
            Gizmos.DrawRay( transform.position + rayOffSet, -transform.up * maxHeightDif );
        }

        public void EnableTriggers(bool isTrigger = false)
        {
            // Does nothing when enableTriggers is false, which also makes Unplace leave the
            // colliders as they are.
            if (!enableTriggers)
                return;

            var _colliders = new List<BoxCollider> ();

            var bc = GetComponent<BoxCollider> ();
            if (bc != null)
                _colliders.Add (bc);
            // GetComponentsInChildren also returns the root's own collider, so it may be listed
            // twice. It simply gets the same value both times.
            foreach (var _bc in GetComponentsInChildren<BoxCollider>()) {
                _colliders.Add (_bc);
            }

            foreach (var bcInList in _colliders) {
                bcInList.isTrigger = isTrigger;
            }
        }

        public Vector3 deltaRotation;
    }

}
