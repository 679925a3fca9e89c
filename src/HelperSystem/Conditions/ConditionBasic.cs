/*
 * Makes a helper message available when its scene is active, its event has been received and it is
 * not yet complete; by default it also requires the tutorial to be completed.
 */
namespace HelperSystem.Conditions {

	using Core;

	public class ConditionBasic : AbstractHelperCondition {

		private string _sceneName;
		private HelperEventType _eventType;
		private bool _checkTutorialForComplete;

		public ConditionBasic(HelperMessageType message, string sceneName, HelperEventType eventType, bool checkTutorialForComplete = true) {
			this._messageType = message;
			this._sceneName = sceneName;
			this._checkTutorialForComplete = checkTutorialForComplete;
			this._eventType = eventType;
		}

		public override bool IsAvailable() {
			// Checked first, so with the flag set nothing else is queried until the tutorial is
			// done.
			if(this._checkTutorialForComplete && !HelperController.Instance.IsTutorialCompleted) {
				return false;
			}

			return ScenesHelper.Instance.IsSceneActive(this._sceneName) && HelperController.Instance.EventListener.IsRecieved(this._eventType) && !HelperController.Instance.IsComplete(this.GetHelperMessageID());
		}
	}
}
