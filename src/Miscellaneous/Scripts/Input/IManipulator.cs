using UnityEngine;

namespace Miscellaneous.Scripts.Input
{
    /// <summary>
    /// Read-only view of a touch or mouse button captured by InputManager.
    /// </summary>
    public interface IManipulator
    {
        /// <summary>
        /// Current position of touch in pixel coordinates.
        /// </summary>
        Vector3 Position { get; }

        /// <summary>
        /// True if the current phase is one of the given phases.
        /// </summary>
        bool CheckPhase(ManipulatorPhase phase);
    }
}
