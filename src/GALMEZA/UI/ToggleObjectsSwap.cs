/*
 * Shows one set of GameObjects while a Toggle is on and the other set while it is off. The handler
 * is attached in Awake and also run in OnEnable, so the objects match the toggle's current state
 * whenever this component becomes active, not only after the user clicks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.UI
{

    public class ToggleObjectsSwap : MonoBehaviour
    {

        private Toggle _targetToggle;

        [SerializeField]
        private GameObject[] _onObjects = new GameObject[] { };
        [SerializeField]
        private GameObject[] _offObjects = new GameObject[] { };

        void Awake()
        {
            _targetToggle = GetComponent<Toggle>();
           
            _targetToggle.onValueChanged.AddListener(ToggleValueChangedHandler);
        }


        void OnEnable()
        {
            ToggleValueChangedHandler(_targetToggle.isOn);
        }

        /// <summary> handles toggle checkbox state change </summary>
        private void ToggleValueChangedHandler(bool value)
        {
            foreach (var toObj in _onObjects)
            {
                toObj.SetActive(value);
            }

            foreach (var toObj in _offObjects)
            {
                toObj.SetActive(!value);
            }
        }

    }
}
