// Stand-in for NGUI's inventory example: InvGameItem (one item of a kind, with its quality and level).
public class InvGameItem
{
    /// <summary>Twelve grades, from worst to best.</summary>
    public enum Quality { Grade1, Grade2, Grade3, Grade4, Grade5, Grade6, Grade7, Grade8, Grade9, Grade10, Grade11, Grade12 }

    public readonly InvBaseItem baseItem;
    public Quality quality;
    public int itemLevel;

    public InvGameItem(int id, InvBaseItem bi)
    {
        baseItem = bi;
    }
}
