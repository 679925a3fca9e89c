/*
 * Adds to the basic condition that the game canvas is showing and the player canvas is not.
 */
namespace HelperSystem.Conditions {
	public class ConditionNoInterface : ConditionBasic {

		public ConditionNoInterface(HelperMessageType message, string sceneName, HelperEventType eventType, bool checkTutorialForComplete = true) : base(message, sceneName, eventType, checkTutorialForComplete) {
		}

		public override bool IsAvailable() {
			// Short-circuit order matters here: the null check on InterfaceController.Instance
			// guards the two canvas reads.
			return base.IsAvailable()
			&& InterfaceController.Instance != null
			 && InterfaceController.Instance.gameCanvas.activeInHierarchy
			  && !InterfaceController.Instance.PlayerCanvas.activeInHierarchy;
		}
	}
}
