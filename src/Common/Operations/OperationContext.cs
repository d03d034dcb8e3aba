/*
 * Pairs an executor-side operation control with one or two context values, so one object carries
 * both the control the work must end and the data it works on. The readonly fields are set once,
 * in the constructor.
 */
namespace Common.Operations
{
    public class OperationContext<T>
    {
        public readonly IExecutorOperationControl OperationControl;
        public readonly T Context1;

        public OperationContext(IExecutorOperationControl operationControl, T context)
        {
            OperationControl = operationControl;
            Context1 = context;
        }
    }

    public class OperationContext<T1, T2>
    {
        public OperationContext(IExecutorOperationControl operationControl, T1 context1, T2 context2)
        {
            OperationControl = operationControl;
            Context1 = context1;
            Context2 = context2;
        }

        public readonly IExecutorOperationControl OperationControl;
        public readonly T1 Context1;
        public readonly T2 Context2;
    }
}
