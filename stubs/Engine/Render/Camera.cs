// Stand-in for Unity's engine: Camera (main camera lookup, pinhole projection against Screen.width/height).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float Near = 0.3f;
        public float fieldOfView { get; set; } = 60f;   // vertical, degrees
        public float farClipPlane { get; set; } = 1000f;

        // The enabled camera tagged "MainCamera" in an active object, else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
        float Focal { get { return 1f / (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
        Quaternion Rot { get { return transform.rotation; } }
        static Quaternion Inv(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        // viewport x/y in 0..1, z = distance in front of the camera along its forward axis
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Inv(Rot) * (position - transform.position);
            float z = Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
            return new Vector3(0.5f + 0.5f * p.x * Focal / Aspect / z, 0.5f + 0.5f * p.y * Focal / z, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // origin on the near plane, through the given pixel
        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = 2f * position.x / Math.Max(1, Screen.width) - 1f, ny = 2f * position.y / Math.Max(1, Screen.height) - 1f;
            Vector3 local = new Vector3(nx * Aspect / Focal, ny / Focal, 1f);
            return new Ray(transform.position + Rot * (local * Near), Rot * local);
        }
    }
}
