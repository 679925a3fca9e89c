/*
 * TreeManager is a singleton that holds a list of tree objects. TreesToTerrain runs in the editor:
 * ticking setParent reparents each grandchild onto a MeshCollider found below it, and the flag is
 * reset so each tick gives one pass.
 */
using UnityEngine;
using GALMEZA.Patterns;
using System.Collections.Generic;
using System.Linq;

public class TreeManager : Singleton<TreeManager>
{
    public List<GameObject>    trees;
   
}


[ExecuteInEditMode]
public class TreesToTerrain : MonoBehaviour
{
    [SerializeField]
    bool setParent;
    
    void Start()
    {
        
    }
    void Update()
    {
        if (setParent)
        {
            setParent = false;

            foreach (Transform cell in transform)
            {
                // Children are copied to an array first because SetParent removes them from the
                // cell during the loop. Each hit with a MeshCollider reparents, so the last such
                // hit in RaycastAll's result wins.
                foreach( Transform tr in cell.Cast<Transform>().ToArray())
                {
                    foreach (var hit in Physics.RaycastAll(tr.position + Vector3.up * 100, Vector3.down))
                    {
                        if (hit.transform.GetComponent<MeshCollider>())
                        {
                            tr.SetParent(hit.transform);
                        }
                    }
                }
            }

        }
    }
}
