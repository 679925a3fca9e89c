/*
 * Shows a modal message panel with a close button, an optional action button and an optional store
 * button. Callers pass either a message string, which goes through Localization under the Error.
 * category, or an ErrorType. An ErrorType is first mapped to a string through errorString and may
 * also switch on the store button. Instance finds the dialog among loaded scenes and, if none
 * exists, additively loads a scene holding one. Btn_visitStore takes the player from the dialog to
 * the coins tab of the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DevToDev;
using GameUI.Shop;
using UnityEngine.SceneManagement;

public class ErrorDialog : MonoBehaviour
{
    public enum ErrorType
    {
        CantSleep,
        CraftFail,
        Fishing,
        NotEnoughtMoney,
        CantPlace,
        EmptyCraftRecepie,
        HookLosed,
        VideoFailed,
        ShopSure,
        CraftSkip,
        RewardNotReady,
        IslandLoad,
        ServicesNotConnected
    }
    public enum ActionType
    {
        onlyCansel,
        onlyAction,
        ActionCansel
    }
    /// <summary>
    /// An ErrorType missing here produces a logged error and an empty message.
    /// </summary>
    Dictionary<ErrorType,string> errorString = new Dictionary<ErrorType, string>()
    {
        { ErrorType.CantSleep, "You can sleep only at night." },
        { ErrorType.Fishing, "You can't go fishing here." },
        { ErrorType.NotEnoughtMoney, "Not enough money!" },
        { ErrorType.CantPlace, "This object should be combined!" },
        { ErrorType.CraftFail, "Not enough resources! Do you wanna get it? Ads will be shown!"},
        { ErrorType.EmptyCraftRecepie, "Select what you want to craft."},
        { ErrorType.HookLosed, "Fishing failed. You lost a hook."},
        { ErrorType.VideoFailed, "Video failed to load."},
        { ErrorType.ShopSure, "Are you sure you want to buy this?"},
        { ErrorType.CraftSkip, "Are you sure you want to spend 5 GOLD to skip?"},
        { ErrorType.RewardNotReady, "Reward video not yet available."},
        { ErrorType.IslandLoad, "Island was loaded." },
        { ErrorType.ServicesNotConnected, "Connect with your Google Play Services account to be able to make purchases." }
    };
    [SerializeField]
    private static ErrorDialog instance;
    [SerializeField]
    Text errorText;
    [SerializeField]
    GameObject panel;
    [SerializeField]
    GameObject ActionButton;
    [SerializeField]
    GameObject CloseButton;
    [SerializeField]
    GameObject StoreButton;
    
    /// <summary>
    /// Error types whose dialog also shows the store button.
    /// </summary>
    List<ErrorType> _showWithStore = new List<ErrorType>() { ErrorType.NotEnoughtMoney, ErrorType.CraftFail, ErrorType.CraftSkip };

    /// <summary>
    /// Only the ErrorType overload sets this, so Btn_visitStore sees the last typed error even if a
    /// plain message was shown since.
    /// </summary>
    ErrorType _currentType;
    public static ErrorDialog Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ErrorDialog>();
            }
            // _sceneRequested stops repeated reads during the load from queuing the scene again;
            // until the loaded dialog wakes, the getter returns null.
            if (instance == null && !_sceneRequested)
            {
                Debug.Log("Error Dialog Not Found Loading Scene");
                SceneManager.LoadScene("ErrorScene", LoadSceneMode.Additive);   // in next frame: its Awake sets instance
                _sceneRequested = true;
            }
            return instance;
        }
    }
    private static bool _sceneRequested;
    private void Awake()
    {
        instance = this;
        // Clearing the flag here lets a later absence trigger a new load.
        _sceneRequested = false;
    }
    public void SetError(string message, UnityAction action = null, UnityAction canselAction = null)
    {
        message = Localization.GetValueWithinCategory("Error.", message);
        Debug.LogFormat("SetError");
        SetActive(true);
        // Listeners are cleared on every call so handlers from an earlier message cannot fire on
        // this one.
        RemoveListeners(CloseButton);
        CloseButton.SetActive(true);
        // Without a cancel action, the close button just hides the panel. A supplied cancel action
        // replaces that, so it must close the panel itself if the panel should go away.
        if (canselAction == null) {
            CloseButton.GetComponent<Button>().onClick.AddListener(() => { SetActive(false); });
        } else {
            CloseButton.GetComponent<Button>().onClick.AddListener(canselAction);
        }
        errorText.text = message;
        if (action != null)
        {
            // Action listeners are cleared only when a new action is given; when no action is
            // given, the button is just hidden.
            RemoveListeners(ActionButton);
            ActionButton.SetActive(true);
            ActionButton.GetComponent<Button>().onClick.AddListener(action);
        }
        else
        {
            ActionButton.SetActive(false);
        }
        // The store button starts hidden here; the ErrorType overload or SetStoreButton may turn
        // it back on.
        if (StoreButton != null) {
            StoreButton.SetActive(false);
        }
    }
    public void SetError(ErrorType error, UnityAction action = null, UnityAction canselAction = null)
    {
        _currentType = error;
        string message;
        errorString.TryGetValue(error, out message);
        if (string.IsNullOrEmpty(message))
        {
            Debug.LogError("Cant Get Text By ErrorType: " + error.ToString());
        }
        // Order matters: the string overload hides the store button, so it can only be re-enabled
        // afterwards.
        SetError(message, action, canselAction);
        if (StoreButton != null) {
            StoreButton.SetActive(_showWithStore.Contains(error));
        }
    }
    /// <summary>
    /// Returns the dialog so the call can be chained after SetError.
    /// </summary>
    public ErrorDialog SetStoreButton(bool isActive) {
        if (StoreButton != null) {
            StoreButton.SetActive(isActive);
        }
        return this;
    }

    private void RemoveListeners(GameObject go)
    {
        go.GetComponent<Button>().onClick.RemoveAllListeners();
    }
    public void SetActive(bool state)
    {
        panel.SetActive(state);
    }
    public void Btn_visitStore() {
        // Analytics are sent only for the two crafting errors, tagged with the player's current
        // level.
        if (_currentType == ErrorType.CraftSkip || _currentType == ErrorType.CraftFail) {
            CustomEventParams eventParams = new CustomEventParams();
            eventParams.AddParam("choice", "coins purchase");
            eventParams.AddParam("level", PlayerStats.CurrentLevel);
            DevToDev.Analytics.CustomEvent("Insufficient resources", eventParams);
        }
        InterfaceController.Instance.SetActivePanel(InterfaceController.Instance.PlayerCanvas);
        // The shop is opened by finding its button by name and invoking its click; if that button
        // is not in the scene, the dialog just closes.
        GameObject shopButton = GameObject.Find("Button Gold");
        if (shopButton == null) {
            SetActive(false);
            return;
        }
        shopButton.GetComponent<Button>().onClick.Invoke();
        GameShopUIController ui = FindObjectOfType<GameShopUIController>();
        ui.SetTab(GameShopUIController.ShopTabType.Coins);
        ui.ScrollToHeader(ui.CoinsContentView);
        SetActive(false);
    }
}
