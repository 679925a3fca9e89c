/*
 * Serializable shapes of the banner config JSON read by JsonUtility, so field names must match the
 * JSON keys.
 */
using UnityEngine;

namespace GALMEZA.Banners
{
    [System.Serializable]
    class BannerConfig
    {
        /// <summary>
        /// ShowType values; BannerController drops DONT_SHOW and TEST_ONLY entries.
        /// </summary>
        public const int DONT_SHOW = 0;
        public const int TEST_ONLY = 1;
        public const int ALWAYS_SHOW = 2;
        /// <summary>
        /// The single default entry is TEST_ONLY, so an unfilled config produces no banners.
        /// </summary>
        public BannerData[] bannersData = { new BannerData() };
    }
    [System.Serializable]
    public class BannerData
    {
        public string bundle = string.Empty;
        public string imageUrl = string.Empty;
        public int ShowType = BannerConfig.TEST_ONLY;
        /// <summary>
        /// Chance used when BannerController picks a random banner.
        /// </summary>
        public float ShowRate = 1f;
    }
}
