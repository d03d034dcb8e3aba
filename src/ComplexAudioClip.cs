/*
 * Extends GRAudioClip's pick: with probability ChanceAddRandomClip01 (0.3 by default), one clip
 * drawn uniformly from RandomClips is appended, and PlayEffect plays both together.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComplexAudioClip : GRAudioClip
{
  public List<AudioClip> RandomClips;
  public float ChanceAddRandomClip01 = 0.3f;

  public override List<AudioClip> GetAudioClips()
  {
    List<AudioClip> currentClips = base.GetAudioClips();
    if (Random.Range(0.0f, 1.0f) > ChanceAddRandomClip01) {
      return currentClips;
    }

    if (RandomClips == null || RandomClips.Count == 0) {
      return currentClips;
    }

    int id = Random.Range(0, RandomClips.Count);
    currentClips.Add(RandomClips[id]);
    return currentClips;
  }
}
