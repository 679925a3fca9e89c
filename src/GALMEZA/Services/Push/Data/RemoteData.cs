/*
 * Holds one parsed push message: its id, title, body text and the remaining key/value payload.
 * Every value is set once in the constructor and is read-only outside the class.
 */
using System.Collections.Generic;

namespace GALMEZA.Services.Push.Data
{
    public sealed class RemoteData
    {
        public RemoteData(string messageID, string title, string msg, Dictionary<string, string> recievedData)
        {
            // Stored by reference, so later changes to the caller's dictionary show up here.
            this.recievedData = recievedData;
            Title = title;
            Message = msg;
            MessageID = messageID;
        }

        public Dictionary<string, string> recievedData { get; private set; }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public string MessageID { get; private set; }
    }
}
