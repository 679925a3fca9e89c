/*
 * Builds one toggle dot per slide of the scene's ComicsUIView under this object and keeps the dot
 * for the current slide switched on, syncing once at Start and then on every OnSlideChanged event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comics
{
    public class ComicsPageUIController : MonoBehaviour
    {
        [SerializeField]
        private Toggle _dotPrefab;

        private Toggle[] _createdToggles = null;
        private ComicsUIView _view = null;
        #region UNITY_CALL
        private void Start()
        {
            _view = FindObjectOfType<ComicsUIView>();
            GenerateDots();

            if(_view != null)
            {
                _view.OnSlideChanged += OnSlideChanged;

                // Called directly once so the dot matches the slide already shown before any
                // change event arrives.
                OnSlideChanged(_view.CurrentSlideID);
            }
        }
        private void OnDisable()
        {
            if(_view != null)
            {
                _view.OnSlideChanged -= OnSlideChanged;
            }
        }
        #endregion

        private void OnSlideChanged(int slideID)
        {
            // slideID indexes the array built in GenerateDots, so it must lie in 0..slidesCount-1.
            _createdToggles[slideID].isOn = true;
        }
        private void GenerateDots()
        {
            int slidesCount = _view.GetSlidesCount();
            _createdToggles = new Toggle[slidesCount];

            for(int i=0; i< slidesCount; i++)
            {
                _createdToggles[i] = Instantiate(_dotPrefab);
                _createdToggles[i].transform.SetParent(this.transform);

                _createdToggles[i].gameObject.SetActive(true);
            }
        }
    }
}
