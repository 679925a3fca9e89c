/*
 * Tracks whether the first-person camera is below this water object's height and drives the
 * underwater state. On every playerUpdate the camera's y is compared with WaterLevel. Only a
 * change in IsUnderWater toggles the underwater object, fog and swimming, and starts or stops the
 * drowning coroutine. Drowning drains the oxygen bar for about 25 seconds, then deals damage every
 * frame until the game-over panel is active. Water material and reflection changes arrive through
 * EventManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using GameEvents;
using UI;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using GALMEZA.Patterns;

public class GameWater : MonoBehaviour {
	/// <summary>
	/// Set in Start, so the last water object to start becomes the one in use.
	/// </summary>
	public static GameWater instance;

	[SerializeField]
	private BlurOptimized[] blur;
	public GameObject underwater;
	public GameObject oxygenPanel;
	public Image oxygenFill;
	AudioSource audioCamera;

	IEnumerator death;
	IEnumerator gatheringWater;

    public AQUAS_Reflection reflect;

    private Renderer _waterRend;
    private Transform _cam;

    // global
    public static float WaterLevel
	{
		// With no instance the level is -100, so any camera above that counts as dry.
		get { return !instance ? -100 : instance.transform.position.y;}
	}

    void Start()
    {
        instance = this;
    }
    Renderer waterRend
    {
        get
        {
            if (_waterRend == null)
                _waterRend = GetComponent<Renderer>();
            return _waterRend;
        }
    }
    Transform _camera
    {
        get
        {
            if (_cam == null && SettingsController.Instance.FPCamera != null)
                _cam = SettingsController.Instance.FPCamera.transform;
            return _cam;
        }
    }

    void OnEnable()
    {
        EventManager.Instance.setWaterMaterial += SetWaterMaterial;
        EventManager.Instance.setWaterReflection += SetWaterReflective;
        PlayerStats.playerUpdate += PlayerUpdate;
    }
	void OnDisable()
	{
        EventManager.Instance.setWaterMaterial -= SetWaterMaterial;
        EventManager.Instance.setWaterReflection -= SetWaterReflective;
        PlayerStats.playerUpdate -= PlayerUpdate;
    }

    private void SetWaterReflective(bool state)
    {
        reflect.enabled = state;
    }

    private void SetWaterMaterial(Material material)
    {
        waterRend.material = material;
    }

    public static bool IsUnderWater
	{
		get { return _isUnderwater; }
		
		private set 
		{
			// The value changes only when it differs and an instance exists. Repeated equal values
			// never restart the drowning coroutine.
			if (_isUnderwater != value && instance)
			{
				_isUnderwater = value;
				instance.OnStateChange();
			}
		}
	}
	static bool _isUnderwater;

	void PlayerUpdate()
	{
		// Skipped while no first-person camera is available.
		if (_camera) IsUnderWater = _camera.position.y < WaterLevel;
	}

	void OnStateChange()
	{
		if(IsUnderWater)
		{
			// The null check keeps a second drowning coroutine from starting.
			if (death == null)
			{
				death = Death();
				StartCoroutine(death);
			}
		}
		else
		{
		    if (death != null)
		    {
		        StopCoroutine(death);
		        oxygenPanel.SetActive(false);
		        death = null;
		    }
		    // The camera gets StartDrying on every return to dry state, and no error is raised if
		    // nothing handles it.
		    _camera.SendMessage("StartDrying", SendMessageOptions.DontRequireReceiver);
		}
        
        underwater.SetActive(IsUnderWater);

        SettingsController.Instance.SetFog(true, IsUnderWater);
		
        UserControl.Instance.SetSwim(IsUnderWater);
	}

	public const float DROWNING_DAMAGE = 2;

	IEnumerator Death ()
	{
		oxygenPanel.SetActive (true);
        var totalWaitTime = 25;
        var waitTime = 0.3f;
        WaitForSeconds time = new WaitForSeconds(waitTime);
        float currTime = 0;
        
		// With 0.3 s steps, currTime reaches 25.2 after 84 waits. The fill goes 1, 0.988, … down
		// to about 0.004.
		while(currTime < totalWaitTime)
		{
			oxygenFill.fillAmount = ( totalWaitTime - currTime ) / totalWaitTime;
			currTime += waitTime;
            yield return time;
        }
		do
		{ 
            // Damage is applied once per frame, so its rate scales with frame rate: 60 fps gives
            // 120 damage per second.
            PlayerStats.instance.GetDamage(DROWNING_DAMAGE, GameItems.DamageType.Null, transform, Vector3.zero);
			yield return null;
		}while(InterfaceController.Instance.gameOverPanel.activeInHierarchy == false);
	}
}
