using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game scene's interface: one panel (and one craft tab) shown at a time, the HUD controls and indicators.
/// Outside the game scene Instance is null or a destroyed interface (== null), so callers may test it.
/// </summary>
public class InterfaceController : MonoBehaviour
{
    public static InterfaceController Instance;

    [Serializable]
    public class PlayerControls
    {
        public GameObject controls;
        public GameObject joystick;
        public GameObject touchPad;
        public GameObject use;

        public void SetAcive(bool state)
        {
            InterfaceController.SetActive(controls, state);
            InterfaceController.SetActive(joystick, state);
            InterfaceController.SetActive(touchPad, state);
            InterfaceController.SetActive(use, state);
        }
    }

    /// <summary>
    /// Raised with the panel or tab just shown (null when every panel is hidden).
    /// </summary>
    public event Action<GameObject> onSetActiveInterfacePanel;

    [Tooltip("Panels by index (panelMenuType)")]
    [SerializeField] private GameObject[] _panels = new GameObject[0];
    [Tooltip("Craft tabs by index (panelCraftType)")]
    [SerializeField] private GameObject[] _craftTabs = new GameObject[0];

    public GameObject gameCanvas;
    public GameObject PlayerCanvas;
    public GameObject InventroyTab;
    public GameObject gameOverPanel;
    public PlayerControls _playerControls = new PlayerControls();
    public Image damageIndicator;
    public Text arrowText;
    public Toggle runToggle;
    public Toggle crouchToggle;

    [SerializeField] private Text _levelText;
    [SerializeField] private Image _experienceBar;
    [SerializeField] private GameObject _healButton;
    [SerializeField] private GameObject _attackButton;
    [SerializeField] private Image _sleepFade;

    private GameObject _activePanel;

    private void Awake()
    {
        Instance = this;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null && go.activeSelf != state)
            go.SetActive(state);
    }

    public void SetActivePanel(int index)
    {
        SetActivePanel(_panels[index]);
    }

    public void SetActivePanel(panelMenuType panel)
    {
        SetActivePanel((int)panel);
    }

    /// <summary>
    /// Hides the panel shown before and every indexed panel but this one; null hides them all.
    /// </summary>
    public void SetActivePanel(GameObject panel)
    {
        SetActive(_activePanel, false);
        foreach (GameObject p in _panels)
            SetActive(p, p == panel);
        SetActive(panel, true);
        _activePanel = panel;

        if (onSetActiveInterfacePanel != null)
            onSetActiveInterfacePanel(panel);
    }

    public void SetActiveTab(panelCraftType tab)
    {
        GameObject shown = _craftTabs[(int)tab];
        foreach (GameObject t in _craftTabs)
            SetActive(t, t == shown);

        if (onSetActiveInterfacePanel != null)
            onSetActiveInterfacePanel(shown);
    }

    public bool IsInventoryTab(GameObject go)
    {
        return go != null && go == InventroyTab;
    }

    public void SetExperience(string level, float progress)
    {
        _levelText.text = level;
        _experienceBar.fillAmount = progress;
    }

    public void SetActiveHealButton(bool state)
    {
        SetActive(_healButton, state);
    }

    public void LockAttack(bool state)
    {
        SetActive(_attackButton, !state);
    }

    /// <summary>
    /// Fades the screen to the colour over the first half of the time and back over the second (real time).
    /// </summary>
    public IEnumerator InterfaceSleep(int time, Color color)
    {
        float half = time / 2f;
        Color clear = new Color(color.r, color.g, color.b, 0f);
        _sleepFade.enabled = true;

        for (float t = 0; t < half; t += Time.unscaledDeltaTime)
        {
            _sleepFade.color = Color.Lerp(clear, color, t / half);
            yield return null;
        }
        for (float t = 0; t < half; t += Time.unscaledDeltaTime)
        {
            _sleepFade.color = Color.Lerp(color, clear, t / half);
            yield return null;
        }

        _sleepFade.color = clear;
        _sleepFade.enabled = false;
    }
}
