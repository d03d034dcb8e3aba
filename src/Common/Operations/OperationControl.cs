/*
 * Represents one operation. The side doing the work calls OnOperationEnd, which sets Finished,
 * then calls the owner's end handler, then raises OperationFinished. Skip only sets Skipped and
 * raises OperationSkipped; it does not finish the operation. Callers wait for the end by running
 * WaitFinish as a coroutine.
 */
using System;
using System.Collections;

namespace Common.Operations
{
    public class OperationControl : OperationControlBase, IExecutorOperationControl, IUserOperationControl
    {
        private readonly Action<OperationControlBase> endOperationHandler;

        public OperationControl(Action<OperationControlBase> endOperationHandler)
        {
            this.endOperationHandler = endOperationHandler;
            Skipped = false;
            Finished = false;
        }

        /// <summary>
        /// One shared instance that starts out finished and has no end handler, so WaitFinish on it
        /// ends at once. The initializer runs after the constructor and overrides the constructor's
        /// Finished = false.
        /// </summary>
        public static readonly OperationControl Empty = new OperationControl(null)
        {
            Finished = true,
        };

        public event EventHandler OperationFinished;
        public event EventHandler OperationSkipped;

        public bool Finished { get; private set; }
        public bool Skipped { get; private set; }

        public IEnumerator WaitFinish()
        {
            while (!Finished)
                yield return 0;
        }

        public void OnOperationEnd()
        {
            Finished = true;

            if (endOperationHandler != null)
                endOperationHandler(this);

            OnOperationFinished();
        }

        public void Skip()
        {
            Skipped = true;
            OnOperationSkipped();
        }

        protected virtual void OnOperationFinished()
        {
            EventHandler handler = OperationFinished;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual void OnOperationSkipped()
        {
            EventHandler handler = OperationSkipped;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
