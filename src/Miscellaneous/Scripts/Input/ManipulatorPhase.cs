using System;

namespace Miscellaneous.Scripts.Input
{
    /// <summary>
    /// Phase of a touch or mouse button. Flags, so one check can match several phases:
    /// Finished is Ended or Canceled.
    /// </summary>
    [Flags]
    public enum ManipulatorPhase
    {
        Began = 1,
        Moved = 2,
        Stationary = 4,
        Ended = 8,
        Canceled = 16,
        Finished = Ended | Canceled,
    }
}
