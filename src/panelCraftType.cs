/// <summary>
/// Craft tabs of InterfaceController.SetActiveTab, by their index.
/// </summary>
public enum panelCraftType
{
    craftItems
}
