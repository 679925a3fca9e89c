/*
 * Shows the fishing swipe hint on Execute and completes when FishingSystem raises
 * OnTutorialCompleteSwipe, hiding the message before the callback runs.
 */
using System;
using HelperSystem.Data;
using UnityEngine;

namespace HelperSystem.Actions.Fishing {
	public class ActionFishingSwipe : AbstractHelperAction {


		private const int DEFAULT_CANVAS_ORDER = 10;

		public ActionFishingSwipe(Action<HelperMessageType> callback) {
			this.OnCompleteAction = callback;
			this._messageType = HelperMessageType.FishingSwipe;
			// Subscribed at construction, not in Execute; global:: is needed because the enclosing
			// HelperSystem.Actions.Fishing namespace hides the top-level Fishing namespace.
			global::Fishing.FishingSystem.OnTutorialCompleteSwipe += this.FishingSystem_OnTutorialCompleteSwipe;

		}

		private void FishingSystem_OnTutorialCompleteSwipe() {
			// Removing the handler first makes completion fire once per instance.
			global::Fishing.FishingSystem.OnTutorialCompleteSwipe -= this.FishingSystem_OnTutorialCompleteSwipe;
			HelperController.Instance.UIController.HideMessage();
			this.RaiseOnCompleteAction();
		}

		public override void Execute() {
			HelperController.Instance.UIController.ShowMessage(this.GetData(), false);
			HelperController.Instance.UIController.SetCanvasOrder(DEFAULT_CANVAS_ORDER);
		}
	}
}
