/*
 * Chooses a playlist by map level from LevelMapsAudio and forwards clip and volume requests to
 * that entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelMapAudioClip : MonoBehaviourExt, IGRAudioClip
{
    private int mapLevel;
    public int MapLevel
    {
        get
        {
            return mapLevel;
        }
        set
        {
            // Out-of-range levels are clamped, so with three entries, setting 7 selects 2.
            mapLevel = Mathf.Clamp(value, 0, LevelMapsAudio.Count - 1);
        }
    }

    public List<GRAudioClipBase> LevelMapsAudio;

    #region IGRAudioClip Members

    public List<AudioClip> GetAudioClips()
    {
        if (LevelMapsAudio == null || LevelMapsAudio.Count == 0)
            return new List<AudioClip>();

        return LevelMapsAudio[mapLevel].GetAudioClips();
    }

    public float GetVolumeScale()
    {
        return LevelMapsAudio[mapLevel].GetVolumeScale();
    }
    #endregion
}
