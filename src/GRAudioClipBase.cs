/*
 * The contract for sounds AudioManager plays: the base gives a fixed VolumeScale, and subclasses
 * supply the clips.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IGRAudioClip {
  List<AudioClip> GetAudioClips();
  float GetVolumeScale();
}

public abstract class GRAudioClipBase : MonoBehaviourExt, IGRAudioClip
{
  public float VolumeScale = 1f;

  public virtual float GetVolumeScale()
  {
    return VolumeScale;
  }

  public abstract List<AudioClip> GetAudioClips();
}
