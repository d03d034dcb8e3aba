/*
 * A persistent singleton that plays background music and sound effects. Music alternates between
 * the MusicPlayers sources: each change fades the current one out, advances the index and fades
 * the next one in, so the two overlap. One-shot effects play through this object's AudioSource.
 * Looping effects get a pooled LoopClipAudioSource child whose Id is handed back for StopLoopClip.
 * Both volumes are saved to PlayerPrefs and restored in OnEnable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioManager : MonoBehaviourExt
{
  public List<GRAudioSource> MusicPlayers;

  /// <summary>
  /// Index into MusicPlayers; SwitchMusicPlayer wraps it, so with 2 players it goes 0, 1, 0.
  /// </summary>
  private int currentPlayerIndex;
  private List<AudioClip> CurrentMusicList;

  public static AudioManager Instance
  {
    get
    {
      return instance;
    }
  }

  private GRAudioSource MusicPlayer
  {
    get
    {
      return MusicPlayers[currentPlayerIndex];
    }
  }

  public UISoundList UISoundList { get; set; }

  private static AudioManager instance = null;

  public float FadeOutTimeS = 2;
  public float FadeInTimeS = 2;

  private const string PREFS_MUSIC_VOLUME = "music_volume";
  private const string PREFS_SOUND_VOLUME = "sound_volume";
  private float musicVolume = 1f;
  private float soundVolume = 1f;

  // pool of loop managers, without id can be reused
  private readonly List<LoopClipAudioSource> poolLoopClipsPlayers = new List<LoopClipAudioSource>();

  public float MusicVolume
  {
    set
    {
      musicVolume = value;
      if (MusicPlayer != null)
        MusicPlayer.Volume = value;
      // Every assignment writes and flushes PlayerPrefs, including the restore in OnEnable.
      PlayerPrefs.SetFloat(PREFS_MUSIC_VOLUME, value);
      PlayerPrefs.Save();
    }
    get
    {
      return musicVolume;
    }
  }

  public float SoundVolume
  {
    set
    {
      soundVolume = value;
      if (GetComponent<AudioSource>() != null)
        GetComponent<AudioSource>().volume = value;
      // The effect volume reaches this object's AudioSource and the loop channels, not the music
      // players.
      foreach (var channel in poolLoopClipsPlayers) {
        channel.Volume = value;
      }
      PlayerPrefs.SetFloat(PREFS_SOUND_VOLUME, value);
      PlayerPrefs.Save();
    }
    get
    {
      return soundVolume;
    }
  }

  protected void OnEnable()
  {
    MusicVolume = PlayerPrefs.GetFloat(PREFS_MUSIC_VOLUME, 1);
    SoundVolume = PlayerPrefs.GetFloat(PREFS_SOUND_VOLUME, 1);
  }

  protected void Awake()
  {
    // A second AudioManager destroys its own GameObject, so the first one, kept across scene
    // loads, stays the only instance.
    if (instance != null) {
      Destroy(gameObject);
      return;
    }

    DontDestroyOnLoad(this);
    instance = this;
  }

  protected override void OnDestroy()
  {
    if (instance == this) {
      instance = null;
    }

    base.OnDestroy();
  }

  public void PlayMusic()
  {
    List<AudioClip> newMusicList = UISoundList.MusicList.GetAudioClips();

    // Restarts only when the lists differ in length or in contents.
    if (CurrentMusicList != null && newMusicList != null && CurrentMusicList.Count == newMusicList.Count) {
      bool differs = false;
      foreach (AudioClip a in newMusicList) {
        if (!CurrentMusicList.Contains(a)) {
          differs = true;
          break;
        }
      }

      if (!differs) {
        return;
      }
    }

    CurrentMusicList = newMusicList;

    PlayMusic(newMusicList, Application.loadedLevelName);
  }

  private void PlayMusic(List<AudioClip> musicList, string playerTag)
  {
    // Fade out, switch, then fade in, so the new list starts on the other source while the old one
    // fades.
    MusicPlayer.FadeOut(MusicVolume, 0, FadeOutTimeS);
    SwitchMusicPlayer();
    MusicPlayer.FadeIn(0, MusicVolume, FadeInTimeS, musicList, playerTag);
  }

  public void StopMusic()
  {
    // Clearing the list makes the next PlayMusic restart even for the same clips, and it fades in
    // the source after the stopped one.
    CurrentMusicList = null;
    MusicPlayer.Stop();
    SwitchMusicPlayer();
  }

  /// <summary>
  /// Plays every non-null clip at once with one volume scale and returns the longest length in
  /// seconds; clips of 1.2 s and 0.8 s return 1.2, and a null sound returns 0.
  /// </summary>
  public float PlayEffect(IGRAudioClip sound)
  {
    if (sound == null) {
      Warning("GRAudioClip is null");
      return 0;
    }

    var clips = sound.GetAudioClips();
    float duration = 0.0f;
    foreach (var clip in clips) {
      if (clip != null) {
        duration = Mathf.Max(duration, clip.length);
        GetComponent<AudioSource>().PlayOneShot(clip, sound.GetVolumeScale());
      }
    }

    return duration;
  }

  public string PlayEffectLoop(LoopAudioClip sound)
  {
    if (sound == null) {
      Warning("LoopAudioClip is null");
      return string.Empty;
    }

    if (sound.Loop == null) {
      Warning("LoopAudioClip: loop clip is null");
      return string.Empty;
    }

    // Only the first clip of each part is used; start and end may be null, but loop is required.
    return PlayEffectLoop(sound.Start != null ? sound.Start.GetAudioClips().First() : null,
    sound.Loop.GetAudioClips().First(), sound.End != null ? sound.End.GetAudioClips().First() : null,
    sound.StartLength);
  }

  public string PlayEffectLoop(AudioClip loop)
  {
    return PlayEffectLoop(null, loop, null, -1);
  }

  public string PlayEffectLoop(AudioClip start, AudioClip loop, AudioClip end, float startLength)
  {
    if (loop == null) {
      Warning("loop clip is null");
      return string.Empty;
    }

    // Reuses the first idle channel, or else adds a new child, so the pool only grows.
    LoopClipAudioSource player = poolLoopClipsPlayers.Find(x => !x.IsBusy) ?? CreateLoopChannel();

    player.Play(start, loop, end, startLength);

    return player.Id;
  }

  private LoopClipAudioSource CreateLoopChannel()
  {
    var go = new GameObject();
    go.AddComponent<AudioSource>();
    go.transform.parent = this.transform;
    go.transform.localPosition = Vector3.zero;
    go.transform.localRotation = Quaternion.identity;
    go.transform.localScale = Vector3.one;

    var player = go.AddComponent<LoopClipAudioSource>();
    // New channels take the current effect volume; later changes reach them through the loop in
    // SoundVolume.
    player.Volume = this.SoundVolume;
    go.name = player.Id;
    poolLoopClipsPlayers.Add(player);
    return player;
  }

  public void StopLoopClip(string clipId)
  {
    // Stops every channel with that Id; an Id that no channel has matches nothing.
    poolLoopClipsPlayers.FindAll(x => x.Id == clipId).ForEach(x => x.Stop());
  }

  private void SwitchMusicPlayer()
  {
    currentPlayerIndex = (currentPlayerIndex + 1) % MusicPlayers.Count;
  }
}
