/// <summary>
/// Sludge stats read under the SludgeMiniboss unit name with the same keys as Sludge.
/// </summary>
public class SludgeMinibossStats : SludgeStats {

    public SludgeMinibossStats(int level) : base("SludgeMiniboss", level) {

    }

}
