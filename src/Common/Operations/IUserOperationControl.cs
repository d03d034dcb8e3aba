namespace Common.Operations
{
    /// <summary>
    /// The side of an operation held by whoever started it: sees its end or skips it.
    /// </summary>
    public interface IUserOperationControl
    {
        bool Finished { get; }
        bool Skipped { get; }

        void Skip();
    }
}
