// Stand-in for Stan's Assets common parts: SA.Common.Pattern.Singleton<T>, SA.Common.Models.Result, SA.Common.Util.Helpers, Texture2D.ToSprite, SA.Analytics.Google (hits are logged).
using UnityEngine;

namespace SA.Common.Pattern
{
    // The live component of type T, created on a kept GameObject when the scenes hold none.
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                        DontDestroyOnLoad(_instance.gameObject);
                    }
                }
                return _instance;
            }
        }
    }
}

namespace SA.Common.Models
{
    public class Result
    {
        public bool IsSucceeded;
        public bool IsFailed { get { return !IsSucceeded; } }
        public string Message = string.Empty;
    }
}

namespace SA.Common.Util
{
    public static class Helpers { }
}

public static class SA_TextureExtensions
{
    public static Sprite ToSprite(this Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}

namespace SA.Analytics.Google
{
    public static class Manager
    {
        static readonly Client s_client = new Client();
        public static Client Client { get { return s_client; } }
    }

    public class Client
    {
        /// <summary>
        /// Only logs the hit; nothing is sent to Google Analytics.
        /// </summary>
        public void SendTransactionHit(string transactionId, string affiliation, string currencyCode, float revenue, float shipping, float tax)
        {
            Debug.Log("[GoogleAnalytics] TransactionHit id=" + transactionId + " affiliation=" + affiliation + " currency=" + currencyCode + " revenue=" + revenue + " shipping=" + shipping + " tax=" + tax);
        }
    }
}
