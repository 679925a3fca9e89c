/// <summary>
/// Panels of InterfaceController.SetActivePanel, by their index.
/// </summary>
public enum panelMenuType
{
    craft
}
