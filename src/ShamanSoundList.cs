/// <summary>
/// Audio clip slots for the shaman's heal, frost trap and invulnerability.
/// </summary>
public class ShamanSoundList : EnemySoundsList 
{
	public GRAudioClip Heal;
	public GRAudioClip FrostTrap;
	public GRAudioClip Invulnerable;
}
