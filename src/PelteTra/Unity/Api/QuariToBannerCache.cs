/*
 * Keeps one shared banner model that every load, show, click and close updates in place, so all
 * callers of Load and Show hold the same instance. Load starts a download and returns at once, and
 * LoadCallback later copies the result into the model. Show asks the server to show the banner
 * only when one is cached. Otherwise it reports a failed show and starts a new load.
 */
namespace PelteTra.Unity.Api
{
	public static class QuariToBannerCache
	{
		private static BannerObject loadingAds = new BannerObject(null);

		public static bool HasCache()
		{
            return loadingAds.isInit;
		}

        public static BannerObject Load()
        {
			QuariToBannerDownloader.Load(LoadCallback);
            return loadingAds;
        }

        /// <summary>
        /// Copies the download result into the shared model, or clears it with Set(null) when the
        /// result is not initialised, then reports the outcome through Loaded.
        /// </summary>
        static void LoadCallback(BannerObject result)
        {
            if (!result.isInit)
            {
                loadingAds.Set(null);
                loadingAds.Loaded(false);
            }
            else
            {
                loadingAds.Set(result);
                loadingAds.Loaded(true);
            }
        }

        public static BannerObject Show()
        {
            if (loadingAds.isInit) { //hasCache
                QuariToBannerShow.Show(loadingAds, ShowCallback);
            }
            else { //no cache
                loadingAds.Show(false);
                Load();
            }

            return loadingAds;
        }

        static void ShowCallback(QuariToBannerShowRequestData result)
        {
            if(result.success) {
				loadingAds.token = result.token;

                loadingAds.Show(true);
                QuariToCanvas.instance.Show(loadingAds);
            } else {
                loadingAds.Show(false);
            }            
        }

        public static void Click(QuariToBannerClickInfo clickInfo)
        {
            QuariToBannerClick.ClickBanner(loadingAds, clickInfo, ClickCallback);
        }

        /// <summary>
        /// Runs on whatever the click request returned, error or success, so the banner is always
        /// closed after a tap.
        /// </summary>
        static void ClickCallback(QuariToBannerClickRequestData result)
        {
            //Notify model that banner was clicked
            loadingAds.Click();

            //Close banner
            Hide();
        }

        public static void Close()
        {
            //Notify model that banner close
            loadingAds.Close();

            Load();
        }

        public static void Hide()
        {
            QuariToCanvas.instance.Hide();
        }
    }
}
