using UnityEngine;

namespace GameUI.Gestures
{
    /// <summary>
    /// Shows the gesture hint: each gesture is a child object named after its GestureType.
    /// </summary>
    public class GestureManager : MonoBehaviour
    {
        public enum GestureType
        {
            Tap
        }

        public void StartGesture(GestureType gesture)
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(child.name == gesture.ToString());
            }
        }
    }
}
