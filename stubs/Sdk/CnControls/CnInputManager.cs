// Stand-in for CN Controls (CnInputManager, VirtualAxis, VirtualButton, SimpleJoystick): virtual axes and buttons that on-screen controls register, falling back to UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
    /// <summary>
    /// The axis values pass through CnInputManager's lookups, as in CN Controls.
    /// </summary>
    public class VirtualAxis
    {
        public string Name { get; private set; }
        public float Value { get; set; }

        public VirtualAxis(string name) { Name = name; }
    }

    public class VirtualButton
    {
        int pressedFrame = int.MinValue, releasedFrame = int.MinValue;

        public string Name { get; private set; }
        public bool IsPressed { get; private set; }
        public Vector3 PressPosition { get; private set; }

        public VirtualButton(string name) { Name = name; }

        // The pointer's screen position is read from Input.mousePosition (where the host puts the pointer).
        public void Press(PointerEventData eventData)
        {
            if (IsPressed) return;
            IsPressed = true;
            pressedFrame = Time.frameCount;
            PressPosition = Input.mousePosition;
        }

        public void Release()
        {
            if (!IsPressed) return;
            IsPressed = false;
            releasedFrame = Time.frameCount;
        }

        // Down/Up hold for the first frame after the change, as UnityEngine.Input's do.
        public bool GetButtonDown { get { return IsPressed && Time.frameCount == pressedFrame + 1; } }
        public bool GetButtonUp { get { return !IsPressed && Time.frameCount == releasedFrame + 1; } }
    }

    public static class CnInputManager
    {
        static readonly Dictionary<string, List<VirtualAxis>> axes = new Dictionary<string, List<VirtualAxis>>();
        static readonly Dictionary<string, List<VirtualButton>> buttons = new Dictionary<string, List<VirtualButton>>();

        static List<T> ListOf<T>(Dictionary<string, List<T>> d, string name)
        {
            List<T> l;
            if (!d.TryGetValue(name, out l)) d[name] = l = new List<T>();
            return l;
        }

        public static void RegisterVirtualAxis(VirtualAxis axis) { ListOf(axes, axis.Name).Add(axis); }
        public static void UnregisterVirtualAxis(VirtualAxis axis) { ListOf(axes, axis.Name).Remove(axis); }
        public static void RegisterVirtualButton(VirtualButton button) { ListOf(buttons, button.Name).Add(button); }
        public static void UnregisterVirtualButton(VirtualButton button) { ListOf(buttons, button.Name).Remove(button); }

        // The registered axis of that name that is off centre the most; centred or none: UnityEngine.Input's axis.
        public static float GetAxis(string axisName)
        {
            float v = 0f;
            foreach (VirtualAxis a in ListOf(axes, axisName)) if (Mathf.Abs(a.Value) > Mathf.Abs(v)) v = a.Value;
            return v != 0f ? v : Input.GetAxis(axisName);
        }

        public static bool GetButton(string buttonName)
        {
            foreach (VirtualButton b in ListOf(buttons, buttonName)) if (b.IsPressed) return true;
            return Input.GetButton(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            foreach (VirtualButton b in ListOf(buttons, buttonName)) if (b.GetButtonDown) return true;
            return Input.GetButtonDown(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            foreach (VirtualButton b in ListOf(buttons, buttonName)) if (b.GetButtonUp) return true;
            return Input.GetButtonUp(buttonName);
        }

        // Where the pressed button of that name was touched; for a button held through Input, the pointer's position.
        public static Vector3 GetButtonPossition(string buttonName)
        {
            foreach (VirtualButton b in ListOf(buttons, buttonName)) if (b.IsPressed) return b.PressPosition;
            return Input.GetButton(buttonName) ? Input.mousePosition : Vector3.zero;
        }
    }

    // An on-screen stick: dragging from where the pointer went down moves both axes within MovementRange pixels.
    public class SimpleJoystick : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        public float MovementRange = 50f;
        public string HorizontalAxisName = "Horizontal";
        public string VerticalAxisName = "Vertical";
        public ControlMovementDirection JoystickMoveAxis = ControlMovementDirection.Both;

        protected VirtualAxis HorizintalAxis;
        protected VirtualAxis VerticalAxis;

        Vector3 pointerDownPosition;

        protected virtual void OnEnable()
        {
            HorizintalAxis = HorizintalAxis ?? new VirtualAxis(HorizontalAxisName);
            VerticalAxis = VerticalAxis ?? new VirtualAxis(VerticalAxisName);
            CnInputManager.RegisterVirtualAxis(HorizintalAxis);
            CnInputManager.RegisterVirtualAxis(VerticalAxis);
        }

        protected virtual void OnDisable()
        {
            CnInputManager.UnregisterVirtualAxis(HorizintalAxis);
            CnInputManager.UnregisterVirtualAxis(VerticalAxis);
            HorizintalAxis.Value = VerticalAxis.Value = 0f;
        }

        public virtual void OnPointerDown(PointerEventData eventData) { pointerDownPosition = Input.mousePosition; }

        /// <summary>
        /// The drag offset comes from Input.mousePosition, and the eventData is ignored. CN
        /// Controls' joystick takes the pointer from the event data and also moves its stick
        /// graphic, which this class has none of.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector3 d = Input.mousePosition - pointerDownPosition;
            float range = MovementRange > 0f ? MovementRange : 1f;
            if ((JoystickMoveAxis & ControlMovementDirection.Horizontal) != 0) HorizintalAxis.Value = Mathf.Clamp(d.x / range, -1f, 1f);
            if ((JoystickMoveAxis & ControlMovementDirection.Vertical) != 0) VerticalAxis.Value = Mathf.Clamp(d.y / range, -1f, 1f);
        }

        public virtual void OnPointerUp(PointerEventData eventData) { HorizintalAxis.Value = VerticalAxis.Value = 0f; }
    }
}
