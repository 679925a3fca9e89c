/*
 * Scene singleton that holds player settings in ss and pushes each value to the engine and to
 * other systems. Awake either forces low quality or loads the saved settings; if loading fails, it
 * applies and saves the defaults. Each Set method writes its value into ss and then applies it.
 * Its Toggle and Slider overloads are UI hooks that forward to the plain-value versions. Cameras
 * are fetched lazily from CameraSetup, and they are switched off while the inventory tab is the
 * active interface panel.
 */
using System;

using GameEvents;
using GALMEZA.Patterns;
using Shop;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class SettingsController : MonoBehaviour {
	static private SettingsController instance;
	static public SettingsController Instance{
		get{
			// Falls back to a scene search when it is read before Awake has run; Awake then sets
			// it directly.
			if (!instance){
                instance = FindObjectOfType<SettingsController>();
			}
			return instance;}
	}


	[SerializeField] private GameObject		settingsCanvas;

	private Camera	 _TPCamera;
	private Camera	 _FPCamera;
	private Camera	 _NPCamera;

	public  Behaviour[] EnableHight;

	[SerializeField] Transform skySphere;

	public Camera TPCamera{get{
			return _TPCamera ?? (_TPCamera = CameraSetup.Instance.TPCamera);
		}}

	public Camera FPCamera{get{
			// Assigning through the setter instead of the field means the far plane from ss is
			// applied when the camera is first fetched.
			return _FPCamera ?? (FPCamera = CameraSetup.Instance.FPCamera);
		}set{
			_FPCamera=value;
			_FPCamera.farClipPlane=ss.CameraFarPlane;
		}}

	public Camera NPCamera{	get{
			return _NPCamera ?? (_NPCamera=CameraSetup.Instance.NPCamera);
		}}


	public bool isFirstPersonMode=true;

	public  static  bool fogState;
	[SerializeField] Color underWaterColor;

	public EventHandler ExitSettingsDialog;

	/// <summary>
	/// DefSet rebuilds this same argument list, so both need to change together.
	/// </summary>
	public SettingsSerializable ss=new SettingsSerializable(true,
		false,
		false,
		false,
		2,
		7,
		1500f,
		2);

	public static bool ForceLow;

	void Awake ()
	{
		instance = this;
		// ForceLow skips loading, so ss keeps its field defaults. Level 4 with shader LOD 100
		// differs from the pair SetSettings would give for 4, which is 500.
		if (ForceLow){
			QualitySettings.SetQualityLevel(4);
			Shader.globalMaximumLOD=100;
		}
		else{
			// When loading reports failure, the current defaults are applied and written so that
			// the next start can load them.
			if (!SaveLoadSetting.Load())
			{
				SetupSettings(ss);
				SaveLoadSetting.Save(ss);
			}
		}
	}



	void OnEnable(){
		if (InterfaceController.Instance){

			// Subscribes only if the interface controller already exists when this component is
			// enabled.
			InterfaceController.Instance.onSetActiveInterfacePanel += ActivateCamera;
		}
	}

	void OnDisable(){
		if (InterfaceController.Instance)
		InterfaceController.Instance.onSetActiveInterfacePanel -=ActivateCamera;
	}

	void ActivateCamera(GameObject go){
		// Cameras turn off while the inventory tab is the active panel and turn back on for any
		// other panel.
		SetCamerasEnable(go != InterfaceController.Instance.InventroyTab);
	}

	public void DefSet(){
		ss=new SettingsSerializable(true,
			false,
			false,
			false,
			2,
			7,
			1500f,
			2);


		SetupSettings(ss);
		SaveLoadSetting.Save(ss);

	}
		
	public void Save(){
		SaveLoadSetting.Save(ss);
	}

	/// <summary>
	/// Each setter writes into Instance.ss as it runs, and the last line then replaces ss with the
	/// passed object as a whole.
	/// </summary>
	public  void  SetupSettings(SettingsSerializable settings){
		Instance.SetSound(settings.Sound);
		Instance.SetFog(settings.Fog);
		Instance.SetColorCorection(settings.ColorCorrection);
		Instance.SetWaterReflections(settings.WaterReflection);
		Instance.SetSensitivity(settings.Sensitivity);
		Instance.SetCameraFar(settings.CameraFarPlane);
		Instance.SetSettings(settings.GraphicsQuality);

		Instance.ss=settings;
	}

	public void SetFog(){
		// Uses the static fogState, which is still ANDed with ss.Fog below.
		SetFog(fogState, GameWater.IsUnderWater);
	}

	public  void  SetFog(Toggle togle){
		SetFog(togle.isOn);
	}

	public void SetFog(bool state){
		ss.Fog=state;
		SetFog(state, GameWater.IsUnderWater);
	}

	public  void  SetFog(bool state, bool isUnderWater){
		// Being under water forces fog on. Otherwise both flags must be true: for example, state
		// true with ss.Fog false gives no fog.
		RenderSettings.fog=isUnderWater || (state && ss.Fog);
	}

	public void SetCamerasEnable(bool state){
		if (NPCamera!=null){
			NPCamera.enabled=state;
		}
		// Reads the backing field, so this never triggers the lazy fetch of the first-person
		// camera, while NPCamera above may trigger it.
		if (_FPCamera!=null){
			_FPCamera.enabled=state;
		}
	}

	public void SetActiveNearCameras(bool state){
		if (NPCamera){
			NPCamera.enabled=state;
		}

		if (_FPCamera){
			_FPCamera.enabled=state;
		}
	}

	Camera nearplaneCamera;
	public Camera GetNPCamera(){
		// Returns null and tries again on each call until the first-person camera has been
		// fetched; after that the same camera is returned.
		return nearplaneCamera ?? (nearplaneCamera=_FPCamera);
	}


	public void SetSound(bool enable){

		ss.Sound=enable;
		EventManager.Instance.SetSoundEnabled(enable);
	}

	public void SetSound(Toggle toggle){
		SetSound(toggle.isOn);

		// Reports the new on or off state to analytics.
		DevToDev.CustomEventParams param=new DevToDev.CustomEventParams();
		param.AddParam("state", !toggle.isOn ? "off" : "on");
		DevToDev.Analytics.CustomEvent("Sound settings change", param);
	}

	public void SetColorCorection(bool enable){
		ss.ColorCorrection=enable;
		if (cc!=null){
			cc.enabled=enable;
		}
	}

	ColorCorrectionCurves cc;
	public ColorCorrectionCurves CC{set{
			cc=value;
			// A color-correction effect registered later picks up the stored setting straight
			// away.
			cc.enabled=ss.ColorCorrection;
		}}

	public void SetColorCorection(Toggle toggle){
		SetColorCorection(toggle.isOn);
	}
	
	public void SetWaterReflections(bool enable){
		ss.WaterReflection=enable;
		EventManager.Instance.SetWaterReflection(enable);
	}

	public void SetWaterReflection(Toggle toggle){
	
		SetWaterReflections(toggle.isOn);
	}
	
	public void SetSensitivity( int value){
		ss.Sensitivity=value;
		UserControl.Instance.ChangeSensetivity(value);
	}


	public void SetSensitivity(Slider slider){

		SetSensitivity((int)slider.value);
	}

	public void ChangeGraphic(Slider  slider){
		SetSettings((int)slider.value);
	}

	public void SetSettings(int value){
		ss.GraphicsQuality=value;

		// Quality 0 gives shader LOD 100, 2 gives 300 and 4 gives 500.
		Shader.globalMaximumLOD=100+value*100;
		QualitySettings.SetQualityLevel(value);
	}

	public void SetCameraFar(Slider slider){
		SetCameraFar(slider.value);
	}

	public void SetCameraFar(float value){
		ss.CameraFarPlane=value;
		if (_FPCamera!=null){
			_FPCamera.farClipPlane=value;
		}

		if (skySphere){
			// Keeps the sky sphere just inside the far plane: a far plane of 1500 gives a scale of
			// 1497.
			skySphere.localScale=Vector3.one*(value-3);
		}
	}

	public void OpenDialog(){
		InterfaceController.Instance.SetActivePanel(settingsCanvas);
		SunController.SetTimeScale(1f,0);
	}

}
