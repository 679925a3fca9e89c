// Stand-in for Unity's engine: UnityEngine.UI controls (Selectable, Button, Toggle, ToggleGroup, Slider, Dropdown, CanvasScaler).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        private bool _interactable = true;
        public bool interactable { get { return _interactable; } set { _interactable = value; } }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();
        private int _onClickOwner;
        public Button() { _onClickOwner = GetInstanceID(); }
        public ButtonClickedEvent onClick
        {
            get { return UnityEventBase.Owned(this, ref _onClick, ref _onClickOwner); }
            set { _onClick = value; _onClickOwner = GetInstanceID(); }
        }
    }

    public class Toggle : Selectable
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;
        private ToggleEvent _onValueChanged = new ToggleEvent();
        private int _eventOwner;
        public Toggle() { _eventOwner = GetInstanceID(); }
        public ToggleEvent onValueChanged
        {
            get { return UnityEventBase.Owned(this, ref _onValueChanged, ref _eventOwner); }
            set { _onValueChanged = value; _eventOwner = GetInstanceID(); }
        }

        public ToggleGroup group { get; set; }

        // Setting a new value fires onValueChanged, as a click on the toggle does; turned on, it first turns its group's others off.
        public bool isOn
        {
            get { return _isOn; }
            // Turning off the last toggle that is on in a group goes through here, where Unity's
            // group keeps it on unless its allowSwitchOff is set.
            set { if (_isOn == value) return; _isOn = value; if (value && group != null) group.NotifyToggleOn(this); if (onValueChanged != null) onValueChanged.Invoke(value); }
        }
    }

    // The toggles whose group it is: one on turns the other active ones off.
    public class ToggleGroup : MonoBehaviour
    {
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in FindObjectsOfType<Toggle>())
                if (other.group == this && other != toggle) other.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float _maxValue = 1f, _value;
        private SliderEvent _onValueChanged = new SliderEvent();
        private int _eventOwner;
        public Slider() { _eventOwner = GetInstanceID(); }
        public SliderEvent onValueChanged
        {
            get { return UnityEventBase.Owned(this, ref _onValueChanged, ref _eventOwner); }
            set { _onValueChanged = value; _eventOwner = GetInstanceID(); }
        }

        public float maxValue { get { return _maxValue; } set { _maxValue = value; Set(_value); } }
        // Clamped to [0, maxValue]; a change fires onValueChanged.
        public float value { get { return _value; } set { Set(value); } }

        private void Set(float v)
        {
            // The lower bound is fixed at 0: Unity's slider has a settable minValue and a
            // wholeNumbers option.
            v = Mathf.Clamp(v, 0f, _maxValue);
            if (_value == v) return;
            _value = v;
            if (onValueChanged != null) onValueChanged.Invoke(v);
        }
    }

    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
        }

        private int _value;
        public Image captionImage;
        public List<OptionData> options = new List<OptionData>();

        // Clamped to the options; the caption image shows the chosen option's image.
        public int value
        {
            get { return _value; }
            set
            {
                // No change event fires and no caption text is set here, unlike Unity's dropdown.
                _value = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (captionImage != null && _value < options.Count) captionImage.sprite = options[_value].image;
            }
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}
