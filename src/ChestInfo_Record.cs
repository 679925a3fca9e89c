using SQLite;

/// <summary>
/// A row of the chest list (ChestInfo_Record): a placed chest's id and how many items it holds.
/// </summary>
public class ChestInfo_Record
{
    [PrimaryKey]
    public int id { get; set; }
    public int capacity { get; set; }
}
