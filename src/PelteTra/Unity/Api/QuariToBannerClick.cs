/*
 * Reports a banner click to the server as a signed GET request and parses the reply on a
 * coroutine. ClickBanner gathers identity and banner fields, signs them, adds the click details
 * and hands the request to WaitForRequest. WaitForRequest turns every outcome into a
 * QuariToBannerClickRequestData for the caller's callback. A reply with error "-1" also opens the
 * wrong-SDK-version panel.
 */
using System;
using GALMEZA;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PelteTra.Unity.Api
{
    public class QuariToBannerClickRequestData
    {
        public bool success;
        public string error;
		public string v;

        public QuariToBannerClickRequestData() {}
        public QuariToBannerClickRequestData(bool success) { this.success = success; }
        public QuariToBannerClickRequestData(string error) { this.error = error; }
    }

    public class QuariToBannerClickInfo
    {
        public long time;
        public int clickPosX;
        public int clickPosY;
    }

    public static class QuariToBannerClick
	{
        private const string SALT1 = "SALT1_PLACEHOLDER";
        private const string SALT2 = "SALT2_PLACEHOLDER";
        private const string URL = "http://click.quarito.me/increase/";

        public static void ClickBanner(BannerObject data, QuariToBannerClickInfo clickInfo, Action<QuariToBannerClickRequestData> request)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("ip", QuariToUtils.LocalIPAddress());
            dict.Add("userId", QuariToSettings.userId);
            dict.Add("apiKey", QuariToSettings.apiKey);
            dict.Add("appId", QuariToSettings.appId);
            dict.Add("cid", data.cid.ToString());
            dict.Add("bid", data.bid.ToString());
            dict.Add("token", data.token);

            // Only the seven fields added so far are signed. They are joined with '/' in the order
            // QuariToUtils.DictToSortArray returns, wrapped in SALT1 and SALT2, hashed with Md5Sum
            // and Base64-encoded. Fields added after this point, including isDebug and v, are sent
            // but are not covered by sign.
            string sortedString = string.Join("/", QuariToUtils.DictToSortArray(dict));

            string salt1saltt2 = SALT1 + sortedString + SALT2;
            salt1saltt2 = QuariToUtils.Md5Sum(salt1saltt2);
            salt1saltt2 = QuariToUtils.ToBase64(salt1saltt2);

            dict.Add("data[time]", clickInfo.time.ToString());
            dict.Add("data[clickPosX]", clickInfo.clickPosX.ToString());
            dict.Add("data[clickPosY]", clickInfo.clickPosY.ToString());
            dict.Add("data[appV]", QuariToSettings.appVersion);
            dict.Add("isDebug", QuariToSettings.isDebug.ToString());
            dict.Add("sign", salt1saltt2);
			dict.Add("v", QuariToSettings.versionServer);

            // Only values are URL-escaped; keys are written as they are, so bracketed keys like
            // data[time] go out literally.
            string url = URL + "?" + string.Join("&", dict.Select(n => n.Key + "=" + WWW.EscapeURL(n.Value)).ToArray());
            Debug.Log("Click: " + url);
            WWW www = new WWW(url);
            StaticCoroutine.DoCoroutine(WaitForRequest(www, request));
        }

        private static IEnumerator WaitForRequest(WWW www, Action<QuariToBannerClickRequestData> request)
        {
            // Yields the WWW itself until isDone, so the coroutine resumes when the request has
            // finished.
            while (!www.isDone)
            {
                yield return www;
            }

            if (www.error != null && www.error != string.Empty)
            {
                request(new QuariToBannerClickRequestData("Download error"));     

                yield break;
            }
            Debug.Log("Request click: " + www.text);

            try
            {
                QuariToBannerClickRequestData res = JsonUtility.FromJson<QuariToBannerClickRequestData>(www.text);
                // A parsed reply with success false is passed on as "Error code: " plus the
                // server's error text. A reply that cannot be parsed falls to the catch and is
                // passed on as "Unknown error".
                if (!res.success) //fault
                {
                    if (res.error == "-1")
                    {
                        QuariToCanvas.instance.Show(QuariToExceptionType.WRONG_SDK_VERSION);
                    }

                    request(new QuariToBannerClickRequestData("Error code: " + res.error));

                    yield break;
                }
            }
            catch
            {
                request(new QuariToBannerClickRequestData("Unknown error"));

                yield break;
            }


            // The caller gets a fresh object with success true; the reply's v field is not passed
            // on.
            QuariToBannerClickRequestData data = new QuariToBannerClickRequestData();
            data.success = true;

            request(data);
        }
    }
}
