using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace PelteTra.Unity.Api
{
	public static class QuariToIO{
		public static void SaveByte(byte[] data,string path){
				try
				{
					using (FileStream fs = new FileStream(path, FileMode.Create))
					{
						BinaryWriter bw = new BinaryWriter(fs);
						bw.Write(data);
						bw.Close();
					}
				}catch{
				}
		}
		 
		public static byte[] LoadByte(string path){
			if(!File.Exists(path)){
				return null;
			}
			return File.ReadAllBytes(path);
		}
	}

	public static class QuariToSettings{
				public static string apiKey;
		
				public static bool isDebug = false;
		
				 public static string appId
				{
					get { return Application.identifier; }
					 
				 }

				 public static string appVersion
				{
					get { return Application.version; }
					 
				 }

				 public static string versionServer
				{
					get { return "13"; }
					 
				 }

		 public static QuariToTargetPlatform platform{
		 	get {
		 		return QuariToTargetPlatform.ANDROID;
		 	}
		 }

		 public static string userId{
			get {
				string token =  PlayerPrefs.GetString("QuariToUserId",String.Empty);
				if(token == String.Empty){
					token = QuariToUtils.GenerateToken();
					PlayerPrefs.SetString("QuariToUserId",token);
					PlayerPrefs.Save();
				}
				return token;
			 }
		}
		 public static void SetSettings(QuariToInitSettings settings){
		 	QuariToSettings.apiKey = settings.apiKey;
		 	QuariToSettings.isDebug = settings.isDebug;
		 }
	 }

	 public class QuariToInitSettings{
		 	public string apiKey = String.Empty;
		
		 	public bool isDebug = false;
		 }

		public class QuariToUtils
		{
				public QuariToUtils()
				{
				}

				
			public static string GenerateToken(){
						string result = String.Empty;
						result = result+"\n deviceUniqueIdentifier: "+SystemInfo.deviceUniqueIdentifier;
						result = result+"\n deviceModel: "+SystemInfo.deviceModel;
						result = result+"\n deviceName: "+SystemInfo.deviceName;
						result = result+"\n deviceType: "+SystemInfo.deviceType;
						result = result+"\n graphicsDeviceID: "+SystemInfo.graphicsDeviceID;
						result = result+"\n graphicsDeviceVendorID: "+SystemInfo.graphicsDeviceVendorID;
						result = result+"\n graphicsMemorySize: "+SystemInfo.graphicsMemorySize;
						result = result+"\n processorType: "+SystemInfo.processorType;
						result = result+"\n processorCount: "+SystemInfo.processorCount;
						result = result+"\n processorFrequency: "+SystemInfo.processorFrequency;
						result = result+"\n systemMemorySize: "+SystemInfo.systemMemorySize;
						result = result+"\n Now: "+getTime().ToString();
						result = result+"\n Random: "+(getTime()+UnityEngine.Random.Range(float.MinValue, float.MaxValue)).ToString();
						Debug.Log(result);
						
						var textToEncode = Encoding.UTF8.GetBytes(result);
						var textEncoded = Convert.ToBase64String(textToEncode);
						result = Md5Sum(textEncoded);
						
						Debug.Log(result);
				
						return result;
				}

				public static long getTime(){
					TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
					// msec
					return (Int64) span.TotalMilliseconds ;
				}

				public static string Md5Sum(string strToEncrypt)
				{
					UTF8Encoding ue = new UTF8Encoding();
					
					var bytes = ue.GetBytes(strToEncrypt);

					 var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

					var hashBytes = md5.ComputeHash(bytes);

					// convert byte array to hex string
					var hex = "";
					for (var i = 0; i < hashBytes.Length; i++) {
						hex += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
					}
					return hex.PadLeft(32, '0');
				}

				public static string ToBase64(string inputText)
				{
					var bytes = Encoding.UTF8.GetBytes(inputText);
  
					return System.Convert.ToBase64String(bytes);
				}

				public static string[] DictToSortArray(Dictionary<string,string> dict){
					string[] values = new string[dict.Keys.Count];
					List<string> keys = dict.Keys.ToList();
					keys.Sort();


					for (int i = 0; i < keys.Count; i++) {
						values[i] = dict[keys[i]];
					}

					return values;
				}

	public static string ConvertURLToGoogle(string url){
		return url.Replace("https://play.google.com/store/apps/","market://");
	}

	public static string ConvertURLToIOS(string url){
		return url;
	}

	public static string LocalIPAddress()
	{

	#if !UNITY_WEBPLAYER

	string publicIp = string.Empty;

	string hostName = Dns.GetHostName();
	if(hostName == null){return "127.0.0.1";}

	IPHostEntry host;
	host = Dns.GetHostEntry(Dns.GetHostName());
	foreach (IPAddress ip in host.AddressList)
	{
	    if (ip.AddressFamily == AddressFamily.InterNetwork)
	    {
	        publicIp = ip.ToString();
	        break ;
	    }
	}
	return publicIp;
	#else
	return "127.0.0.1";
	#endif
	}

	public static Sprite RotateSprite(Sprite sprite,bool toLeft){

			Texture2D scrTex = sprite.texture;

			 Texture2D rotatedTx = new Texture2D(scrTex.height, scrTex.width, scrTex.format, false);
			 Color32[] pixels = scrTex.GetPixels32(0);
			pixels = RotateTextureGrid(pixels, scrTex.width, scrTex.height, toLeft);
			rotatedTx.SetPixels32(pixels);
			rotatedTx.Apply();

			return Sprite.Create(rotatedTx, new Rect(0, 0, rotatedTx.width, rotatedTx.height), new Vector2(0.5f,0.5f));
	}
	
	private static Color32[] RotateTextureGrid(Color32[] tex, int wid, int hi,bool toLeft)
	{
		var ret = new Color32[wid * hi];
	
		for (var y = 0; y < hi; y++)
		{
			for (var x = 0; x < wid; x++)
			{
				if (toLeft) {
						ret[(hi - 1 - y) + x * hi] = tex[x + y * wid];
				} else {
						ret[y + (wid - 1 - x) * hi] = tex[x + y * wid];
				}
			}
		}
	
		return ret;
	}

	public static string Get2LetterISOCodeFromSystemLanguage(){

			switch(Application.systemLanguage){
				case SystemLanguage.Afrikaans: return "AF";
				case SystemLanguage.Arabic: return "AR";
				case SystemLanguage.Basque: return "EU";
				case SystemLanguage.Belarusian: return "BY";
				case SystemLanguage.Bulgarian: return "BG";
				case SystemLanguage.Catalan: return "CA";
				case SystemLanguage.Chinese: return "ZH";
				case SystemLanguage.Czech: return "CS";
				case SystemLanguage.Danish: return "DA";
				case SystemLanguage.Dutch: return "NL";
				case SystemLanguage.English: return "EN";
				case SystemLanguage.Estonian: return "ET";
				case SystemLanguage.Faroese: return "FO";
				case SystemLanguage.Finnish: return "FI";
				case SystemLanguage.French: return "FR";
				case SystemLanguage.German: return "DE";
				case SystemLanguage.Greek: return "EL";
				case SystemLanguage.Hebrew: return "IW";
				case SystemLanguage.Hungarian: return "HU";
				case SystemLanguage.Icelandic: return "IS";
				case SystemLanguage.Indonesian: return "IN";
				case SystemLanguage.Italian: return "IT";
				case SystemLanguage.Japanese: return "JA";
				case SystemLanguage.Korean: return "KO";
				case SystemLanguage.Latvian: return "LV";
				case SystemLanguage.Lithuanian: return "LT";
				case SystemLanguage.Norwegian: return "NO";
				case SystemLanguage.Polish: return "PL";
				case SystemLanguage.Portuguese: return "PT";
				case SystemLanguage.Romanian: return "RO";
				case SystemLanguage.Russian: return "RU";
				case SystemLanguage.SerboCroatian: return "SH";
				case SystemLanguage.Slovak: return "SK";
				case SystemLanguage.Slovenian: return "SL";
				case SystemLanguage.Spanish: return "ES";
				case SystemLanguage.Swedish: return "SV";
				case SystemLanguage.Thai: return "TH";
				case SystemLanguage.Turkish: return "TR";
				case SystemLanguage.Ukrainian: return "UK";
				case SystemLanguage.Unknown: return "EN";
				case SystemLanguage.Vietnamese: return "VI";
					default: return "EN";
			}
	}
}
}
