/*
 * Scene entry point. On Awake it survives scene loads, passes its inspector fields to
 * QuariToSettings and starts the first banner load. After 5 s, and then every 5 s, it loads again
 * whenever no banner is cached. The static methods forward to QuariToBannerCache, and
 * LoadAndShowAds shows the banner once its load succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using PelteTra.Unity.Api;

public class QuariTo : MonoBehaviour
{
    public bool isDebug;
    public string apiKey;

    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
        QuariToInitSettings settings = new QuariToInitSettings();
        settings.isDebug = isDebug;
        settings.apiKey = apiKey;
        Initialize(settings);
        InvokeRepeating("CheckToReloadCach", 5f, 5f);
    }

    static void Initialize(QuariToInitSettings settings)
    {
        QuariToSettings.SetSettings(settings);
        QuariToBannerCache.Load();
    }

    private void CheckToReloadCach()
    {
        if (!QuariToBannerCache.HasCache())
        {
            QuariToBannerCache.Load();
        }
    }

    public static BannerObject Show()
    {
        return QuariToBannerCache.Show();
    }

    public static BannerObject Load()
    {
        return QuariToBannerCache.Load();
    }

    public static BannerObject LoadAndShowAds()
    {
        return Load().OnLoad(isLoad =>
        {
            if (isLoad) Show();
        });
    }

    public static void Hide()
    {
        QuariToBannerCache.Hide();
    }
}
