// Stand-in for EZ Camera Shake (CameraShaker, CameraShakeInstance): shakes fade in/out and offset the shaker's transform a little.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        public float Magnitude;
        public float Roughness;
        public Vector3 PositionInfluence;
        public Vector3 RotationInfluence;
        public bool DeleteOnInactive = true;
        public float ScaleMagnitude = 1f;

        float fadeOutDuration, fadeInDuration, currentFadeTime, tick;
        bool sustain;

        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude; Roughness = roughness;
            fadeInDuration = fadeInTime; fadeOutDuration = fadeOutTime;
            currentFadeTime = fadeInTime > 0 ? 0f : 1f;
            sustain = fadeInTime > 0;
            tick = Random.Range(-100f, 100f);
        }

        public CameraShakeInstance(float magnitude, float roughness)
        {
            Magnitude = magnitude; Roughness = roughness;
            sustain = true;
            tick = Random.Range(-100f, 100f);
        }

        public CameraShakeState CurrentState
        {
            get
            {
                if (currentFadeTime > 0 && currentFadeTime < 1 && sustain) return CameraShakeState.FadingIn;
                if (currentFadeTime > 0 && currentFadeTime < 1 && !sustain) return CameraShakeState.FadingOut;
                if (currentFadeTime <= 0 && !sustain) return CameraShakeState.Inactive;
                return CameraShakeState.Sustained;
            }
        }

        // Smooth pseudo-noise in [-0.5, 0.5] per axis, scaled by the current fade and magnitude.
        public Vector3 UpdateShake(float deltaTime)
        {
            Vector3 amount = new Vector3(Noise(tick, 0f), Noise(0f, tick), Noise(tick, tick)) * (Magnitude * ScaleMagnitude * currentFadeTime);

            if (fadeInDuration > 0 && sustain)
            {
                if (currentFadeTime < 1) currentFadeTime += deltaTime / fadeInDuration;
                else if (fadeOutDuration > 0) sustain = false;
            }
            if (!sustain) currentFadeTime = fadeOutDuration > 0 ? currentFadeTime - deltaTime / fadeOutDuration : 0f;
            currentFadeTime = Mathf.Clamp01(currentFadeTime);

            tick += deltaTime * Roughness * (sustain ? 1f : currentFadeTime);
            return amount;
        }

        /// <summary>
        /// A sum of two sines stands in for noise here, while EZ Camera Shake uses
        /// Mathf.PerlinNoise minus 0.5 on each axis. The range is about the same, but the shake
        /// pattern differs.
        /// </summary>
        static float Noise(float x, float y) { return 0.25f * (Mathf.Sin(x * 1.7f + y * 0.3f) + Mathf.Sin(x * 0.61f - y * 2.3f + 1f)); }

        public void StartFadeOut(float fadeOutTime)
        {
            if (fadeOutTime == 0) currentFadeTime = 0;
            fadeOutDuration = fadeOutTime;
            fadeInDuration = 0;
            sustain = false;
        }

        public void StartFadeIn(float fadeInTime)
        {
            if (fadeInTime == 0) currentFadeTime = 1;
            fadeInDuration = fadeInTime;
            fadeOutDuration = 0;
            sustain = true;
        }
    }

    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        public Vector3 DefaultPosInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 DefaultRotInfluence = new Vector3(1, 1, 1);
        public Vector3 RestPositionOffset = Vector3.zero;
        public Vector3 RestRotationOffset = Vector3.zero;

        readonly List<CameraShakeInstance> shakes = new List<CameraShakeInstance>();

        void Awake() { Instance = this; }

        void Update()
        {
            Vector3 pos = Vector3.zero, rot = Vector3.zero;
            for (int i = 0; i < shakes.Count; i++)
            {
                CameraShakeInstance c = shakes[i];
                if (c.CurrentState == CameraShakeState.Inactive && c.DeleteOnInactive) { shakes.RemoveAt(i--); continue; }
                if (c.CurrentState == CameraShakeState.Inactive) continue;
                Vector3 amount = c.UpdateShake(Time.deltaTime);
                pos += CameraUtilities.MultiplyVectors(amount, c.PositionInfluence);
                rot += CameraUtilities.MultiplyVectors(amount, c.RotationInfluence);
            }
            transform.localPosition = pos + RestPositionOffset;
            transform.localEulerAngles = rot + RestRotationOffset;
        }

        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            var shake = new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime) { PositionInfluence = DefaultPosInfluence, RotationInfluence = DefaultRotInfluence };
            shakes.Add(shake);
            return shake;
        }

        public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
        {
            var shake = new CameraShakeInstance(magnitude, roughness) { PositionInfluence = DefaultPosInfluence, RotationInfluence = DefaultRotInfluence, DeleteOnInactive = false };
            shake.StartFadeIn(fadeInTime);
            shakes.Add(shake);
            return shake;
        }
    }
}
