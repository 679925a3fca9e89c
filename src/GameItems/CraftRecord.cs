namespace GameItems
{
    /// <summary>
    /// One line of a recipe, a row of the items database (table CraftRecord): to make one
    /// craftItemId, take count of itemId, at a workbench of that type and at least that level
    /// (Workbench.Null: by hand).
    /// </summary>
    public class CraftRecord
    {
        public int id { get; set; }
        public int craftItemId { get; set; }
        public int itemId { get; set; }
        public int count { get; set; }
        public int workbench { get; set; }
        public int workbenchLevel { get; set; }
    }
}
