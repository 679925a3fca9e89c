/*
 * Shows the fishing tap hint on Execute and completes when FishingSystem raises
 * OnTutorialCompleteTap, hiding the message before the callback runs.
 */
using System;
using HelperSystem.Data;
using Fishing;

namespace HelperSystem.Actions.Fishing {
	public class ActionFishingTap : AbstractHelperAction {

		private const int DEFAULT_CANVAS_ORDER = 10;

		public ActionFishingTap(Action<HelperMessageType> callback) {
			this.OnCompleteAction = callback;
			this._messageType = HelperMessageType.FishingTap;
			// Subscribed at construction and removed in the handler, so a single event completes
			// this instance once.
			FishingSystem.OnTutorialCompleteTap += this.FishingSystem_OnTutorialCompleteTap;
		}

		private void FishingSystem_OnTutorialCompleteTap() {
			global::Fishing.FishingSystem.OnTutorialCompleteTap -= this.FishingSystem_OnTutorialCompleteTap;
			HelperController.Instance.UIController.HideMessage();
			this.RaiseOnCompleteAction();
		}

		public override void Execute() {
			HelperController.Instance.UIController.ShowMessage(this.GetData(), false);
			HelperController.Instance.UIController.SetCanvasOrder(DEFAULT_CANVAS_ORDER);
		}
	}
}
