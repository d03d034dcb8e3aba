/*
 * Inspector-assigned sound clips for the Viking hero, which VikingHeroController requires on the
 * same object and reads for attacks, specials, footsteps, victory and death.
 */
using UnityEngine;

public class VikingSoundsList : MonoBehaviourExt
{
    public GRAudioClipBase Walking;
    public GRAudioClipBase Attack1;
    public GRAudioClipBase Attack2;
    public GRAudioClipBase Attack3;
    public GRAudioClipBase AttackComboFinish;
    public LoopAudioClip Jagger;
    public LevelMapAudioClip SwordOfVegancy;
    public LevelMapAudioClip Dash;
    public LoopAudioClip AnvilStormCast;
    public GRAudioClipBase AnvilStormFalling;
    public GRAudioClipBase AnvilStormBlast;
    public GRAudioClipBase WinMotion;
    public GRAudioClipBase Die;
}
