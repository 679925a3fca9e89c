// Stand-in for the QuariTo banner SDK's canvas: shows the SDK's banner view or its error view (both in src).
using UnityEngine;
using UnityEngine.UI;

namespace PelteTra.Unity.Api
{
    public class QuariToCanvas : MonoBehaviour
    {
        static QuariToCanvas _instance;
        public QuariToCanvasBanner banner;
        public QuariToCanvasException exception;

        // The SDK's canvas is made on first use and kept across scenes.
        public static QuariToCanvas instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("QuariToCanvas");
                    go.AddComponent<Canvas>();
                    _instance = go.AddComponent<QuariToCanvas>();
                    _instance.banner = Child<QuariToCanvasBanner>(go, "Banner");
                    _instance.banner.parentCanvas = _instance;
                    _instance.banner.btnTransform = new GameObject("Close").AddComponent<RectTransform>();
                    _instance.banner.btnTransform.SetParent(_instance.banner.transform, false);
                    _instance.banner.image = _instance.banner.gameObject.AddComponent<Image>();
                    _instance.exception = Child<QuariToCanvasException>(go, "Exception");
                    _instance.exception.parentCanvas = _instance;
                    DontDestroyOnLoad(go);
                }
                return _instance;
            }
        }

        static T Child<T>(GameObject parent, string name) where T : MonoBehaviour
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        public void Show(BannerObject bannerObject)
        {
            exception.Hide();
            banner.Show(bannerObject);
        }

        public void Show(QuariToExceptionType type)
        {
            banner.Hide();
            exception.Show(type);
        }

        public void Hide()
        {
            banner.Hide();
            exception.Hide();
        }
    }
}
