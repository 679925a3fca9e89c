/*
 * Shows a banner on start and closes it if none appears within five seconds.
 */
using UnityEngine;

public class BannerLoaderMenu : BannerLoader 
{
	new public void Start()
	{
        base.Start(); 
		UpdateBanner();
		Invoke("SkipBanner",5.0f); 
	}
	void SkipBanner()
	{
        if (!isShow)
            CloseBanner(); 
	}
}
