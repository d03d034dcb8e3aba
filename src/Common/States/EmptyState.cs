/*
 * A state whose work never ends and never sets a next state, so a machine stays in it until
 * stopped.
 */
using System.Collections;

namespace Common.States
{
    public class EmptyState : IState
    {
        public IState NextGameState { get; private set; }

        public IEnumerator DoWork()
        {
            while( true )
            {
                yield return 10;
            }
        }

        public void Start() {}

        public void Cleanup() {}
    }
}
