using UnityEngine;

namespace Miscellaneous.Scripts.Input
{
    /// <summary>
    /// Simple manipulator which contains state of touch or mouse.
    /// </summary>
    public class Manipulator : IManipulator
    {
        #region Public variables

        /// <summary>
        ///  Id is point of touch.
        /// </summary>
        public readonly int Id;

        #endregion

        #region Private variables

        private Vector3 position;

        #endregion

        /// <summary>
        /// Start time and start position are fixed here and used for double-tap timing and
        /// distance.
        /// </summary>
        public Manipulator(int id, Vector3 position, bool isPossibleFisrtTapInDableTap)
        {
            Id = id;
            this.position = position;
            DeltaPosition = Vector3.zero;
            PathTraveled = 0;
            IsPossibleFisrtTapInDoubleTap = isPossibleFisrtTapInDableTap;
            TimeStart = Time.time;
            PositionStart = position;
        }

        #region IManipulator implementation

        /// <summary>
        /// Current position of touch in pixel coordinates.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            // Each assignment updates DeltaPosition and adds its length to PathTraveled, so
            // setting the same value leaves a zero delta.
            set
            {
                DeltaPosition = value - position;
                PathTraveled += DeltaPosition.magnitude;
                position = value;
            }
        }

        /// <summary>
        /// Delta position in pixels.
        /// </summary>
        public Vector3 DeltaPosition { get; private set; }

        /// <summary>
        /// Gets an the path traveled.
        /// </summary>
        /// <value>The path traveled.</value>
        public float PathTraveled { get; private set; }

        /// <summary>
        /// Phase of touch.
        /// </summary>
        public ManipulatorPhase Phase { get; set; }

        /// <summary>
        /// Is touch used for double tap.
        /// </summary>
        public bool IsDoubleTap { get; set; }

        /// <summary>
        /// Is possible first tap in double tap.
        /// </summary>
        public bool IsPossibleFisrtTapInDoubleTap { get; set; }

        /// <summary>
        /// Gets the manipulator's start time.
        /// </summary>
        /// <value>The time start.</value>
        public float TimeStart { get; private set; }

        /// <summary>
        /// Gets the manipulator's start position.
        /// </summary>
        /// <value>The position start.</value>
        public Vector3 PositionStart { get; private set; }

        /// <summary>
        /// Check the phase matches.
        /// </summary>
        /// <param name="phase">Phase.</param>
        /// <returns>Result(true: if the current phase is one of the given phases).</returns>
        public bool CheckPhase(ManipulatorPhase phase)
        {
            return (phase & Phase) != 0;
        }

        #endregion
    }
}
