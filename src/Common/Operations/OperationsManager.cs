/*
 * Keeps a static list of operations still in progress, so AnyActive can report outstanding work.
 * GetNew and GetMultiple register each new control under a lock. Each control gets an end handler
 * that removes it from the list when it ends.
 */
using System.Collections.Generic;

namespace Common.Operations
{
    public class OperationsManager
    {
        private static readonly object ActiveOperationsLocker = new object();
        private static readonly List<OperationControlBase> ActiveOperations = new List<OperationControlBase>();

        public static OperationControl Empty
        {
            get { return OperationControl.Empty; }
        }

        public static OperationControl GetNew()
        {
            var result = new OperationControl(OperationEndHandler);
            lock (ActiveOperationsLocker)
                ActiveOperations.Add(result);
            return result;
        }

        public static bool AnyActive()
        {
            return ActiveOperations.Count != 0;
        }

        private static void OperationEndHandler(OperationControlBase operationControl)
        {
            lock (ActiveOperationsLocker)
                ActiveOperations.Remove(operationControl);
        }

        public static MultipleOperationControl GetMultiple()
        {
            // A group is one entry in the list and leaves it only when its last spawned child
            // ends; the children are never added on their own.
            var result = new MultipleOperationControl(OperationEndHandler);
            lock (ActiveOperationsLocker)
                ActiveOperations.Add(result);
            return result;
        }
    }
}
