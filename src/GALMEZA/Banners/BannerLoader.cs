/*
 * Downloads an image from a URL and turns it into a sprite for a callback, run as a coroutine on
 * this component through LoadBanner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace GALMEZA.Banners
{
    public class BannerLoader : MonoBehaviour
    {

        IEnumerator Load(string url, Action<Sprite> callback)
        {
            WWW texLink = new WWW(url);

            // Polls each frame until the request finishes. On an error only a log is written and
            // the callback is not called.
            while (!texLink.isDone)
                yield return null;
            if (!string.IsNullOrEmpty(texLink.error))
            {
                Debug.Log(texLink.error);
            }
            else
            {
                // LoadImage replaces the 2x2 placeholder size with the decoded image's size; the
                // sprite is then cut from a fixed 350x288 rect at the origin.
                Texture2D webTexture = new Texture2D(2, 2);

                webTexture.LoadImage(texLink.bytes);
                Sprite sprite = Sprite.Create(webTexture, new Rect(0, 0, 350, 288), Vector2.zero);
                if (null == sprite)
                {
                    Debug.Log("Sprite wasnt Created.");
                    yield break; //Не нашли или не загрузили
                }

                callback(sprite);
            }
        }

        public void LoadBanner(string url, Action<Sprite> callback)
        {
            StartCoroutine(Load(url, callback));
        }
    }
}
