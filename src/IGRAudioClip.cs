/*
 * Contract supplying a list of audio clips with a volume scale.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IGRAudioClip
{
	List<AudioClip> GetAudioClips();
	float GetVolumeScale();
}
