using SQLite;

namespace GameItems
{
    /// <summary>
    /// A row of the player's inventory database (table InventoryDB_Record): an item and how many
    /// the player has; durability of a worn weapon (0 while unused).
    /// </summary>
    public class InventoryDB_Record
    {
        [PrimaryKey]
        public int id { get; set; }
        public string name { get; set; }
        public int count { get; set; }
        public int durability { get; set; }

        /// <summary>
        /// The same item with both counts added; a missing record counts as none.
        /// </summary>
        public static InventoryDB_Record operator +(InventoryDB_Record a, InventoryDB_Record b)
        {
            if (a == null) return b;
            if (b == null) return a;
            return new InventoryDB_Record
            {
                id = a.id,
                name = a.name ?? b.name,
                count = a.count + b.count,
                durability = a.durability
            };
        }
    }
}
