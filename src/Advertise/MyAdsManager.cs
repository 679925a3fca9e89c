using System;
using Advertise;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows interstitials and rewarded videos through Unity Ads and reports each result to the callback set last.
/// </summary>
public class MyAdsManager : SingletonMonoBehaviour<MyAdsManager>
{
    [SerializeField] private string _gameId;

    private Action<eMyAdsTypes, bool> _callback;

    /// <summary>
    /// Starts Unity Ads as soon as the manager exists (MySingleton makes it on boot).
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();
        if (Advertisement.isSupported && !Advertisement.isInitialized)
        {
            Advertisement.Initialize(_gameId, false);
        }
    }

    public bool IsAdsAvailable(eMyAdsTypes type, string placementID)
    {
        return Advertisement.isSupported && Advertisement.IsReady(placementID);
    }

    public void SetCallback(Action<eMyAdsTypes, bool> callback)
    {
        _callback = callback;
    }

    /// <summary>
    /// A rewarded video counts only when watched to the end; an interstitial counts unless it failed.
    /// </summary>
    public void ShowAds(eMyAdsTypes type, string placementID)
    {
        if (!IsAdsAvailable(type, placementID))
        {
            Debug.Log("MyAdsManager: no ad ready for " + placementID);
            Report(type, false);
            return;
        }

        Advertisement.Show(placementID, new ShowOptions
        {
            resultCallback = result => Report(type, type == eMyAdsTypes.RewardedVideo ? result == ShowResult.Finished : result != ShowResult.Failed)
        });
    }

    private void Report(eMyAdsTypes type, bool isShown)
    {
        if (_callback != null)
            _callback(type, isShown);
    }
}
