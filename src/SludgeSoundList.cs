/*
 * Sludge sounds: FadeIn plays on resurfacing and FadeOut on hiding.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SludgeSoundList : EnemySoundsList {
    public GRAudioClipBase FadeIn;
    public GRAudioClipBase FadeOut;
}
