namespace MainMenu.Inventory
{
    /// <summary>
    /// Where a dragged item comes from or is dropped. The backpack is the storage that is neither
    /// the hero's equipment nor his potions, so StorageTransaction reads it as Unknown: a drag from
    /// the backpack to the hero equips, and a potion dragged off into the backpack is unequipped.
    /// </summary>
    public enum StorageType
    {
        Unknown = 0,
        Backpack = Unknown,
        Hero,
        HeroPotions,
    }
}
