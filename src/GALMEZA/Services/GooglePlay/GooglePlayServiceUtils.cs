/*
 * Asks Google Play services, through JNI, whether they are usable for the current Android
 * activity.
 */
namespace GALMEZA.Services.GooglePlay
{
	using UnityEngine;



	public static class GooglePlayServiceUtils
	{
		public static bool IsServicesAvailable ()
		{
			if(Application.platform == RuntimePlatform.Android)
			{
				var unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"); 
				var curActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity"); 
    			var apiInstanceClass = new AndroidJavaClass ("com.google.android.gms.common.GoogleApiAvailability");
          		var apiInstanceObj = apiInstanceClass.CallStatic<AndroidJavaObject>("getInstance"); 
          		// The Java integer is cast to GP_ConnectionResultCode and logged; only SUCCESS
          		// counts as available.
          		var result = (GP_ConnectionResultCode)apiInstanceObj.Call<int> ("isGooglePlayServicesAvailable", curActivity);
 
          		Debug.Log ("PLAY_SERVICE_AVAILABLE_STATE::"+result.ToString());
 
          		return result == GP_ConnectionResultCode.SUCCESS;
			}

			// Every platform other than Android reports services as unavailable.
			return false;
		}
	}
}
