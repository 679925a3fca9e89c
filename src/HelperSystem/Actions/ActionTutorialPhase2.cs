/*
 * Runs the second tutorial step. It shows its message, waits for a press and then counts down 5
 * seconds. Press, release and end analytic events are each sent at most once, before the callback
 * fires and the message hides.
 */
using System;
using System.Collections;
using UnityEngine;


namespace HelperSystem.Actions {

	public class ActionTutorialPhase2 : AbstractHelperAction {

		private const float WAIT_TIME = 3f;
		private const int DEFAULT_CANVAS_ORDER = 10;

		private const string ANALYTIC_CATEGORY = "tutor";
		private const string ANALYTIC_ACTION_BEGIN = "onClick touchPad ";
		private const string ANALYTIC_ACTION_END = "onRelease touchPad ";
		private const string ANALYTIC_END_TIMER = "endTimerStep ";

		public ActionTutorialPhase2(Action<HelperMessageType> callback) {
			this.OnCompleteAction = callback;
			this._messageType = HelperMessageType.TutorialPhase2;
		}

		public override void Execute() {
			HelperController.Instance.UIController.SetCanvasOrder(DEFAULT_CANVAS_ORDER);
			HelperController.Instance.StartCoroutine(this.WaitCoroutine());
		}

		private IEnumerator WaitCoroutine() {
			HelperController.Instance.UIController.ShowMessage(this.GetData(), false);
			yield return this.WaitForInput();
			this.CompleteAction();
		}

		private IEnumerator WaitForInput() {

			float waitTimer;
			
			while (!this.HasInput()) {
				yield return null;
			}
			this.SendOneTimeAnalyticEvent(0, ANALYTIC_CATEGORY, ANALYTIC_ACTION_BEGIN + this.GetHelperMessageID().ToString(), string.Empty);
			waitTimer = 5;

			// Holding input lets the full 5 seconds run. Any frame without input caps the timer at
			// WAIT_TIME, so a release after 1 second (timer 4) drops it to 3, and the step ends
			// about 4 seconds after the press.
			while (waitTimer > 0) {
				// Time.deltaTime follows Time.timeScale, so this countdown stalls while the scale
				// is zero.
				waitTimer -= Time.deltaTime;
				if (!Input.GetMouseButton (0) && Input.touchCount == 0) {
					if (waitTimer > WAIT_TIME) {
						waitTimer = WAIT_TIME;
					}
				}
				if (!this.HasInput()) {
					this.SendOneTimeAnalyticEvent(1, ANALYTIC_CATEGORY, ANALYTIC_ACTION_END + this.GetHelperMessageID().ToString(), string.Empty);
				}
				yield return null;
			}
		}

		private bool HasInput() {
			return Input.GetMouseButton(0) || Input.touchCount > 0;
		}

		private void CompleteAction() {
			this.SendOneTimeAnalyticEvent(2, ANALYTIC_CATEGORY, ANALYTIC_END_TIMER + this.GetHelperMessageID().ToString(), string.Empty);
			this.RaiseOnCompleteAction();
			HelperController.Instance.UIController.HideMessage();
		}
	}
}
