/// <summary>
/// Sounds of an enemy that casts buffs: Cast plays when a cast animation starts.
/// </summary>
public class EnemyCastersSoundsList : EnemySoundsList
{
    public GRAudioClip Cast;
}
