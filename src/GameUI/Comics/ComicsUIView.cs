using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameUI.Comics
{
    /// <summary>
    /// Shows one slide of the comics at a time; a swipe to the left turns to the next one, to the right back.
    /// </summary>
    public class ComicsUIView : MonoBehaviour
    {
        public event Action<int> OnSlideChanged;

        [SerializeField]
        private List<GameObject> _slides = new List<GameObject>();

        public int CurrentSlideID { get; private set; }

        private void Awake()
        {
            ShowSlide(0);
        }

        public int GetSlidesCount()
        {
            return _slides.Count;
        }

        public void Act_swipeLeft()
        {
            ShowSlide(CurrentSlideID + 1);
        }

        public void Act_swipeRight()
        {
            ShowSlide(CurrentSlideID - 1);
        }

        private void ShowSlide(int slideID)
        {
            if (slideID < 0 || slideID >= _slides.Count)
                return;

            CurrentSlideID = slideID;
            for (int i = 0; i < _slides.Count; i++)
            {
                _slides[i].SetActive(i == slideID);
            }

            if (OnSlideChanged != null)
                OnSlideChanged(slideID);
        }
    }
}
