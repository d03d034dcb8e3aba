using System;
using System.Collections;

namespace Common.Operations
{
    /// <summary>
    /// The side of an operation held by whoever started it: waits for its end or skips it.
    /// </summary>
    public interface IUserOperationControl
    {
        event EventHandler OperationFinished;
        bool Finished { get; }
        bool Skipped { get; }

        IEnumerator WaitFinish();
        void Skip();
    }
}
