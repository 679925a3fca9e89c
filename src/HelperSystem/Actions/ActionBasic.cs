/*
 * Calls SunController.SetTimeScale(0f, 0), shows a configured helper message at canvas order 10,
 * then reports completion at once, without waiting for the player.
 */
using System;
using HelperSystem.Data;

namespace HelperSystem.Actions {

	public class ActionBasic : AbstractHelperAction {

		private const int DEFAULT_CANVAS_ORDER = 10;
		private bool _activateOptionalBlock = true;

		public ActionBasic(Action<HelperMessageType> callback, HelperMessageType messageType)  {
			this.OnCompleteAction = callback;
			this._messageType = messageType;
		}

		/// <summary>
		/// activateOptionalBlock goes straight to ShowMessage, and the two-argument constructor
		/// leaves it true.
		/// </summary>
		public ActionBasic(Action<HelperMessageType> callback, HelperMessageType messageType, bool activateOptionalBlock) : this(callback, messageType) {
			this._activateOptionalBlock = activateOptionalBlock;
		}


		public override void Execute() {
			SunController.SetTimeScale(0f, 0);
			HelperController.Instance.UIController.ShowMessage(this.GetData(), this._activateOptionalBlock);
			HelperController.Instance.UIController.SetCanvasOrder(DEFAULT_CANVAS_ORDER);
			this.RaiseOnCompleteAction();
		}
	}
}
