/*
 * Shows a marker when any item is picked up and hides it when the inventory tab panel is
 * activated. Handlers are subscribed in Start and removed in OnDestroy, so both singletons must
 * exist at both points.
 */
using GameItems;
using UnityEngine;

public class BagView : MonoBehaviour
{
    [SerializeField] private GameObject mark;

    private void Start()
    {
        InteractionController.instance.ItemPickuped += OnItemPickuped;
        InterfaceController.Instance.onSetActiveInterfacePanel += OnSetActivePanel;
    }

    private void OnDestroy()
    {
        InteractionController.instance.ItemPickuped -= OnItemPickuped;

        InterfaceController.Instance.onSetActiveInterfacePanel -= OnSetActivePanel;
    }

    private void OnSetActivePanel(GameObject go)
    {
        // Other panels leave the marker unchanged.
        if (InterfaceController.Instance.IsInventoryTab(go))
        {
            ToggeleMark(false);
        }
    }

    private void OnItemPickuped(DB_Core obj)
    {
        ToggeleMark(true);
    }

    private void ToggeleMark(bool value)
    {
        mark.SetActive(value);
    }
}
