/// <summary>
/// Yeti that reports itself as a miniboss and reads its stats under the miniboss unit name.
/// </summary>
public class YetiMinibossEnemyController : YetiEnemyController
{
	protected override bool IsMiniBoss
	{
		get
		{
			return true;
		}
	}

	protected override UnitStats CreateUnitStats(int level)
	{
		return new YetiMinibossStats(level);
	}
}
