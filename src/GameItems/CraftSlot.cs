namespace GameItems
{
    /// <summary>
    /// A recipe (or ingredient) in the craft panel: tapping it shows its recipe.
    /// </summary>
    public class CraftSlot : BaseSlot
    {
        public override void InitializeSlot(int id, int count)
        {
            base.InitializeSlot(id, count);
            image.sprite = GetItemSprite(id);
            image.color = UnityEngine.Color.white;
            SetActiveCountText(true);
            countText.text = count.ToString();
        }

        public override void SetActive()
        {
            ChangeActive(ref LoggingSlot.lastCraft);
            CraftManager.instance.SetInfo(items[0].id);
        }
    }
}
