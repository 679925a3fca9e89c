using SQLite;

/// <summary>
/// A row of the chests table (ChestDB_Record): count of item id kept in the chest handlerId;
/// keyString is "id_handlerId", one row per item and chest.
/// </summary>
public class ChestDB_Record
{
    public int id { get; set; }
    public string name { get; set; }
    public int count { get; set; }
    public int handlerId { get; set; }
    [PrimaryKey]
    public string keyString { get; set; }
}
