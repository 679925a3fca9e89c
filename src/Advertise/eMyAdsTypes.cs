namespace Advertise
{
    /// <summary>
    /// Kinds of ads MyAdsManager shows.
    /// </summary>
    public enum eMyAdsTypes
    {
        eInterstitial,
        RewardedVideo,
    }
}
