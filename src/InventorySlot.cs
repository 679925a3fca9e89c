/// <summary>
/// A slot of the inventory tab: one held item; tapping it opens the item menu, as a quick slot does.
/// </summary>
public class InventorySlot : FastUsageSlot
{
}
