namespace Common.Operations
{
    /// <summary>
    /// The side of an operation held by whoever carries it out: learns of a skip and reports the end.
    /// </summary>
    public interface IExecutorOperationControl
    {
        bool Finished { get; }
        bool Skipped { get; }

        void OnOperationEnd();
    }
}
