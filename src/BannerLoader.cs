/*
 * Shows one banner from the scene's BannerManager on this object's Image, and hides the object
 * when it is closed or when the manager reports a failed config download. Init finds the manager
 * by object name and subscribes to its event. Show waits for the manager to finish its config and
 * then for the chosen banner's sprite before applying it. OnDestroy removes the subscription.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class BannerLoader : MonoBehaviour
{
    private BannerManager bannerManager;
    [SerializeField]
    private GameObject closeButton;
    public bool ShowBanner = false;
    private String BannerURL;
    public bool isShow; 

    /// <summary>
    /// The manager raises this event only when the config download fails, so a failed config hides
    /// the banner.
    /// </summary>
    void ParseConfigHandler (System.Object sender, EventArgs e)
    {
        Debug.Log("eventHandler");
        CloseBanner();

    }

	public void Start()
	{
 		Init();
	}
	private void Init()
	{
        isShow = false;
		GameObject Go = GameObject.Find("BannerManager");
		if(Go)
		{
			bannerManager = Go.GetComponent<BannerManager>();
            bannerManager.eventParseConfig += ParseConfigHandler;
		}
		if(closeButton)
		{
			closeButton.SetActive(false); 
		}
	}
    public void UpdateBanner()
	{
        if (ShowBanner)
        {
            // Reset first so that isShow stays false until a sprite is actually applied;
            // BannerLoaderMenu reads this flag.
            isShow = false;
            StartCoroutine(Show()); 
        }
        else
            CloseBanner(); 

	}
   
    private IEnumerator Show()
    {
        // With no manager found, the coroutine ends at once and nothing is shown.
        if (bannerManager)
        {
            // Polls once per frame; if the config download failed, isInit never becomes true.
            while (!bannerManager.isInit)
                yield return null;
            MyBanner Banner = bannerManager.MyBannerGet();
            // IsLoading turns true only after the manager has built the sprite.
            while (!Banner.IsLoading)
                yield return null;
            
            isShow = true;
            BannerURL = Banner.bannerURL;
            Image image = GetComponent<Image>();
            image.sprite = Banner.appSprite;
            image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            if (closeButton)
            {
                closeButton.SetActive(true);
            }
        }
        

    }
	public void CloseBanner()
	{
        gameObject.SetActive(false);
	}
	public void BannerButton()
	{
        // BannerURL is set only once a banner is shown, so earlier clicks do nothing.
        if (BannerURL != null)
            Application.OpenURL(BannerURL); 
	}
    void OnDestroy()
    {
        if (bannerManager)
            bannerManager.eventParseConfig -= ParseConfigHandler;
    }



}
