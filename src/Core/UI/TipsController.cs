namespace Core.UI
{
    using UnityEngine;

    /// <summary>
    /// Tips by type: Simple goes to the game's tip line (the global TipsController), Toast to the Toast notice.
    /// Where the one asked for is not on screen (e.g. in the main menu), the other is used, else the log.
    /// </summary>
    public class TipsController : SingletonMonoBehaviour<TipsController>
    {
        [SerializeField] private Toast _toast;
        [SerializeField] private float _toastTime = 2f;

        public void SetTip(string message, TipType type)
        {
            if (_toast == null)
                _toast = FindObjectOfType<Toast>();

            global::TipsController tips = global::TipsController.instance;
            if (tips != null && tips.isActiveAndEnabled && (type == TipType.Simple || _toast == null))
                tips.SetTip(message);
            else if (_toast != null)
                _toast.Show(message, _toastTime);
            else
                Debug.Log(message);
        }
    }
}
