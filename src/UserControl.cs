/*
 * Turns UI calls and the "Pickup" touch button into static events that gameplay listeners
 * subscribe to. A single instance, found or created on demand, runs per-frame tap detection.
 * OnClicked is rebound to attack or interaction handling by aggressive mode, which Start sets to
 * attack. Movement toggles send an analytics event before notifying, but only when someone
 * listens.
 */
using System;
using UnityEngine;
using GALMEZA.GameManagement;
using GALMEZA.Patterns;
using CnControls;
using UnityEngine.UI;
using GALMEZA.StoreSale;

public class UserControl : MonoBehaviour
{
    private static UserControl _instance;
    public static event Action<Vector3> OnClicked;
    public static event Action<bool> OnSetAgresive;
    public static event Action onUse;
    public static event Action onSetAim;
    public static event Action<int> onChangeSensetivity;
    public static event Action<bool> onSetSwim;
    public static event Action<bool> onSetCrouch;
    public static event Action<bool> onSetRun;
    public static event Action OnJump;

    private Vector3 touchPossition = Vector3.zero;
    private float touchTime = 0f;

    public const float touchTimeDelta = 0.15f;

    private bool inventoryState;

    /// <summary>
    /// Searches the scene first, then creates a new GameObject with this component, so the getter
    /// does not return null. Awake claims the slot only when it is empty.
    /// </summary>
    public static UserControl Instance

    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UserControl>();
            }

            if (_instance == null)
            {
                GameObject go = new GameObject("UserControl");
                _instance = go.AddComponent<UserControl>();
                Debug.LogWarning("[Creating UserControl].");
            }

            return _instance;
        }
        set { _instance = value; }
    }

    public void SetAgresive(bool state)
    {
        // Clearing first drops every subscriber, so exactly one of the two handlers is bound after
        // each call.
        OnClicked = null;
        if (state)
            OnClicked += PlayerAttack.OnClick;
        else
            OnClicked += InteractionController.OnClick;

        if (OnSetAgresive != null)
        {
            OnSetAgresive(state);
        }
    }

    public void SetAgresive(Toggle tog)
    {
        SetAgresive(tog.isOn);
    }

    private void Start()
    {
        SetAgresive(true);
    }

    private void Awake()
    {
        if (!_instance)
        {
            _instance = this;
        }
    }

    public void Use()
    {
        if (onUse != null)
        {
            onUse();
        }
    }

    public void SetAim()
    {
        if (onSetAim != null)
        {
            onSetAim();
        }
    }

    public void ChangeSensetivity(int value)
    {
        if (onChangeSensetivity != null)
        {
            onChangeSensetivity(value);
        }
    }

    public void ChangeSensetivity(Slider slider)
    {
        ChangeSensetivity((int)slider.value);
    }

    public void SetSwim(bool value)
    {
        if (onSetSwim != null)
        {
            GoogleAnalyticsService.SendEvent("Interface", "setSwim " + value, "Controlls", 1);

            onSetSwim(value);
        }
    }

    public void SetCrouch(bool value)
    {
        if (onSetCrouch != null)
        {
            GoogleAnalyticsService.SendEvent("Interface", "SetCrouch " + value, "Controlls", 1);

            onSetCrouch(value);
        }
    }

    public void SetCrouch(Toggle toggle)
    {
        SetCrouch(toggle.isOn);
    }

    public void OnSetRun(bool value)
    {
        if (onSetRun != null)
        {
            GoogleAnalyticsService.SendEvent("Interface", "SetRun " + value, "Controlls", 1);
            onSetRun(value);
        }
    }

    public void OnSetRun(Toggle toggle)
    {
        OnSetRun(toggle.isOn);
    }

    public static void RaiseOnJump()
    {
        if (OnJump != null)
        {
            GoogleAnalyticsService.SendEvent("Interface", "SetJump", "Controlls", 1);
            OnJump();
        }
    }

    void Update()
    {
        //first touch
        if (CnInputManager.GetButton("Pickup"))
        {
            // Set only on the first frame of a hold, because it stays non-zero until reset, so it
            // records when the press began.
            if (touchTime == 0)
            {
                touchTime = Time.time;
            }

            touchPossition = CnInputManager.GetButtonPossition("Pickup");
        }
        else if (touchPossition == Vector3.zero)
        {
            touchTime = 0;
        }

        if (touchPossition != Vector3.zero && CnInputManager.GetButtonUp("Pickup"))
        {
            float tapDelay = 0;

            if (FPSManager.Instance)
            {
                // Widens the tap window by one frame. At 30 FPS it becomes 0.15 + 0.033 ≈ 0.183 s,
                // so slow frames don't turn quick taps into holds.
                tapDelay += 1f / FPSManager.Instance.m_CurrentFps;
            }

            // A release inside the window fires OnClicked with the last held position. Longer
            // holds fire nothing.
            if (touchTime + touchTimeDelta + tapDelay > Time.time && OnClicked != null)
            {
                OnClicked(touchPossition);
            }

            // Clearing the position lets the next idle frame reset touchTime.
            touchPossition = Vector3.zero;
        }
    }

    public void OpenMap()
    {
        Debug.Log("OpenMap");
    }

    public void SocialMenu()
    {
        Debug.Log("SocialMenu");
    }

    public void OpenInventory()
    {
        inventoryState = !inventoryState;

        Debug.Log("OpenInventory " + inventoryState);
    }
}
