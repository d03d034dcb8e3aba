/// <summary>
/// Horsefly stats read under the HorseflyMiniboss unit name instead of Horsefly.
/// </summary>
public class HorseflyMinibossStats : HorseflyStats {

    public HorseflyMinibossStats(int level) : base("HorseflyMiniboss", level) {    
    }

}
