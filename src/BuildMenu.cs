using GALMEZA.Patterns;
using UnityEngine;

namespace GameUtils
{
    /// <summary>
    /// The building menu that the BuildMenuOpener item opens; attacks are locked while it is shown.
    /// </summary>
    public class BuildMenu : Singleton<BuildMenu>
    {
        [SerializeField] private GameObject _menu;

        public void SetActiveMenu(bool state)
        {
            _menu.SetActive(state);
            if (InterfaceController.Instance)
                InterfaceController.Instance.LockAttack(state);
        }
    }
}
