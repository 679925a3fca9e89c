/*
 * Tracks in PlayerPrefs which banner config version was last fully downloaded, one int per
 * application ID under "BannerConfigurationVersion" plus the ID.
 */
using UnityEngine;

namespace GALMEZA.CrossPromo {
	public static class ConfigurationVerify {
		private const string KEY = "BannerConfigurationVersion";

		private static bool HasVersion(int appID) {
			return PlayerPrefs.HasKey(GetFullKey(appID));
		}

		private static int GetBannerConfigurationVersion(int appID) {
			return PlayerPrefs.GetInt(GetFullKey(appID));
		}

		private static void SetBannerConfigurationVersion(int appID, int value) {
			PlayerPrefs.SetInt(GetFullKey(appID), value);
		}

		public static void SaveConfiguration(int version, int appID) {
			SetBannerConfigurationVersion(appID, version);
		}

		public static bool CompareVersion(int compared, int appID) {
			// HasVersion is checked first because GetInt returns 0 for a missing key, which would
			// otherwise match a config version of 0.
			return HasVersion(appID) && GetBannerConfigurationVersion(appID) == compared;
		}

		public static void CleanConfiguration(int appID) {
			if (HasVersion(appID))
				PlayerPrefs.DeleteKey(GetFullKey(appID));
		}

		private static string GetFullKey(int appID) {
			return KEY + appID;
		}
	}
}
