/*
 * Tap target for hooking: the button is centred during the tutorial and placed randomly otherwise,
 * and a tap hides its hint and raises the static pull event that FishingSystem handles.
 */
namespace Fishing{
	using UnityEngine;
	using System.Collections;
	using System;
	using GALMEZA.Patterns;

	public class FishingTapButton : MonoBehaviour {

		Transform _transform;

		Transform transform {
			get{ 
				return _transform ?? (_transform = gameObject.transform);
			}
		}

		[SerializeField] Transform rotateImage;
		[SerializeField] GameObject tip;
		[SerializeField] Vector4 randVector2;

		public static event Action pull;


		void OnEnable(){
			if (FishingSystem.Instance.IsFishTutorualActive) {
				transform.localPosition = Vector3.zero;
			}else{
				Randomize ();
			}
		}

		public void Pull(){
			SetTip (false);			
			if (pull != null) {
				pull ();
			}
		}

		/// <summary>
		/// Each call restarts Retip, which turns the hint back on after one second, so a tap hides
		/// it for about a second.
		/// </summary>
		public void SetTip(bool state){
			tip.SetActive (state);
			if (retip != null) {
				StopCoroutine (retip);
			}
			retip = Retip ();
			StartCoroutine (retip);
		}

		IEnumerator retip;

		IEnumerator Retip(){
			yield return new WaitForSeconds (1);
			SetTip (true);
		}

		void Randomize(){
			// x is picked from randVector2.x..y and y from randVector2.z..w.
			transform.localPosition = new Vector3 (UnityEngine.Random.Range (randVector2.x, randVector2.y), UnityEngine.Random.Range(randVector2.z, randVector2.w), 0);
		}
	}
}
