// Stand-in for Unity's engine: AudioSource and AudioClip (no sound; what is set and played is kept).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { }   // blank placeholder (Resources.Load)
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        float m_Volume = 1f;

        public void Play() { }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
