/*
 * Tracks a touch between updates to measure its velocity. Each Update moves the previous Speed
 * into LastSpeed, then divides the position change by the time since the last call. For example,
 * moving 10 units over 0.02 s gives 500 per second.
 */
using UnityEngine;
using Miscellaneous.Scripts.Input;

namespace Common.CameraManagement
{
    public class RubbishManipulator
    {
        private float lastUpdateTime;

        public RubbishManipulator(IManipulator source)
        {
            this.Source = source;
            lastUpdateTime = UnityEngine.Time.time;
            LastPosition = source.Position;
        }

        public IManipulator Source { get; private set; }
        public Vector3 LastPosition { get; private set; }

        public Vector3 Speed { get; private set; }
        public Vector3 LastSpeed { get; private set; }

        public void Update()
        {
            LastSpeed = Speed;
            // Divides by the time elapsed since the last update.
            float elapsed = UnityEngine.Time.time - lastUpdateTime;
            // A zero interval, as with two calls in the same frame, yields zero speed.
            Speed = elapsed > 0f ? (Source.Position - LastPosition) / elapsed : Vector3.zero;
            LastPosition = Source.Position;
            lastUpdateTime = UnityEngine.Time.time; 
        }
    }

}
