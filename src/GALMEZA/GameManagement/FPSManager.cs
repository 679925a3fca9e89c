/*
 * Counts frames over fixed half-second windows of real time and writes the resulting FPS figure to
 * the listed text fields. Awake also caps the frame rate at 60.
 */
using UnityEngine;

namespace GALMEZA.GameManagement
{
	public class FPSManager : SingletonMonoBehaviour<FPSManager>
	{
		[SerializeField]
		private UnityEngine.UI.Text[] toUpdate;
		public int m_CurrentFps { get; private set; }

		const float fpsMeasurePeriod = 0.5f;
		private int m_FpsAccumulator = 0;
		private float m_FpsNextPeriod = 0;
		private const string display = "{0} FPS";

        public override void Awake()
        {
            base.Awake();
			m_CurrentFps = 1;
			SetTargetFrameRate(60);
		}

		void Start()
		{
			// Real time is used, so the Time.timeScale setting does not affect the measurement.
			m_FpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
		}

		public void SetTargetFrameRate(int value)
		{
			Application.targetFrameRate = value;
		}

		void Update()
		{
			// measure average frames per second
			m_FpsAccumulator++;
			if (Time.realtimeSinceStartup > m_FpsNextPeriod)
			{
				// Frames divided by the period: 29 frames in 0.5 s gives 58 FPS.
				m_CurrentFps = (int)(m_FpsAccumulator / fpsMeasurePeriod);
				m_FpsAccumulator = 0;
				// The deadline advances by the fixed period rather than resetting to now, so the
				// windows stay evenly spaced.
				m_FpsNextPeriod += fpsMeasurePeriod;


				if (toUpdate != null)
				{
					foreach (var item in toUpdate)
					{
						item.text = string.Format(display,m_CurrentFps);
					}
				}
			}
		}
	}
}
