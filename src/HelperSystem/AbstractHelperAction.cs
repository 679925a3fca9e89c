/*
 * Base for helper actions. Subclasses set the message type and completion callback and do their
 * work in Execute. They fetch their configuration through GetData and report completion, passing
 * their message type, via RaiseOnCompleteAction.
 */
using System;
using System.Collections.Generic;
using HelperSystem.Data;

namespace HelperSystem {

	public abstract class AbstractHelperAction : IHelperUnit {

		protected Action<HelperMessageType> OnCompleteAction;
		protected HelperMessageType _messageType;

		public abstract void Execute();

		private List<int> _showedEvents = new List<int>();

		protected AbstractHelperAction() {
		}

		protected HelperMessageData GetData() {
			return HelperController.Instance.GetConfiguration(this.GetHelperMessageID());
		}

		public HelperMessageType GetHelperMessageID() {
			return this._messageType;
		}

		protected void RaiseOnCompleteAction() {
			if(this.OnCompleteAction != null) this.OnCompleteAction(this.GetHelperMessageID());
		}

		/// <summary>
		/// Deduplicates by internalID per action instance, so each ID tracks at most one event,
		/// with count 1, over the instance's life.
		/// </summary>
		protected void SendOneTimeAnalyticEvent(int internalID, string category, string action, string label) {
			if(!this._showedEvents.Contains(internalID)) {
				HelperController.Instance.AnalyticListener.TrackEvent(category, action, string.Empty, 1);
				this._showedEvents.Add(internalID);
			}
		}
	}
}
