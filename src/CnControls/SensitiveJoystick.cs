/*
 * Joystick that reshapes each axis after the base drag handling by passing its magnitude through
 * SensitivityCurve and keeping its sign.
 */
using UnityEngine;

namespace CnControls
{
    public class SensitiveJoystick : SimpleJoystick
    {
        /// <summary>
        /// The default curve maps 0 to 0 and 1 to 1 with unit tangents, which leaves input
        /// unchanged.
        /// </summary>
        public AnimationCurve SensitivityCurve = new AnimationCurve
            (
                new Keyframe(0.0f, 0.0f, 1.0f, 1.0f),
                new Keyframe(1.0f, 1.0f, 1.0f, 1.0f)
             );

        public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnDrag(eventData);
            float xValue = HorizintalAxis.Value;
            float yValue = VerticalAxis.Value;
            float xSign = Mathf.Sign(xValue);
            float ySign = Mathf.Sign(yValue);

            // Mathf.Sign(0) is 1, so a zero axis evaluates the curve at 0. If the curve maps 0.5
            // to 0.25, an axis value of -0.5 becomes -0.25.
            HorizintalAxis.Value = xSign * SensitivityCurve.Evaluate(xSign * xValue);
            VerticalAxis.Value = ySign * SensitivityCurve.Evaluate(ySign * yValue);
        }
    }
}
