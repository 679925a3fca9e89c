/*
 * Menu buttons call these public instance methods, and each one raises its own static event so
 * that any script can react without holding a reference to the menu object. Each method first
 * checks for subscribers, so a click with no listeners does nothing. Close and Back pass the
 * caller's GameObject on to their handlers.
 */
using UnityEngine;
using System;

public class UIMenuEventManager : MonoBehaviour {

    /// <summary>
    /// Static, so every instance of this component raises to the same subscribers; a handler stays
    /// attached until it is removed with -=, even after its object is destroyed.
    /// </summary>
    public static event Action onMenuSinglePayer; // Действие
    public void MenuSinglePlayer () // вызывает события
    {
        // Skips the call when nobody has subscribed, since invoking a null delegate throws
        // NullReferenceException.
        if (onMenuSinglePayer != null)
        {
            onMenuSinglePayer();
        }
    }

    public static event Action onMenuTraining; // Действие
    public void MenuTraining()
    { 
        if (onMenuTraining != null)
        {
            onMenuTraining();
        }
    }

    public static event Action onMenuLoadGame; // Действие
    public void MenuLoadGame()
    {
        if (onMenuLoadGame != null)
        {
            onMenuLoadGame();
        }
    }

    public static event Action onMenuMultiplayer; // Действие
    public void MenuMultiplayer()
    {
        if (onMenuMultiplayer != null)
        {
            onMenuMultiplayer();
        }
    }

    public static event Action onMenuCreativeMode; // Действие
    public void MenuCreativeMode()
    {
        if (onMenuCreativeMode != null)
        {
            onMenuCreativeMode();
        }
    }

    public static event Action onMenuMoreGames; // Действие
    public void MenuMoreGames()
    {
    if (onMenuMoreGames != null)
        {
            onMenuMoreGames();
        }
    }

    public static event Action onMenuExitGame; // Действие
    /// <summary>
    /// Only raises the event; whatever exiting means is left entirely to subscribers.
    /// </summary>
    public void MenuExitGame()
    {
        if (onMenuExitGame != null)
        {
            onMenuExitGame();
        }
    }

    public static event Action onMenuVk; // Действие
    public void MenuVk()
    {
        if (onMenuVk != null)
        {
            onMenuVk();
        }
    }

    public static event Action onMenuFb; // Действие
    public void MenuFb()
    {
        if (onMenuFb != null)
        {
            onMenuFb();
        }
    }

    public static event Action onMenuUpdateNews; // Действие
    public void MenuUpdateNews()
    {
        if (onMenuUpdateNews != null)
        {
            onMenuUpdateNews();
        }
    }

    public static event Action onStartGame; // Действие
    public void StartGame()
    {
        if (onStartGame != null)
        {
            onStartGame();
        }
    }

    /// <summary>
    /// Carries a GameObject, so one handler can serve many close buttons by acting on the object it
    /// receives.
    /// </summary>
    public static event Action<GameObject> onClose; // Действие
    public void Close(GameObject go )
    {
        if (onClose != null)
        {
            // The GameObject reaches each handler exactly as the caller passed it, null included.
            onClose(go);
        }
    }

    public static event Action<GameObject> onBack; // Действие
    /// <summary>
    /// Same pattern as Close, on a separate event so back and close handlers stay independent.
    /// </summary>
    public void Back(GameObject go)
    {
        if (onBack != null)
        {
            onBack(go);
        }
    }
}
