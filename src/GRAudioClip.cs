using System.Collections.Generic;
using UnityEngine;

public class GRAudioClip : GRAudioClipBase
{
  private AudioClip last; //last played audio
  public List<AudioClip> Clips;
  public float VolumeDeviation;
  public bool ExludeLastAudioClip;
  private readonly List<AudioClip> candidates = new List<AudioClip>();

  /// <summary>
  /// Returns exactly one clip. With ExludeLastAudioClip set, the previous pick is skipped unless it
  /// is the only clip.
  /// </summary>
  public override List<AudioClip> GetAudioClips()
  {
    if (Clips == null || Clips.Count == 0) {
      Warning("Doesn't contain any clip");
      return new List<AudioClip>();
    }

    // choose clip, but try not to play same effect twice in a row
    candidates.Clear();
    foreach (AudioClip ac in Clips) {
      //exclude last audio clip if need
      if (ExludeLastAudioClip && last == ac) {
        continue;
      }
      candidates.Add(ac);
    }
    //looks like all clips are excluded
    if (candidates.Count == 0) {
      candidates.Add(last);
    }
    int id = Random.Range(0, candidates.Count);

    last = candidates[id];
    return new List<AudioClip>() { candidates[id] };
  }

  public override float GetVolumeScale()
  {
    // Adds random jitter within plus or minus VolumeDeviation. For example 0.9 + 0.2 is clamped to
    // 1.
    return Mathf.Clamp(base.GetVolumeScale() + Random.Range(-VolumeDeviation, VolumeDeviation), 0, 1);
  }
}
