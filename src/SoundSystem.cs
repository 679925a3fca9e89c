/*
 * Plays one-shot effect sounds and a looping background clip through one AudioSource. The
 * background clip is faded out and back in when it changes. The effects are triggered by direct
 * calls or by eat, gold and sound-toggle events, which are subscribed while the object is enabled.
 * Each player update picks the background clip from the camera's height relative to the water and
 * from day or night.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class SoundSystem : MonoBehaviour {

	public static SoundSystem instance;
	
	[SerializeField] private AudioSource audioSource;
	public AudioClip buttonClickSound;
	public AudioClip eatSound;
	public AudioClip gameOverSound;
	public AudioClip goldSound;
	public bool isInCave;
	public AudioClip lionAttackSound;
	public AudioClip openInventorySound;
	public AudioClip placeSound;
	public Transform player;
	public AudioClip takeCoinSound;
	public AudioClip takeHpBottleSound;
	public AudioClip takeItemSound;
	public AudioClip underwater;
	public AudioClip beach;
	public AudioClip jungleDay;
	public AudioClip jungleNight;
	public static float masterVolume = 1f;

	Transform _cam;

	/// <summary>
	/// Falls back to this object's own transform when no GameWater exists.
	/// </summary>
	Transform WaterTransform {
		get {
			if(GameWater.instance == null) {
				return transform;
			}

			return GameWater.instance.transform;
		}
	}

	Transform Camera {
		get {
			// Caches the first-person camera transform once SettingsController has one. Until then
			// it returns null, and PlayerUpdate does nothing.
			if(_cam == null && SettingsController.Instance.FPCamera != null) {
				_cam = SettingsController.Instance.FPCamera.transform;
			}

			return _cam;
		}
	}
	
	void Awake() {
		instance = this;
	}

	public void SetVolume(float value) {
		masterVolume = value;
		audioSource.volume = value;
	}

	public void SetVolume(bool state) {
		// true maps to full volume 1 and false to 0.
		SetVolume( (!state) ? 0 : 1);
	}

	public void PlayBackGround(AudioClip cl) {
		if(audioSource.clip == cl) return;
		// A request made while a swap is running is dropped, not queued. A later PlayerUpdate asks
		// again.
		if(_musicSwap != null) return;
		_musicSwap = MusicSwap(cl);
		StartCoroutine( _musicSwap );
	}


	IEnumerator _musicSwap;
	IEnumerator MusicSwap(AudioClip cl) {

		// With the master volume at 0, the clip is left unchanged. The handle is cleared so that a
		// later request can run.
		if(masterVolume == 0) {
			_musicSwap = null;
			yield break;
		}

		// 30 steps of 0.03, each 0.03 s apart, lower the volume by 0.9 over about 0.9 s. The same
		// steps raise it by 0.9 once the new clip is playing.
		for(int i = 0; i < 30; i++) {
			audioSource.volume -= 0.03f;
			yield return new WaitForSeconds(0.03f);
		}
		audioSource.clip = cl;
		audioSource.Play();
		for(int i = 0; i < 30; i++) {
			audioSource.volume += 0.03f;
			yield return new WaitForSeconds(0.03f);
		}
		_musicSwap = null;
	}

	public void PlayOneshot(AudioClip clip, float volume) {
		audioSource.PlayOneShot(clip, volume);
	}

	public void playLionAttackSound() {
		audioSource.PlayOneShot(lionAttackSound, 1.0f);
	}

	public void playButtonSound() {
		audioSource.PlayOneShot(buttonClickSound);
	}
	
	public void playInventoryOpenSound() {
		audioSource.PlayOneShot(openInventorySound);
	}

	public void playTakeItemSound() { 
		audioSource.PlayOneShot(takeItemSound);
	}

	public void playTakeCoinSound() {
		audioSource.PlayOneShot(takeCoinSound);
	}

	public void playGameOverSound() {
		audioSource.PlayOneShot(gameOverSound);
	}

    private void OnEnable()
    {
        GameEvents.EventManager.Instance.onEat += PlayEatSound;
        Wallet.Instance.OnGoldChanged += OnGoldChangedHandler;
		GameEvents.EventManager.Instance.setSoundEnabled += SetVolume;
		PlayerStats.playerUpdate += PlayerUpdate;
    }

    private void OnDisable()
    {
        GameEvents.EventManager.Instance.onEat -= PlayEatSound;
        Wallet.Instance.OnGoldChanged -= OnGoldChangedHandler;
		GameEvents.EventManager.Instance.setSoundEnabled -= SetVolume;
		PlayerStats.playerUpdate -= PlayerUpdate;
    }

    void OnGoldChangedHandler()
    {
        // Unlike the named play methods, these event sounds pass masterVolume as the one-shot
        // scale.
        audioSource.PlayOneShot(goldSound, masterVolume);
    }

    void PlayEatSound(int id)
    {
        audioSource.PlayOneShot(eatSound, masterVolume);
    }

	void PlayerUpdate() {
		if(Camera) {
			// With the water at Y 0, a camera at -1 gets underwater, at 1.5 beach, and at 3 a
			// jungle clip chosen by SunController.IsNight.
			bool isUnder = Camera.position.y < WaterTransform.position.y;
			bool isUnderHighLevel = Camera.position.y < WaterTransform.position.y + 2.1f;

			PlayBackGround( (!isUnder) ? ( (!isUnderHighLevel) ? ((!SunController.IsNight) ? jungleDay : jungleNight) : beach) : underwater);
		}
	}

}
