/*
 * Debug panel handlers, wired to UI buttons and sliders, that switch the sky, water, canvases,
 * terrain renderers and location on or off, and change the shader, time of day, time scale and
 * player position. Each toggle flips its own bool field and applies the new value, so the fields
 * must match the scene's starting state.
 */
using UnityEngine;

public class FPSTEST : MonoBehaviour {

	[SerializeField]
	private GameObject skyDome;
	[SerializeField]
	private MonoBehaviour sunControlelr;
	[SerializeField]
	private GameObject water;
	
	[SerializeField]
	private GameObject[] canvases;
	[SerializeField]
	private Renderer[] terrains; 

	[SerializeField]
	private GameObject location;

	/// <summary>
	/// All flags start true, so the first toggle call on each group hides or disables it.
	/// </summary>
	private bool skyState = true;
	private bool waterState = true;
	private bool canvaseState = true;
	private bool terRendererState = true;
	private bool locationState = true;

	[SerializeField]
	private GameObject Admincanvas;

	[SerializeField]
	private Shader[] shaders;

	private int shaderIndex;

	[SerializeField]
	private Material mat;
	[SerializeField]
	private UnityEngine.UI.Text shadersText;

	private bool attack_helper_state;

    private void Awake()
    {
		Admincanvas.SetActive(false);
    }


	public void SetNextShader(int step)
	{
		shaderIndex += step;
		// Clamping keeps the index inside the array rather than wrapping: with 5 shaders, index 4
		// plus step 1 gives 5, which clamps back to 4.
		shaderIndex = Mathf.Clamp(shaderIndex, 0, shaders.Length - 1);

		// The index and the name are joined with no separator, so index 3 shows as "3" followed by
		// the shader name.
		shadersText.text = shaderIndex.ToString() + shaders[shaderIndex].name;
		mat.shader = shaders[shaderIndex];

		string names = string.Empty;

		// Names of the shaders at these fixed indexes are joined one per line and written to the
		// log on every call.
		int[] loggedShaders = new int[]{ 2, 10, 11, 14, 18, 27, 34, 35, 37, 39 };

		for (int j = 0; j < loggedShaders.Length; j++)
		{
			names +=	shaders[loggedShaders[j]].name + "\n";
		}
		Debug.Log(names);
	}


    public void SetTimeOfDay(UnityEngine.UI.Slider slider)
	{
		TOD_Sky.Instance.Cycle.Hour = slider.value; 
	}

	public void SetTimeScale(UnityEngine.UI.Slider slider)
	{
		Time.timeScale = slider.value;
	}

	public void SwapActive(GameObject go)
	{
		// Unlike the flag-based toggles below, this reads the object's own active state, so it
		// stays correct if something else changes it.
		go.SetActive(!go.activeSelf);
	}

	public void TelepoerPlayer()
	{
		GALMEZA.Patterns.Singleton<PlayerAnimator>.Instance.Teleport();
	}


	public void SwapSkyEnable()
	{
		skyState = !skyState;
		skyDome.SetActive(skyState);
		sunControlelr.enabled = skyState;

	}
	
	public void SwapWaterEnable()
	{
		waterState = !waterState;
		water.SetActive(waterState);
	}
	
	public void SwapCanvases()
	{
		canvaseState = !canvaseState;
		// Every canvas gets the shared flag, so canvases whose states differed end up all on or
		// all off.
		foreach (var canvas in canvases)
		{
			canvas.SetActive(canvaseState);
		}

	}
	
	public void SwapTerrains()
	{
		terRendererState = !terRendererState;
		foreach (var terrain in terrains)
		{
			terrain.enabled = terRendererState;
		}
	}


    public void SwapLocation()
    {
		// The flag flips before the lookup, so when no object named "Location" is found the flag
		// still changes.
		locationState = !locationState;

		if (location == null)
		{
			location = GameObject.Find("Location");
		}
		location.SetActive(locationState);
    }
}
