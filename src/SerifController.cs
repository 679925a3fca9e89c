/*
 * Places short-lived marks on hit surfaces. CreateSerif spawns a pooled "Serif" prefab at the hit
 * point for Tree damage only. It turns the mark to face along the surface normal, parents it to
 * the hit object and randomizes its look. It then schedules Despawn, which returns the mark to the
 * pool after DESPAWN_TIME seconds.
 */
using UnityEngine;
using GameItems;
/// <summary>
/// SerifController, appearance of the damage effect.
/// </summary>
public class SerifController : MonoBehaviour {
	public const float	DESPAWN_TIME = 5.0f;


	[SerializeField] Renderer _render;
	[SerializeField] Transform _transform;
	[SerializeField] Material[]	_materials;
	[SerializeField] Vector3 rotation;

	/// <summary>
	/// Creates the serif.
	/// </summary>
	/// <param name="hit">Raycast hit.</param>
	/// <param name="dt">Damage type.</param>
	public static void CreateSerif (RaycastHit hit, DamageType dt)
	{

		GameObject serif= null;

		// Every case except Tree leaves serif null, so the early return below skips them.
		switch (dt) {
		case DamageType.Null:break;
		case DamageType.Animal:break;
		case DamageType.Tree:serif=SmartPool.Instance.Spawn(Resources.Load("Serif") as GameObject, 
                hit.point, Quaternion.identity);break;
		case DamageType.Rock:break;
		}

		if (!serif) {
			return;
		}

		serif.transform.forward = hit.normal;
		// Parenting keeps the mark attached when the hit object moves.
		serif.transform.parent = hit.transform;

		SerifController serifController = serif.GetComponent<SerifController> ();
		serifController.Randomize ();
		// Invoke finds the method by its name string, so renaming Despawn stops the mark from ever
		// being returned to the pool.
		serifController.Invoke ("Despawn", DESPAWN_TIME);
	}

	public void Randomize ()
	{
		// The int overload of Random.Range excludes the maximum, so any index from 0 to Length-1
		// can be picked.
		_render.material = _materials[Random.Range (0, _materials.Length)];
		// Adds a random turn of 30 to 59 degrees around Z.
		_transform.rotation *= Quaternion.Euler(0,0,Random.Range(30,60));
	}

	public void Despawn ()
	{
		SmartPool.Instance.Despawn (gameObject);
	}
}
