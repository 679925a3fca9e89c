using UnityEngine;
using GALMEZA.Interfaces.Survival;
namespace GALMEZA.Reusable.Scriptable.Powerups {
	/// <summary>
	/// Multiplies the target's speed.
	/// </summary>
	public class SpeedupContiniousEffect : SimpleContiniousEffect {

		public float  SpeedFactor;
		ISpeed _target;


		public SpeedupContiniousEffect():base(){
		}




		public override void ApplyTo (GameObject go){
			ISpeed survivalStat=go.GetComponent<ISpeed>();
			// A pickup while the effect runs only restarts its timer; the speed is multiplied once.
			if (survivalStat!=null && !ContiniousEffectsController.Instance.IsAlreadyAdded(this, GetInstanceID())){
				survivalStat.Speed.CurrentValue*=SpeedFactor;
			}
			_target=survivalStat;
			base.ApplyTo(go);
		}

		public override void Exit (){
			if (_target!=null){
				_target.Speed.CurrentValue/=SpeedFactor;
			}
			base.Exit();
		}

	}
}
