// Stand-in for Stan's Assets Google Play services: sign-in answers with a local player of this machine; saved-game snapshots are files under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_CONNECTED }

public enum GP_ConnectionResultCode { SUCCESS = 0 }

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;
    public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayerTemplate
{
    public string playerId;
    public string name;
    public Texture2D icon;
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    static GPConnectionState s_state = GPConnectionState.STATE_UNCONFIGURED;

    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };

    public static GPConnectionState State { get { return s_state; } }

    public bool IsConnected { get { return s_state == GPConnectionState.STATE_CONNECTED; } }

    // Signs in the local player and answers every call with a successful result.
    public void Connect()
    {
        if (s_state != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayManager.SignInLocalPlayer();
            s_state = GPConnectionState.STATE_CONNECTED;
            Debug.Log("[GooglePlay] connected as " + GooglePlayManager.Instance.player.name);
        }
        // The result event fires on every call, before Connect returns. In the plugin, by
        // contrast, the Google Play sign-in on the device reports its result through this event
        // later.
        ActionConnectionResultReceived(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SUCCESS });
    }
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    static GooglePlayerTemplate s_player;
    static string s_account;

    public static event Action<List<string>> ActionAvailableDeviceAccountsLoaded = delegate { };

    static string LocalAccount { get { return Environment.UserName + "@" + Environment.MachineName; } }

    internal static void SignInLocalPlayer()
    {
        s_account = LocalAccount;
        s_player = new GooglePlayerTemplate { playerId = "local:" + LocalAccount, name = Environment.UserName, icon = new Texture2D(96, 96) };   // a blank avatar
    }

    public GooglePlayerTemplate player { get { return s_player; } }
    public string currentAccount { get { return s_account; } }
    public List<string> deviceGoogleAccountList { get; private set; } = new List<string>();

    public void RetrieveDeviceGoogleAccounts()
    {
        // The list holds only one entry, built from this machine's user and machine names, and the
        // event fires at once. In the plugin, the list comes from the Google accounts found on the
        // Android device.
        deviceGoogleAccountList = new List<string> { LocalAccount };
        ActionAvailableDeviceAccountsLoaded(deviceGoogleAccountList);
    }
}

public class GP_Snapshot
{
    public byte[] bytes;
}

public class GP_SpanshotLoadResult : Result
{
    public GP_Snapshot Snapshot;
}

// Saved games: one file per snapshot name under <persistentDataPath>/GooglePlaySnapshots; answers fail while not connected.
public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate { };
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult = delegate { };

    static string PathOf(string name)
    {
        foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
        return Path.Combine(Application.persistentDataPath, "GooglePlaySnapshots", name + ".bytes");
    }

    // A name never saved opens as an empty snapshot.
    public void LoadSpanshotByName(string name)
    {
        var result = new GP_SpanshotLoadResult();
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
        {
            string path = PathOf(name);
            result.Snapshot = new GP_Snapshot { bytes = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0] };
            result.IsSucceeded = true;
        }
        else result.Message = "not connected";
        ActionGameSaveLoaded(result);
    }

    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, byte[] spanshotData, long playedTime)
    {
        var result = new GP_SpanshotLoadResult();
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
        {
            string path = PathOf(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, spanshotData ?? new byte[0]);
            result.Snapshot = new GP_Snapshot { bytes = spanshotData };
            result.IsSucceeded = true;
        }
        else result.Message = "not connected";
        ActionGameSaveResult(result);
    }
}
