/// <summary>
/// Adds the charge and blast clips that the troll plays around its power hit.
/// </summary>
public class TrollSoundsList : EnemySoundsList
{
    public GRAudioClip SuperHitCarge;
    public GRAudioClip SuperHitBlast;
}
