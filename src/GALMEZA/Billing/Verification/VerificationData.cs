/*
 * Holds one purchase's store details and packs them into a length-prefixed byte record, which is
 * passed through Utils.EncryptCommand before it is returned. PaymentID is not part of that record.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;

namespace GALMEZA.Billing.Verification
{
	[Serializable]
	public class VerificationData : IPurchaseData
	{
		public VerificationData(string productID, string token, string email, bool isPurchasedByStore, PurchaseType type)
		{
			ProductID = productID;
			Token = token;
			Email = email;
			IsPurchasedByStore = isPurchasedByStore;
			Type = type;
		}

		public VerificationData()
		{
		}

		#region IPurchaseData implementation

		public string Email
		{
			get;
			set;
		}

		public string ProductID
		{
			get;
			set;
		}

		public string Token
		{
			get;
			set;
		}

		public bool IsPurchasedByStore
		{
			get;
			set;
		}

		public PurchaseType Type
		{
			get;
			set;
		}

		public long PaymentID
		{
			get;
			set;
		}

		/// <summary>
		/// Record layout, in write order: a type byte (3 for Subscription, 1 otherwise), the email
		/// length, the email's UTF-8 bytes, the token length prefix, the token bytes, the
		/// product-id length, the product-id bytes, applicationID, and a consumable flag (1 only
		/// for Consumable). Single-byte lengths are the string's character count cast to byte.
		/// </summary>
		public byte[] ToBytes(byte applicationID)
		{
			string email = Email;
			string token = Token;
			string productid = ProductID;

			byte type = Type == PurchaseType.Subscription ? (byte)3 : (byte)1;
			byte consumable = Type == PurchaseType.Consumable ? (byte)1 : (byte)0;

		    var enc = Encoding.UTF8;

			// Adds up the expected record size. It is used only as the MemoryStream's starting
			// capacity, and the stream grows if the estimate is short.
			int email_len = 1;
			byte[] email_len_b = { (byte)email.Length };
			email_len += 1;
			byte[] email_b = enc.GetBytes(email);
		    email_len += email_b.Length;
		    // The width of the token prefix depends on the token's length: a 40-character token
		    // gets {0, 40}, while one over 255 characters gets the four bytes from BitConverter.
		    byte[] token_len_b = token.Length <= byte.MaxValue
		                         	? new byte[] {0, (byte) token.Length}
		                         	: BitConverter.GetBytes(token.Length);
		    email_len += token_len_b.Length;
			byte[] token_b = enc.GetBytes(token);
		    email_len += token_b.Length;
			byte[] pr_len_b = { (byte)productid.Length };
			email_len += 1;
			byte[] pr_id_b = enc.GetBytes(productid);
		    email_len += pr_id_b.Length;
			email_len += 1;
			email_len += 1;

			using(var ms = new MemoryStream(email_len))
			{
				ms.WriteByte(type);
				ms.Write(email_len_b, 0, email_len_b.Length);
				ms.Write(email_b, 0, email_b.Length);
				ms.Write(token_len_b, 0, token_len_b.Length);
				ms.Write(token_b, 0, token_b.Length);
				ms.Write(pr_len_b, 0, pr_len_b.Length);
				ms.Write(pr_id_b, 0, pr_id_b.Length);
				ms.WriteByte(applicationID);
				ms.WriteByte(consumable);

				return Utils.EncryptCommand(ms.ToArray());
			
			}
		}
		#endregion

	}

}
