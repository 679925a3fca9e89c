/// <summary>
/// A row of the animals table in the items database (BeastRecord): the balance of one animal kind.
/// </summary>
public class BeastRecord
{
    public int id { get; set; }
    public bool isCanAttack { get; set; }
    public float attackRate { get; set; }
    public int damageScore { get; set; }
    public float attackDistance { get; set; }
    public float reactionDistance { get; set; }
    public float patrolDistance { get; set; }
    public float baseSpeed { get; set; }
    public float addSpeed { get; set; }
    /// <summary>
    /// 0 keeps the NavMeshAgent's own radius.
    /// </summary>
    public float navAgentRadius { get; set; }
}
