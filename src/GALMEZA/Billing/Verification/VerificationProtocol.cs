/*
 * Declares small immutable data holders for billing verification: three timer values, a host
 * address and port, and a payment message that pairs an ID with raw command bytes, plus an empty
 * command processor.
 */
using System;

namespace GALMEZA.Billing.Verification
{
	public class CmdProcessor
	{
		public CmdProcessor ()
		{

		}
	}

	public sealed class VerificationTimers
	{
		public readonly float VerifyPaymentTime;
		public readonly float VerifyDelayPaymentTime;
		public readonly float FirstMinuteVerifyTime;

		public VerificationTimers (float paymentTime, float delayPaymentTime, float firstMinuteTime)
		{
			VerifyPaymentTime = paymentTime;
			VerifyDelayPaymentTime = delayPaymentTime;
			FirstMinuteVerifyTime = firstMinuteTime;
		}
	}

	public sealed class ConnectionInfo {
        public readonly string IPAddress;
        public readonly int Port;
        
		public ConnectionInfo(string ipAddress, int port){
            IPAddress = ipAddress;
            Port = port;
        }
    }

	public class PaymentNetData
	{
		public readonly string ID;
		public readonly byte[] CommandData;

		public PaymentNetData (string id, byte[] commandData)
		{
			ID = id;
			CommandData = commandData;
		}

		/// <summary>
		/// Equality and hashing use only ID and ignore CommandData, so sets and dictionaries treat
		/// messages with the same ID as duplicates. Hashing an instance whose ID is null throws.
		/// </summary>
		public override int GetHashCode () {
			return ID.GetHashCode();
		}

		public override bool Equals (object obj) {
			PaymentNetData obj2 = obj as PaymentNetData;
			if (obj2 == null)
				return false;
			return ID.Equals(obj2.ID);
		}
	}
}
