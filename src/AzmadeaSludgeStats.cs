/// <summary>
/// Enemy stats for the sludge, built from the fixed id "AzmadeaSludge" and the given level.
/// </summary>
public class AzmadeaSludgeStats : EnemyStats
{
    public AzmadeaSludgeStats(int level) : base("AzmadeaSludge", level)
    {
    }    
}
