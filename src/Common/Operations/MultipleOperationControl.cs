/*
 * Tracks a group of child OperationControl instances as one operation that finishes only when
 * every child has ended. SpawnProccess creates the children and gives each an end handler that
 * removes it from the pending list. When that list empties, the group sets Finished, calls its own
 * end handler and raises OperationFinished, in that order. Skip marks the group and forwards Skip
 * to each child still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Common.Operations
{
    public class MultipleOperationControl : OperationControlBase, IUserOperationControl
    {
        private readonly Action<OperationControlBase> operationEndAllHandler;
        /// <summary>
        /// Children not yet ended. Finished becomes true only when this list empties, so a group
        /// that spawns no children never finishes.
        /// </summary>
        private readonly List<OperationControl> spawnedProccess = new List<OperationControl>();

        public MultipleOperationControl(Action<OperationControlBase> operationEndAllHandler)
        {
            this.operationEndAllHandler = operationEndAllHandler;
        }

        public event EventHandler OperationFinished;
        public bool Skipped { get; private set; }
        public bool Finished { get; private set; }

        public IEnumerator WaitFinish()
        {
            while (!Finished)
                yield return 0;
        }

        public void Skip()
        {
            Skipped = true;
            OnOperationSkipped();
        }

        public List<IExecutorOperationControl> SpawnProccess(int count)
        {
            var result = new List<IExecutorOperationControl>();

            for (int i = 0; i < count; i++)
            {
                // Children report back to OperationEndHandler, so each child's end shrinks the
                // pending list. E.g. after SpawnProccess(2), the count goes 2 → 1 → 0, and only
                // the second end finishes the group.
                var oc = new OperationControl(OperationEndHandler);
                spawnedProccess.Add(oc);
                result.Add(oc);
            }

            return result;
        }

        private void OperationEndHandler(OperationControlBase operationControl)
        {
            spawnedProccess.Remove((OperationControl)operationControl);
            if (spawnedProccess.Count < 1)
            {
                Finished = true;

                if (operationEndAllHandler != null)
                    operationEndAllHandler(this);

                OnOperationFinished();
            }
        }

        protected virtual void OnOperationSkipped()
        {
            foreach (var a in spawnedProccess)
                a.Skip();
        }

        protected virtual void OnOperationFinished()
        {
            EventHandler handler = OperationFinished;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
