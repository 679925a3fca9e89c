using UnityEngine;
using GALMEZA.Interfaces.Survival;
namespace GALMEZA.Reusable.Scriptable.Powerups {
	/// <summary>
	/// Multiplies the target's speed.
	/// </summary>
	public class SpeedupContiniousEffect : SimpleContiniousEffect {

		public float  SpeedFactor;


		public SpeedupContiniousEffect():base(){
		}




		public override void ApplyTo (GameObject go){
			ISpeed survivalStat=go.GetComponent<ISpeed>();
			if (survivalStat!=null){
				survivalStat.Speed.CurrentValue*=SpeedFactor;
			}
			base.ApplyTo(go);
		}

	}
}
