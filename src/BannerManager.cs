/*
 * Downloads a per-bundle JSON config, builds one MyBanner per listed app for the selected market,
 * and loads each banner image in its own coroutine. isInit signals that the list is built, while
 * each banner's IsLoading flag signals that its sprite is ready. Loaders poll both flags, then
 * pick a random banner. A failed config download raises eventParseConfig instead of setting
 * isInit.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic; 



public class BannerManager : MonoBehaviour 
{
    private List<MyBanner> Banners;
    public bool isInit = false;  
    public String BundleID; 
    public enum MarketName
    {
        google,
        ios 
    }
    public MarketName MarketID; 
    String marketPrefix; 
    String BannerURL;

    /// <summary>
    /// Indexed by MarketName order: 0 for google, 1 for ios.
    /// </summary>
    String[] MarketPrefixs = 
    {
        "https://play.google.com/store/apps/details?id=",
        "https://itunes.apple.com/ru/app/" 
    }; 

    public event EventHandler eventParseConfig;


	void Start()
	{
		Banners = new List<MyBanner> (); 
		// The random query value gives each request a distinct URL, so a cached copy of the config
		// is not reused.
		String ConfigURL = "http://banners.example/config/" + BundleID +".txt?"+UnityEngine.Random.Range(0,int.MaxValue); 
		
		switch (MarketID) 
		{
		case MarketName.google: 
			marketPrefix = MarketPrefixs[0];
			break;
		case MarketName.ios: 
			marketPrefix = MarketPrefixs[1];
			break; 
		}

		StartCoroutine(ParseConfig (ConfigURL)); 
	}

	private IEnumerator ParseConfig (String ConfigURL)
	{
		WWW www = new WWW (ConfigURL);
		yield return www; 
        if (www.error != null)
        {
            Debug.Log("Error .. " + www.error); 
            if (eventParseConfig != null)
                eventParseConfig.Invoke(this, null); 
        }
        else
        {
            if (www.text != null)
            {
                var resultNode = JSON.Parse(www.text);
                // Expects a root object keyed by the market name ("google" or "ios"), each holding
                // an array of objects with AppName and AppURl fields.
                int Count = resultNode[MarketID.ToString()].Count;
                for (int i = 0; i < Count; i++)
                {
                    MyBanner banner = new MyBanner();
                    JSONNode app = resultNode[MarketID.ToString()][i];
                    string AppName = app["AppName"];
                    string AppURL = app["AppURl"];
                    banner.imageURL = "http://banners.example/banners/" + MarketID + "/" + AppName + ".png";
                    banner.bannerURL = marketPrefix + AppURL;
                    // Banners are added before their images arrive, so each one's IsLoading flag
                    // stays false until its own download finishes.
                    StartCoroutine(RealLoadImage(banner));
                    Banners.Add(banner);


                }
            }
            // Set even when the text is null, which leaves the list empty.
            isInit = true;  
        }
		
	}

    private IEnumerator RealLoadImage(MyBanner banner)
    {
        WWW www = new WWW(banner.imageURL);
        yield return www;
        if (www.error != null)
        {
            Debug.Log("Load Image Error .. " + www.error);
            // Retries every five seconds, without limit, until the image loads.
            yield return new WaitForSeconds(5f);
            StartCoroutine(RealLoadImage(banner)); 
        }
        else
        if (www.texture != null)
        {
            // Takes a 1280 by 720 region from the texture's bottom-left corner, so the downloaded
            // image must be at least that size.
            banner.appSprite = Sprite.Create(www.texture, new Rect(0, 0, 1280, 720), Vector2.zero);
            banner.IsLoading = true; 
        }
        yield return null;

    }

    public MyBanner MyBannerGet ()
	{
        // The integer Random.Range excludes its maximum, giving an index from 0 to Count - 1; the
        // list must not be empty.
        return Banners[UnityEngine.Random.Range(0,Banners.Count)]; 
	}
}


public class MyBanner : MonoBehaviour
{
    public bool IsLoading = false; 
    public String bannerURL; 
    public String imageURL;
    public Sprite appSprite; 
}
