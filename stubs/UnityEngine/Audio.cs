// Stand-in for the Unity engine: AudioSource and AudioClip. Nothing is heard; the source holds its clip and volume.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;

        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    /// <summary>A blank clip: no samples, so no length.</summary>
    public class AudioClip : Object
    {
        internal AudioClip() { }

        public float length { get { return 0f; } }
    }
}
