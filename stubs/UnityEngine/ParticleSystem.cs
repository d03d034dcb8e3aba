// Stand-in for the Unity engine: ParticleSystem. It shows no particles; a system plays from Play for its duration (Unity's default 5 s, not looping) or until Stop.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        const float duration = 5f;
        bool playing;
        float playStart;

        public bool enableEmission { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (playing && Time.time - playStart >= duration) playing = false;
                return playing;
            }
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.playing = true;
                ps.playStart = Time.time;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) ps.playing = false;
        }

        public bool IsAlive() { return IsAlive(true); }

        /// <summary>Alive while this system, or with withChildren one below it, is playing.</summary>
        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
                if (ps.isPlaying) return true;
            return false;
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
