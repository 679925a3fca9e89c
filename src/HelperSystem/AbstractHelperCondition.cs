/*
 * Base for helper conditions: subclasses set the message type and decide in IsAvailable whether it
 * can show.
 */
namespace HelperSystem {

	public abstract class AbstractHelperCondition : IHelperUnit {

		protected HelperMessageType _messageType;

		public abstract bool IsAvailable();

		protected AbstractHelperCondition() {
		}

		public HelperMessageType GetHelperMessageID() {
			return this._messageType;
		}
	}
}
