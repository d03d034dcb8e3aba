using System.Collections;

namespace Common.States
{
    /// <summary>
    /// One state of a StateMachine: Start, then DoWork to its end, then Cleanup; the machine goes
    /// on to NextGameState.
    /// </summary>
    public interface IState
    {
        IState NextGameState { get; }

        IEnumerator DoWork();
        void Start();
        void Cleanup();
    }
}
