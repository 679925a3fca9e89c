/*
 * Drives a day/night cycle by sampling gradients and curves at the current day progress and
 * pushing the results into global shader values, fog and an optional sky material. Update runs
 * CheckFire every frame, but the colour pass only runs once updateInterval seconds have passed
 * since the last one. Each colour pass also advances DayCycle, which wraps at its maximum. Fire
 * objects register through static events while the component is enabled, and CheckFire passes the
 * nearest one to shaders.
 */
using UnityEngine;
using System.Collections.Generic;
using GALMEZA.Patterns;
using GALMEZA.DevTools;
using GALMEZA.Reusable;
using System;

[ExecuteInEditMode]
public class DayTime : Singleton<DayTime>
{
	public Color m_DayColor = Color.white;
	public Color m_FogColor = Color.grey;
	public Color m_SkyColor = Color.grey;
	public Color m_SunColor = Color.grey;
	public Color m_CloudsColor = Color.grey;
	public Vector4 m_LightVector;
	public Material m_SkyMaterial;
	[SerializeField, Space(20)]
	private Transform light;
	private Light _lightPoint;
	/// <summary>
	/// Looks up the Light on the serialized transform on first read and caches it for later reads.
	/// </summary>
	private Light lightPoint
	{
		get { return _lightPoint ?? (_lightPoint = light.GetComponent<Light>()); }
	}
	public Gradient m_DayCycleColor;
	public Gradient m_FogCycleColor;
	public Gradient m_SkyCycleColor;
	public Gradient m_SunCycleColor;
	public Gradient m_CloudsCycleColor;
	[SerializeField]
	private List<DaySettings> settings = new List<DaySettings>();
	[SerializeField]
	private float updateInterval = 1;
	float timer;
	public AnimationCurve m_windPower;
	public AnimationCurve m_SunPhase;
	private float _windPower;
	private float _sunPhase;
	private float _dayProgress;

	public List<Transform> SimplGameFires = new List<Transform>();
	/// <summary>
	/// Stores the cycle position; Percents on it is the progress value fed to every gradient and
	/// curve.
	/// </summary>
	public RangedFloatValue DayCycle = new RangedFloatValue(0f, 2700f, 1000f);
	void Start()
	{
		SetColor();
		timer = 0;
	}
	private void OnEnable()
	{
		GameFire.OnChangeFireState += OnChangeFireStateHandler;
		SimpleGameFire.OnChangeFireState += OnChangeFireStateHandler;
	}

	private void OnDisable()
	{
		GameFire.OnChangeFireState -= OnChangeFireStateHandler;
		SimpleGameFire.OnChangeFireState -= OnChangeFireStateHandler;
	}

	/// <summary>
	/// Keeps the fire list in step with fire events; Remove drops one matching entry, so a
	/// transform added twice needs two inactive events.
	/// </summary>
	private void OnChangeFireStateHandler(Transform transform, bool isActive)
	{
		if (isActive)
			SimplGameFires.Add(transform);
		else
			SimplGameFires.Remove(transform);
	}

	void Update()
	{
		try
		{
			CheckFire();

			// Throttles the colour pass: with updateInterval 1 and timer 0, a frame at Time.time
			// 0.5 returns here and one at 1.0 continues.
			if (timer + updateInterval > Time.time) return;
			// Wraps the cycle before sampling, so a value of MaxValue + 1 becomes 1.
			DayCycle.CurrentValue %= DayCycle.MaxValue;
			_dayProgress = DayCycle.Percents;
			m_FogColor = m_FogCycleColor.Evaluate(_dayProgress);
			m_DayColor = m_DayCycleColor.Evaluate(_dayProgress);
			m_SkyColor = m_SkyCycleColor.Evaluate(_dayProgress);
			m_SunColor = m_SunCycleColor.Evaluate(_dayProgress);
			m_CloudsColor = m_CloudsCycleColor.Evaluate(_dayProgress);
			_windPower = m_windPower.Evaluate(_dayProgress);
			_sunPhase = m_SunPhase.Evaluate(_dayProgress);
			timer = Time.time;
			// Advances by the interval plus this frame's delta, so one pass moves the cycle by
			// about updateInterval.
			DayCycle.CurrentValue += Time.deltaTime + updateInterval;
			SetColor();
		}
		catch (Exception e) { }
	}

	/// <summary>
	/// Finds the nearest listed fire to the player by squared distance and sends its position as
	/// "_Point", or the zero vector when the list is empty or holds only destroyed entries.
	/// </summary>
	public void CheckFire()
	{
		Vector3 pos = Vector3.zero;
		if (SimplGameFires.Count != 0)
		{
			float minDist = Mathf.Infinity;
			Vector3 currentPos = PlayerAnimator.Instance.transform.position;
			for (int i = 0; i != SimplGameFires.Count; i++)
			{
				var fire = SimplGameFires[i];
				if (fire == null)
					continue;
				float dist = Vector3.SqrMagnitude(fire.position - currentPos);
				// Ties do not skip, so the later of two equally distant fires wins.
				if (dist > minDist)
					continue;
				minDist = dist;
				pos = fire.position;
			}
		}
		Shader.SetGlobalVector("_Point", pos);
	}

	/// <summary>
	/// Writes the cached values without sampling anything, so Start can push the serialized colours
	/// before the first cycle pass.
	/// </summary>
	public void SetColor()
	{
		Shader.SetGlobalColor("_DayColor", m_DayColor);
		Shader.SetGlobalColor("_CloudsColor", m_CloudsColor);
		Shader.SetGlobalVector("_LightVector", m_LightVector);
		Shader.SetGlobalFloat("_windPower", _windPower);
		Shader.SetGlobalFloat("_SunPhase", _sunPhase);
		Shader.SetGlobalColor("_SunColor", m_SunColor);
		RenderSettings.fogColor = m_FogColor;
		if (m_SkyMaterial)
		{
			m_SkyMaterial.SetColor("_Color", m_SkyColor);
			m_SkyMaterial.SetColor("_SunColor", this.m_SunColor);
			m_SkyMaterial.SetColor("_CloudsColor", this.m_CloudsColor);
		}
	}
}
