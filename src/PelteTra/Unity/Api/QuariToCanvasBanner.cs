/*
 * Displays the banner on a canvas, keeps its picture and button placed for the current screen
 * orientation, and turns the first tap into a click report. Show resets the click guard, records
 * the show time and draws the sprite. While the object is active, a coroutine checks the
 * orientation every 0.1 s of real time and redraws when it changes. Close hands the close to the
 * cache before the parent canvas hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PelteTra.Unity.Api
{
	public class QuariToCanvasBanner : MonoBehaviour
	{
		public QuariToCanvas parentCanvas;
		public RectTransform btnTransform;
		public Image image;

		private BannerObject _bannerObject;

		private long showTime;

		private ScreenOrientation screenOrientationLast;

		private bool isClick = false;

		/// <summary>
		/// Distance in canvas units from the chosen screen corner to btnTransform; with 50, a
		/// top-right anchor puts the button at (-50, -50).
		/// </summary>
		private float anchorOfSet = 50;

		public void Show(BannerObject banner)
		{
            isClick = false;
            _bannerObject = banner;
            showTime = QuariToUtils.getTime();
            ShowSprite(banner.sprite);
            gameObject.SetActive(true);
        }

		public void Close()
		{
			Debug.Log("QuariToCanvasBanner: close");
			QuariToBannerCache.Close();
			parentCanvas.Hide();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
        }

		public void Click()
		{
			// Only the first click after each Show is reported; later taps return here until Show
			// resets isClick.
			if (isClick) return;

			isClick = true;
			long finishTime = QuariToUtils.getTime();
			// Elapsed time between Show and this click, in whatever units QuariToUtils.getTime
			// returns.
			long time = finishTime - showTime;

			QuariToBannerClickInfo info = new QuariToBannerClickInfo();
			info.time = time;
            // The mouse position is in screen pixels, and the cast drops the fraction, so 120.7
            // becomes 120.
            info.clickPosX = (int)Input.mousePosition.x;
            info.clickPosY = (int)Input.mousePosition.y;
			QuariToBannerCache.Click(info);
		}

        private void OnEnable()
        {
            StartCoroutine(RealTimeUpdate());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        IEnumerator RealTimeUpdate()
        {
            while (true)
            {
                // The null check skips redraws before the first Show. WaitForSecondsRealtime keeps
                // polling even when Time.timeScale is 0.
                if (screenOrientationLast != GetScreenOrientation() && _bannerObject != null)
                {
                    ShowSprite(_bannerObject.sprite);
                }
                yield return new WaitForSecondsRealtime(.1f);
            }
        }

        private void ShowSprite(Sprite sp)
        {
            Sprite result = null;
            // Recorded before drawing, so RealTimeUpdate redraws only after the next change.
            screenOrientationLast = GetScreenOrientation();

            gameObject.SetActive(true);
            // A banner wider than it is tall is horizontal, and a square one takes the vertical
            // branch. In each branch, the two orientations at right angles to the banner rotate it
            // with QuariToUtils.RotateSprite and move btnTransform to the top-left or bottom-right
            // corner. Every other orientation keeps the sprite as it is, with btnTransform at the
            // top-right.
            if (sp.textureRect.width > sp.textureRect.height) //horizontal banner
            {
                switch (screenOrientationLast)
                {
                    case ScreenOrientation.Portrait:
                        btnTransform.anchorMin = new Vector2(0, 1);
                        btnTransform.anchorMax = new Vector2(0, 1);
                        btnTransform.anchoredPosition = new Vector2(anchorOfSet, -anchorOfSet);
                        result = QuariToUtils.RotateSprite(sp, true);
                        break;
                    case ScreenOrientation.PortraitUpsideDown:
                        btnTransform.anchorMin = new Vector2(1, 0);
                        btnTransform.anchorMax = new Vector2(1, 0);
                        btnTransform.anchoredPosition = new Vector2(-anchorOfSet, anchorOfSet);
                        result = QuariToUtils.RotateSprite(sp, false);
                        break;
                    default:
                        btnTransform.anchorMin = new Vector2(1, 1);
                        btnTransform.anchorMax = new Vector2(1, 1);
                        btnTransform.anchoredPosition = new Vector2(-anchorOfSet, -anchorOfSet);
                        result = sp;
                        break;
                }
            }
            else //vertical banner
            {
                switch (screenOrientationLast)
                {
                    case ScreenOrientation.LandscapeLeft:
                        btnTransform.anchorMin = new Vector2(0, 1);
                        btnTransform.anchorMax = new Vector2(0, 1);
                        btnTransform.anchoredPosition = new Vector2(anchorOfSet, -anchorOfSet);
                        result = QuariToUtils.RotateSprite(sp, true);
                        break;
                    case ScreenOrientation.LandscapeRight:
                        btnTransform.anchorMin = new Vector2(1, 0);
                        btnTransform.anchorMax = new Vector2(1, 0);
                        btnTransform.anchoredPosition = new Vector2(-anchorOfSet, anchorOfSet);
                        result = QuariToUtils.RotateSprite(sp, false);
                        break;
                    default:
                        btnTransform.anchorMin = new Vector2(1, 1);
                        btnTransform.anchorMax = new Vector2(1, 1);
                        btnTransform.anchoredPosition = new Vector2(-anchorOfSet, -anchorOfSet);
                        result = sp;
                        break;
                }
            }

            image.sprite = result;
        }

        private ScreenOrientation GetScreenOrientation()
        {
            return Screen.orientation;
        }
    }
}
