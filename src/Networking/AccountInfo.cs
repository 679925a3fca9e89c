using UnityEngine;

namespace Networking
{
    /// <summary>
    /// The player's account: server id, name and the Google Play player id.
    /// </summary>
    [System.Serializable]
    public class AccountInfo
    {
        public int accountId;
        public string accountName;
        public string accountUid;
    }
}
