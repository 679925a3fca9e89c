/*
 * Fetches the current banner description from the server, then its image, and returns a ready
 * BannerObject with a sprite through a callback. The response is parsed twice: once to check
 * success, then again to pull the result node into a BBObject. Every failure, from a network error
 * to a bad image, is reported as a parameterless new BannerObject.
 */
using System;
using GALMEZA;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PelteTra.Unity.Api
{
    public class QuariToBannerLoadRequestData
    {		
		public bool success;
        public int error;
		public string v;
        public string result;
    }

    public static class QuariToBannerDownloader
	{
        private const string URL = "http://banner.quarito.me/";

        public static void Load(Action<BannerObject> callback)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("apiKey", QuariToSettings.apiKey);
            dict.Add("appId", QuariToSettings.appId);
            dict.Add("v", QuariToSettings.versionServer);

            string url = URL + "?" + string.Join("&", dict.Select(n => n.Key + "=" + WWW.EscapeURL(n.Value)).ToArray());
            Debug.Log("Load: " + url);
            WWW www = new WWW(url);
            StaticCoroutine.DoCoroutine(WaitForRequest(www, callback));
        }

        private static IEnumerator WaitForRequest(WWW www, Action<BannerObject> callback)
        {
            while (!www.isDone)
            {
                yield return www;
            }

            // Any non-empty WWW error ends the load with the failure result before the body is
            // read.
            if (www.error != null && www.error != string.Empty)
            {
                callback(new BannerObject());

                yield break;
            }

            Debug.Log("Request load: " + www.text);

            try
            {
                QuariToBannerLoadRequestData res = JsonUtility.FromJson<QuariToBannerLoadRequestData>(www.text);
                if (!res.success)
                {                        
                    callback(new BannerObject());                        

                    yield break;
                }
            }
            catch
            {
                callback(new BannerObject());

                yield break;
            }

            JSONNode node = JSON.Parse(www.text);
            // The result node is turned back into JSON text so that JsonUtility can map it onto
            // the banner fields.
            string resultString = node["result"].ToString();

            BBObject bannerData;
            try
            {
                bannerData = JsonUtility.FromJson<BBObject>(resultString);
                // A bid of zero or less counts as no banner.
                if (bannerData.bid <= 0)
                {
                    callback(new BannerObject());

                    yield break;
                }
            }
            catch
            {
                callback(new BannerObject());

                yield break;
            }

            // The image is first looked up on disk by bannerData.unique. Only a miss downloads
            // bannerData.url, and the downloaded image is then stored under the same key, so a
            // later load of the same banner skips the download.
            Texture2D texture = QuariToImageCache.LoadCachedImage( bannerData.unique );

            if (texture == null)
            {
                WWW imageWWW = new WWW(bannerData.url);
                yield return imageWWW;
                if (imageWWW.error != null && imageWWW.error != string.Empty || imageWWW.texture == null)
                {
                    callback(new BannerObject());

                    yield break;
                }

                texture = imageWWW.texture;

                QuariToImageCache.SaveCachedImage( bannerData.unique, imageWWW.texture );
            }

			BannerObject returnModel = new BannerObject(bannerData);
			// The sprite covers the whole texture, with its pivot at the centre (0.5, 0.5).
			returnModel.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));

            callback(returnModel);
        }
	}
}
