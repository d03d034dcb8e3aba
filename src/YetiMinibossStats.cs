/// <summary>
/// Yeti stats read under the "YetiMiniboss" unit name instead of "Yeti".
/// </summary>
public class YetiMinibossStats : YetiStats
{
	public YetiMinibossStats(int level)
		: base("YetiMiniboss", level)
	{}
}
