/*
 * Runs the third tutorial step: it shows its message and completes on the first UserControl.onUse
 * after Execute, raising the callback before hiding the message.
 */
using System;
using System.Collections;
using UnityEngine;

namespace HelperSystem.Actions {

	public class ActionTutorialPhase3 : AbstractHelperAction {

		private const float WAIT_TIME = 3f;
		private const int DEFAULT_CANVAS_ORDER = 10;
		private bool _isUseClicked;

		public ActionTutorialPhase3(Action<HelperMessageType> callback) {
			this.OnCompleteAction = callback;
			this._messageType = HelperMessageType.TutorialPhase3;
		}

		public override void Execute() {
			// Reset so that a repeated Execute waits for a fresh use.
			_isUseClicked = false;
			HelperController.Instance.UIController.SetCanvasOrder(DEFAULT_CANVAS_ORDER);
			HelperController.Instance.StartCoroutine(this.WaitCoroutine());
		}

		private IEnumerator WaitCoroutine() {
			UserControl.onUse += OnUseCallback;
			HelperController.Instance.UIController.ShowMessage(this.GetData(), false);
			yield return new WaitUntil(() => _isUseClicked);
			this.RaiseOnCompleteAction();
			HelperController.Instance.UIController.HideMessage();
		}

		private void OnUseCallback()
		{
			// Unsubscribes itself, so one use completes the step and later uses no longer reach
			// this handler.
			UserControl.onUse -= OnUseCallback;
			_isUseClicked = true;
		}
	}
}
