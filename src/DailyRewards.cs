using MainMenu.ItemsEnumerable;

/// <summary>
/// Table of the daily rewards: the provider gives the number of days, the rewards themselves come
/// from MissionsDB, day by day.
/// </summary>
public class DailyRewards : ItemTable
{
    /// <summary>
    /// Empties the table while the rewards are not known yet.
    /// </summary>
    public void Prepare()
    {
        Init(null);
    }

    public void Init(IDataProvider provider, ItemSlot template)
    {
        Template = template;
        Init(provider);
    }

    public override object GetData(int slotIndex)
    {
        int day = GetTotalIndex(slotIndex);
        return day < ItemsCount ? MissionsDB.Instance.GetDailyReward(day) : null;
    }
}
