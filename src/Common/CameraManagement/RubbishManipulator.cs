using UnityEngine;
using Miscellaneous.Scripts.Input;

namespace Common.CameraManagement
{
    public class RubbishManipulator
    {
        private float lastUpdateTime;

        /// <summary>
        /// Speed starts at zero, so a release before any Update gives no swipe.
        /// </summary>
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
            // Divides by the absolute time of the last update, not the elapsed interval, so the
            // value shrinks as play time grows.
            Speed = (Source.Position - LastPosition) / lastUpdateTime;
            LastPosition = Source.Position;
            lastUpdateTime = UnityEngine.Time.time; 
        }
    }

}
