/*
 * Runs the first tutorial step. It shows its message and the game canvas and waits for a press. It
 * then ends once the player is 7 units from the position the cutscene reported at Execute, or
 * after 7 seconds of Time.deltaTime, whichever comes first. Analytic events for the press, the
 * release and the end are each sent at most once per instance, before the callback runs and the
 * message hides.
 */
using System;
using System.Collections;
using Cutscenes;
using UnityEngine;


namespace HelperSystem.Actions {

	public class ActionTutorialPhase1 : AbstractHelperAction {

		private const float WAIT_TIME = 3f;
		private const int DEFAULT_CANVAS_ORDER = 10;

		private const string ANALYTIC_CATEGORY = "tutor";
		private const string ANALYTIC_ACTION_BEGIN = "onClick joystic ";
		private const string ANALYTIC_ACTION_END = "onRelease joystic ";
		private const string ANALYTIC_END_TIMER = "endTimerStep ";

		private Vector3 _initialPos;
		private NewGameCutscene _cutscene;

		private float _completeDistance = 7f;

		public ActionTutorialPhase1(Action<HelperMessageType> callback) {
			this.OnCompleteAction = callback;
			this._messageType = HelperMessageType.TutorialPhase1;
		}

		public override void Execute() {
			_cutscene = GameObject.FindObjectOfType<NewGameCutscene>();
			if(_cutscene != null) {
				// Without a cutscene the start position stays zero and GetDeltaDistance returns 0,
				// so only the timer can end the step.
				_initialPos = _cutscene.GetPlayerPosition();
			}

			HelperController.Instance.UIController.SetCanvasOrder(DEFAULT_CANVAS_ORDER);
			HelperController.Instance.StartCoroutine(this.WaitCoroutine());
		}

		private IEnumerator WaitCoroutine() {
			HelperController.Instance.UIController.ShowMessage(this.GetData(), false);
			InterfaceController.Instance.gameCanvas.SetActive(true);
			yield return this.WaitForInput();
			this.CompleteAction();
		}

		private IEnumerator WaitForInput() {
			float waitTimer;
			while(!this.HasInput()) {
				yield return null;
			}
			this.SendOneTimeAnalyticEvent(0, ANALYTIC_CATEGORY, ANALYTIC_ACTION_BEGIN + this.GetHelperMessageID().ToString(), string.Empty);
			waitTimer = 7;

			while(waitTimer > 0) {
				waitTimer -= Time.deltaTime;
				if(this.GetDeltaDistance() >= _completeDistance) {
					waitTimer = 0; 
				}
				// This is checked every frame, but one-time ID 1 means only the first release is
				// tracked.
				if(!this.HasInput()) {
					this.SendOneTimeAnalyticEvent(1, ANALYTIC_CATEGORY, ANALYTIC_ACTION_END + this.GetHelperMessageID().ToString(), string.Empty);
				}
				yield return null;
			}
		}

		private bool HasInput() {
			return Input.GetMouseButton(0) || Input.touchCount > 0;
		}

		private float GetDeltaDistance() {
			return _cutscene == null ? 0f : (_cutscene.GetPlayerPosition() - _initialPos).magnitude;
		}

		private void CompleteAction() {
			this.SendOneTimeAnalyticEvent(2, ANALYTIC_CATEGORY, ANALYTIC_END_TIMER + this.GetHelperMessageID().ToString(), string.Empty);
			this.RaiseOnCompleteAction();
			HelperController.Instance.UIController.HideMessage();
		}
	}
}
