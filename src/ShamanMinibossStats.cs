/// <summary>
/// Shaman stats read under the "ShamanMiniboss" unit name instead of "Shaman".
/// </summary>
public class ShamanMinibossStats : ShamanStats
{
	public ShamanMinibossStats(int level)
		: base("ShamanMiniboss", level)
	{}
}
