/// <summary>
/// Golem stats read from the "GolemMiniboss" table.
/// </summary>
public class GolemMinibossStats : GolemStats
{
    public GolemMinibossStats(int level) : base("GolemMiniboss", level)
    { }
}
