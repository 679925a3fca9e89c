/*
 * Stores and loads keyed blobs through Google Play saved games. Each call first starts a sign-in
 * if the player is not connected, then subscribes a one-shot handler to the manager's static
 * result event and issues the load or save. Each handler removes itself on the first result it
 * receives, whichever request that result belongs to.
 */
using System;
using UnityEngine;

namespace Survival.Minions
{
    /// <summary>
    /// Keeps small blobs of data in Google Play saved games, one snapshot per key.
    /// Signs in first when the player is not connected yet.
    /// </summary>
    public class CloudServicesManager : SingletonMonoBehaviour<CloudServicesManager>
    {
        public void LoadData(string key, Action<GP_SpanshotLoadResult> callback)
        {
            // Connect only starts the sign-in, and the request below is sent without waiting for
            // it to finish.
            Connect();

            // Declared before it is assigned so the lambda can refer to itself when unsubscribing.
            Action<GP_SpanshotLoadResult> handler = null;
            handler = result =>
            {
                // With two loads in flight, both handlers run on the first result and both
                // callbacks get that same result.
                GooglePlaySavedGamesManager.ActionGameSaveLoaded -= handler;
                Debug.Log("Cloud load " + key + ": " + (result.IsSucceeded ? "ok" : result.Message));
                // A null callback still unsubscribes and logs.
                if (callback != null)
                    callback(result);
            };
            GooglePlaySavedGamesManager.ActionGameSaveLoaded += handler;
            GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(key);
        }

        public void SaveData(string key, byte[] data)
        {
            Connect();

            Action<GP_SpanshotLoadResult> handler = null;
            handler = result =>
            {
                GooglePlaySavedGamesManager.ActionGameSaveResult -= handler;
                Debug.Log("Cloud save " + key + ": " + (result.IsSucceeded ? "ok" : result.Message));
            };
            GooglePlaySavedGamesManager.ActionGameSaveResult += handler;
            // The key is passed both as the name and as the next argument, no cover image is
            // given, and the last argument is milliseconds since startup, e.g. 12.5 s gives 12500.
            GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(key, key, null, data, (long)(Time.realtimeSinceStartup * 1000f));
        }

        private void Connect()
        {
            if (!GooglePlayConnection.Instance.IsConnected)
                GooglePlayConnection.Instance.Connect();
        }
    }
}
