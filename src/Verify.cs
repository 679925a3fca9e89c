/*
 * Downloads a JSON configuration when the singleton starts and exposes its server endpoints,
 * payment timers, cross-promo and privacy-policy settings. The data classes mirror the JSON:
 * Servers maps a group name to a dictionary keyed Primary or Secondary, each giving an address and
 * a port. JsonGet deserializes the body on success, sets JsonLoaded and raises the static
 * OnJsonLoaded event with true. On a download error it raises the event with false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonNet.PrivateSettersContractResolvers;
using UnityEngine;
using Newtonsoft.Json;

public class VerifyDictionary
{
    public Dictionary<string, JsonCollection> JsonDict = new Dictionary<string, JsonCollection>();
}

public class JsonCollection
{
    public string IPAdress;
    public int Port;
}

public class PaymentTimers
{
    public float VerifyPaymentTime;
    public float VerifyDelayPaymentTime;
    public float FirstMinuteVerifyTime;
}

public struct CrossPromoConfiguration
{
    public string ConfigUrl;
}

public class VerifyServers
{
    public Dictionary<string, VerifyDictionary> Servers = new Dictionary<string, VerifyDictionary>();

    public PaymentTimers Timers;

    public Dictionary<string, CrossPromoConfiguration> CrossPromo =
        new Dictionary<string, CrossPromoConfiguration>();

    public Core.PrivacyPolicy.PrivacyPolicyConfig PrivacyPolicy;
}

public class Verify : SingletonMonoBehaviour<Verify>
{
    #region Fields

    #region Static

    private const string CONFIGS_URL = "http://203.0.113.10/EvolveConfigs";

    #endregion

    #region Private

    private VerifyServers _verifiServers;

    #endregion

    #endregion

    /// <summary>
    /// Lets Json.NET fill properties that have private setters during deserialization.
    /// </summary>
    private readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings()
    {
        ContractResolver = new PrivateSetterContractResolver()
    };

    /// <summary>
    /// Endpoint getters index fixed keys: before a successful load _verifiServers is null and they
    /// throw NullReferenceException, and a missing group or slot throws KeyNotFoundException, so
    /// read them only once JsonLoaded is true.
    /// </summary>
    public JsonCollection PrimaryMultiplayerServer
    {
        get { return _verifiServers.Servers["MultiplayerServer"].JsonDict["Primary"]; }
    }

    public JsonCollection SecondaryMultiplayerServer
    {
        get { return _verifiServers.Servers["MultiplayerServer"].JsonDict["Secondary"]; }
    }

    public JsonCollection PrimaryRatingServer
    {
        get { return _verifiServers.Servers["Ratings"].JsonDict["Primary"]; }
    }

    public JsonCollection SecondaryRatingServer
    {
        get { return _verifiServers.Servers["Ratings"].JsonDict["Secondary"]; }
    }

    public JsonCollection PrimaryBundleServer
    {
        get { return _verifiServers.Servers["Bundles"].JsonDict["Primary"]; }
    }

    public JsonCollection SecondaryBundleServer
    {
        get { return _verifiServers.Servers["Bundles"].JsonDict["Secondary"]; }
    }


    public JsonCollection PrimaryBillingServer
    {
        get { return _verifiServers.Servers["Billings"].JsonDict["Primary"]; }
    }

    public JsonCollection SecondaryBillingServer
    {
        get { return _verifiServers.Servers["Billings"].JsonDict["Secondary"]; }
    }

    public JsonCollection PrimaryCrossPromoServer
    {
        get { return _verifiServers.Servers["CrossPromo"].JsonDict["Primary"]; }
    }

    public JsonCollection SecondaryCrossPromoServer
    {
        get { return _verifiServers.Servers["CrossPromo"].JsonDict["Secondary"]; }
    }


    public CrossPromoConfiguration CrossPromo
    {
        // Only the Android key is looked up.
        get { return _verifiServers.CrossPromo["Android"]; }
    }

    public Core.PrivacyPolicy.PrivacyPolicyConfig PrivacyPolicy
    {
        get { return _verifiServers.PrivacyPolicy; }
    }


    public bool JsonLoaded { get; private set; }

    public PaymentTimers Timers
    {
        get { return _verifiServers.Timers; }
    }

    /// <summary>
    /// Static, so handlers stay attached until they are removed.
    /// </summary>
    public static event Action<bool> OnJsonLoaded;

    #region Termirate

    private void Start()
    {
        StartVerify();
        // StartCoroutine runs JsonGet only up to its first yield, so this reset happens before the
        // download can finish and set the flag to true.
        JsonLoaded = false;
    }

    /// <summary>
    /// Can be called again to retry; each call starts a separate download coroutine, and a later
    /// success replaces the loaded data.
    /// </summary>
    public void StartVerify()
    {
        StartCoroutine(JsonGet());
    }

    #endregion

    private IEnumerator JsonGet()
    {
        WWW www = new WWW(CONFIGS_URL);
        yield return www;

        if (www.error == null)
        {
            // A malformed body throws here, ending the coroutine without raising OnJsonLoaded and
            // leaving JsonLoaded unchanged.
            _verifiServers = JsonConvert.DeserializeObject<VerifyServers>(www.text, _jsonSettings);
            JsonLoaded = true;
            if (null != OnJsonLoaded)
                OnJsonLoaded(true);
        }
        else if (null != OnJsonLoaded)
            OnJsonLoaded(false);
    }
}
