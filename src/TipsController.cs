/*
 * Displays short messages in a text box with a background and border, driven by EventManager
 * events that are subscribed in OnEnable and removed in OnDisable. SetTip runs a timed coroutine
 * and keeps its IEnumerator in tip, so a newer tip, SetStaticTip or SetActive can stop it first.
 * SetStaticTip shows text with no timer. Blocking affects only SetTip.
 */
using System.Collections;
using GameEvents;
using UnityEngine;
using UnityEngine.UI;

public class TipsController : MonoBehaviour
{

    public static TipsController instance;


    [SerializeField]
    Text tipText;
    [SerializeField]
    Image background;
    [SerializeField]
    Image border;

    public IEnumerator tip;
    bool isBlockedTip;

    void OnEnable()
    {

        instance = this;
        EventManager.Instance.setTip += SetTip;
        EventManager.Instance.setStaticTip += SetStaticTip;
        EventManager.Instance.setTipBlock += SetBlock;
    }

    void OnDisable()
    {
        EventManager.Instance.setTip -= SetTip;
        EventManager.Instance.setStaticTip -= SetStaticTip;
        EventManager.Instance.setTipBlock -= SetBlock;
    }

    void SetBlock(bool state)
    {

        this.isBlockedTip = state;
    }

    public IEnumerator Tip(string msg)
    {

        if (background != null)
        {
            background.enabled = true;
            border.enabled = true;
        }

        // A message with no localized entry, where GetTip returns an empty string, is shown as
        // given.
        tipText.text = Localization.GetTip(msg) !=  string.Empty  ? Localization.GetTip(msg) : msg;

        tipText.color = Color.white;
        yield return new WaitForSeconds(3.0f);



        if (background != null)
        {
            background.enabled = false;
            border.enabled = false;
        }

        yield return ExclusiveAddingItems.AlphaFade(tipText, false, 1.0f);


        // Cleared so that later calls do not try to stop a finished coroutine.
        tip = null;
    }

    public void LocalizeAndSet(string messageKey)
    {
        // The localized text passes through Tip's lookup again and is shown as it is when that
        // lookup is empty.
        SetTip(Localization.GetTip(messageKey));
    }


    public void SetTip(string msg)
    {
        if (isBlockedTip)
            return;

        if (tip != null)
            StopCoroutine(tip);

        tip = Tip(msg);
        StartCoroutine(tip);
    }

    public void SetStaticTip(string msg)
    {

        if (tip != null)
        {
            StopCoroutine(tip);
            tip = null;
        }


        background.enabled = true;
        border.enabled = true;
        tipText.text = Localization.GetTip(msg) != string.Empty ? Localization.GetTip(msg) : msg;
        tipText.color = Color.white;
    }

    /// <summary>
    /// Stops any timed tip and shows or hides only the background and border, hiding them by
    /// default; the text is left unchanged.
    /// </summary>
    public void SetActive(bool state = false)
    {
        if (tip != null)
        {
            StopCoroutine(tip);
            tip = null;
        }

        background.enabled = state;
        border.enabled = state;
    }
}
