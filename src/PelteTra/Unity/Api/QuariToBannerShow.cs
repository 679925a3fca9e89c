/*
 * Sends a signed request to the banner server when a banner is shown and reports the outcome
 * through a callback. Show builds the query and starts WaitForRequest as a coroutine. That
 * coroutine then calls the callback with either an error message or a successful result that
 * carries the token.
 */
using System;
using GALMEZA;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PelteTra.Unity.Api
{
	public static class QuariToBannerShow
	{
		private const string URL = "http://banner.adserver.example/increase/";
		private const string SALT1 = "YOUR_SALT_1";
		private const string SALT2 = "YOUR_SALT_2";


		public static void Show(BannerObject data, Action<QuariToBannerShowRequestData> request)
		{
			Dictionary<string, string> dict = new Dictionary<string, string> { };

			dict.Add("ip", QuariToUtils.LocalIPAddress());
			dict.Add("userId", QuariToSettings.userId);
			dict.Add("apiKey", QuariToSettings.apiKey);
			dict.Add("appId", QuariToSettings.appId);

			dict.Add("cid", data.cid.ToString());
			dict.Add("bid", data.bid.ToString());


			// Values are joined in sorted key order: apiKey, appId, bid, cid, ip, userId. With bid
			// 7 and cid 5, the middle reads .../7/5/...
			string sign = String.Join("/",QuariToUtils.DictToSortArray(dict));

			sign = SALT1+sign+SALT2;

			sign = QuariToUtils.Md5Sum(sign);

			// The signature is the Base64 of the 32-character lowercase hex MD5 text, not of the
			// raw hash bytes.
			sign = QuariToUtils.ToBase64(sign);

			// Fields added from here on are sent but are not covered by the signature.
			dict.Add("data[appV]", QuariToSettings.appVersion);
			dict.Add("isDebug", QuariToSettings.isDebug.ToString());
			dict.Add("sign", sign);
			dict.Add("v", QuariToSettings.versionServer);

			 
			string url = URL
					 + "?"
					 + String.Join("&",(from n in dict select n.Key + "=" + WWW.EscapeURL(n.Value)).ToArray());

		    Debug.Log("Show: "+URL);

			WWW www = new WWW(url);
			StaticCoroutine.DoCoroutine(WaitForRequest(www, request));
		}
		 
		private static IEnumerator WaitForRequest(WWW www, Action<QuariToBannerShowRequestData> request)
		{
			while (!www.isDone) 
			{
				yield return www;
			}
				
			// Transport failures end here without parsing the body.
			if (www.error != null && www.error != String.Empty)
			{
				request(new QuariToBannerShowRequestData("Download error"));
			}
			else
			{
				Debug.Log("Request show: "+www.text);

				try
				{
					QuariToBannerShowRequestData root = JsonUtility.FromJson<QuariToBannerShowRequestData>(www.text);


					if(!root.success)
					{
						if(root.error == "-1")
						{
							QuariToCanvas.instance.Show(QuariToExceptionType.WRONG_SDK_VERSION);
						}

					  request(new QuariToBannerShowRequestData("Error code: "+root.error));


					    yield break;
					}
				}
				catch
				{
					request(new QuariToBannerShowRequestData("Unknown error"));
					yield break;
				}


				// Reached only when success is true; a second parser reads the token from
				// result.token.
				JSONNode node = JSON.Parse(www.text);

				string token = node["result"]["token"];

				QuariToBannerShowRequestData data = new QuariToBannerShowRequestData();
				data.success = true;
				data.token = token;
				

				request(data);
			}
		}
	}
}
