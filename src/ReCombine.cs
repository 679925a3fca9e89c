/*
 * Editor helper that reassigns meshes across the hierarchy under treeTopGO, from its context menu
 * and in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ReCombine : MonoBehaviour {

    [SerializeField]
    public bool recombine;

    [SerializeField]
    private Mesh[] TopsMeshes;

    Rigidbody temp_rb;

    Transform[] childrenTops;

    [SerializeField]
    public GameObject treeTopGO;

	// Use this for initialization
	void Start ()
    {

	
	}


    [ContextMenu("ReCombineTops")]
    public void ReCombineTops()
    {
        
        temp_rb = treeTopGO.GetComponent<Rigidbody>();
        // GetComponentsInChildren includes treeTopGO itself, so its own MeshFilter is filled
        // first.
        childrenTops = treeTopGO.GetComponentsInChildren<Transform>();

        int TopsMeshesCount = 0;


        for (int i = 0; i != childrenTops.Length; i++)
        {

            MeshFilter temp_filter = childrenTops[i].gameObject.GetComponent<MeshFilter>();

            // Meshes are assigned in order; once TopsMeshes runs out, the remaining filters keep
            // their meshes.
            if (temp_filter != null && TopsMeshesCount != TopsMeshes.Length)
            {
                temp_filter.mesh = TopsMeshes[TopsMeshesCount];
                TopsMeshesCount++;
            }

        }
    }
}
