/*
 * Scatters pooled prefabs over objects tagged with Tag. Random points above the area cast rays
 * straight down, and every tagged hit whose height lies strictly between range.x and range.y
 * spawns a random prefab there. Each spawn is tilted toward the surface, spun about its own up
 * axis, and parented to the hit object or to grassRoot according to SetParent.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GrassGenerator : MonoBehaviour {

    [SerializeField]
    bool GENERATE;
    [SerializeField]
    bool SetParent;
    [SerializeField]
    GameObject[] UsualGrass;
    [SerializeField]
    GameObject[] flowers;
    [SerializeField]
    GameObject[] DryGrass;
    [SerializeField]
    GameObject[] DesertSrass;
    [SerializeField]
    float densityPerMeter;
    [SerializeField]
    Vector3 terrainSize;
    [SerializeField]
    Vector2 range;
    [SerializeField]
    string Tag = "Terrain";


    /// <summary>
    /// The sphere's centre is terrainSize/2 raised by terrainSize.y/2, and its radius is
    /// terrainSize.z/2, so terrainSize (100, 20, 100) gives centre (50, 20, 50) and radius 50.
    /// </summary>
    public Vector3 randomPossition {
        get {
            return terrainSize / 2f + Random.insideUnitSphere * terrainSize.z / 2f + Vector3.up * terrainSize.y / 2f;
        }
    }


    void Generation (GameObject[] prefabs, float maxNum) {

        // maxNum counts rays, not spawns: 2.5 gives three rays, and one ray can spawn on several
        // tagged hits.
        for (int i = 0; i < maxNum; i++) {
            
            RaycastHit[] hitInfo = Physics.RaycastAll (randomPossition, -Vector3.up);
            foreach (RaycastHit h in hitInfo) {
                if (h.transform.tag == Tag) {
                    if (h.point.y < range.y) {
                        if (h.point.y > range.x) {
                            GameObject Obj = SmartPool.Instance.Spawn (prefabs [Random.Range (0, prefabs.Length)], h.point, Quaternion.identity);
                            // Up lies halfway between world up and the normal, so flat ground
                            // keeps (0,1,0) and a wall with normal (1,0,0) gives a 45° lean.
                            Obj.transform.up = Vector3.Normalize (h.normal + Vector3.up);

                            Obj.transform.rotation *= Quaternion.Euler (0f, Random.Range (0, 360), 0f);

                            if (SetParent) {
                                Obj.transform.SetParent (h.transform);
                            } else {


                                Obj.transform.SetParent (grassRoot.transform); 
                            }
                        }
                    }
                }
            }
        }
    }
    GameObject grassRoot;
}
