/*
 * While enabled, shifts a player limb's IK goal by a fixed offset, and takes it away when
 * disabled, so each enable must be paired with a disable.
 */
using UnityEngine;

public class WeaponOffset : MonoBehaviour {

	[SerializeField]
	private Vector3 weaponOffset;

	/// <summary>
	/// Index into the animator's limbs, limited to 0 or 1.
	/// </summary>
	[Range(0,1)]
	[SerializeField]
	private int limb;

	void OnEnable ()
	{
		GALMEZA.Patterns.Singleton<PlayerAnimator>.instance.limbs[limb].goalTargetTrans.localPosition += weaponOffset;
	}

	void OnDisable ()
	{
		Debug.Log("ASDOHJASOJBDHASPODASOJUBDASPO:DNJ");
		GALMEZA.Patterns.Singleton<PlayerAnimator>.instance.limbs[limb].goalTargetTrans.localPosition -= weaponOffset;
	}
}
