/*
 * Converts pending purchases to and from the XML string that BillingVerificator keeps in
 * PlayerPrefs. The constructor builds a VerificationData list, SerializeToString writes it with
 * XmlSerializer as UTF-8 text, and From reads it back with DTD processing prohibited and no
 * external resolver. Failures on either side are logged, not thrown: serializing yields an empty
 * string, and From then returns a snapshot whose Data list is empty but never null.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace GALMEZA.Billing.Verification
{

    [Serializable]
    public class BillingVerificatorSnapshot
    {
        public List<VerificationData> Data;

        /// <summary>
        /// Converts each item with as, so any item that isn't a VerificationData becomes a null
        /// entry; a null list argument throws.
        /// </summary>
        public BillingVerificatorSnapshot(List<IPurchaseData> data)
        {
            Data = new List<VerificationData>();
            foreach (IPurchaseData item in data)
            {
                Data.Add(item as VerificationData);
            }
        }

        public string SerializeToString()
        {
            try
            {
                string result = string.Empty;
                using (MemoryStream mem = new MemoryStream())
                {
                    XmlSerializer ser = new XmlSerializer(typeof(List<VerificationData>));
                    ser.Serialize(mem, Data);
                    // The bytes are decoded to text so the result can be stored as a PlayerPrefs
                    // string, and From encodes it back with UTF-8.
                    result = Encoding.UTF8.GetString(mem.ToArray());
                }
                return result;
            }
            catch (Exception ex)
            {
                Debug.Log("serialization err:" + ex);
                return string.Empty;
            }
        }

        public static BillingVerificatorSnapshot From(string rawData)
        {
            if (!string.IsNullOrEmpty(rawData))
            {
                try
                {
                    byte[] utfEncoding = Encoding.UTF8.GetBytes(rawData);
                    XmlSerializer ser = new XmlSerializer(typeof(List<VerificationData>));
                    using (MemoryStream mem = new MemoryStream(utfEncoding))
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // With DTDs prohibited and no resolver, the reader neither expands entity
                        // definitions nor fetches external resources while parsing the stored
                        // text.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;

                        List<VerificationData> deserialized;
                        using (XmlReader reader = XmlReader.Create(mem, settings))
                        {
                            deserialized = ser.Deserialize(reader) as List<VerificationData>;
                        }

                        List<IPurchaseData> iapAnswerDataList = new List<IPurchaseData>();
                        // Any deserialization failure, including a null result that makes this
                        // loop throw, lands in the catch and falls through to the empty snapshot.
                        foreach (VerificationData item in deserialized)
                        {
                            iapAnswerDataList.Add(item);
                        }

                        return new BillingVerificatorSnapshot(iapAnswerDataList);
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log("deserialization err:" + ex);
                }
            }

            // Reached for null or empty input and after any parse error.
            return new BillingVerificatorSnapshot(new List<IPurchaseData>());
        }
    }
}
