/*
 * Common base that lets end handlers accept both single and grouped controls.
 */
namespace Common.Operations
{
    public abstract class OperationControlBase
    {
        protected OperationControlBase()
        {
        }
    }
}
