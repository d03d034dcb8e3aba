// Stand-in for NGUI's inventory example: InvBaseItem (an item kind with its id and level range).
public class InvBaseItem
{
    public int id;
    public int minItemLevel;
    public int maxItemLevel;
}
