/*
 * Spawns one copy of the prefab at this object's position on Awake. If the copy has a DB_Core, it
 * is turned into a pickup that falls under physics.
 */
using UnityEngine;

public class SimpleInstantiateScript : MonoBehaviour {

    public static SimpleInstantiateScript instance;

	public GameObject prefab;

	private GameObject spawned;

	public void Awake()
	{
		if (this.spawned == null)
		{
			this.spawned = Instantiate(prefab,transform.position,Quaternion.identity);
            GameItems.DB_Core db = this.spawned.GetComponent<GameItems.DB_Core>();
            if (db)
            {
                // A DB_Core copy must also carry a Rigidbody and a BoxCollider.
                // GetComponentInChildren also searches the object itself, so it may return the
                // same collider again.
                db.isPickupAble = true;
                spawned.GetComponent<Rigidbody>().useGravity = true;
                spawned.GetComponent<Rigidbody>().isKinematic = false;
                spawned.GetComponent<BoxCollider>().isTrigger = false;
                spawned.GetComponentInChildren<BoxCollider>().isTrigger = false;
            }
        }
	}
}
