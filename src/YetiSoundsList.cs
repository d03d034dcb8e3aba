/// <summary>
/// Adds two hadouken audio clip slots to the caster enemy sound list.
/// </summary>
public class YetiSoundsList : EnemyCastersSoundsList
{
	public GRAudioClip HadoukenCarge;
	public GRAudioClip HadoukenSuperHitBlast;
}
