// Stand-in for Unity's engine: Gradient (colour over 0..1; a new gradient is white from end to end, as in Unity).
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        // Colour stops (time in 0..1, sorted); Unity's default gradient is opaque white.
        private float[] m_Times = { 0f, 1f };
        private Color[] m_Colors = { Color.white, Color.white };

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            if (time <= m_Times[0]) return m_Colors[0];
            for (int i = 1; i < m_Times.Length; i++)
            {
                if (time <= m_Times[i])
                {
                    float span = m_Times[i] - m_Times[i - 1];
                    float t = span > 0f ? (time - m_Times[i - 1]) / span : 1f;
                    return Color.Lerp(m_Colors[i - 1], m_Colors[i], t);
                }
            }
            return m_Colors[m_Colors.Length - 1];
        }
    }
}
