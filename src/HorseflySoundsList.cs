/*
 * Horsefly sound list adding the SuperHitCarge and SuperHitBlast clips.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class HorseflySoundsList : EnemySoundsList {
    public GRAudioClip SuperHitCarge;
    public GRAudioClip SuperHitBlast;
}
