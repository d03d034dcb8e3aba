/*
 * Runs one state at a time as a coroutine. Update calls the state's Start and runs DoWork through
 * RecursiveEnumerator, passing every yielded value out. It then reads NextGameState, calls Cleanup
 * and moves on to that state. Stop only sets a flag, which is checked between steps.
 */
using System.Collections;
using UnityEngine;

namespace Common.States
{
    public class StateMachine
    {
        private volatile bool cancel = false;
        private volatile bool active = false;
        private IState gameState;

        public bool IsActive {get { return active; }}

        public string Name { get; private set; }
        public bool Trace { get; set; }

        public StateMachine()
        {
            Trace = false;
        }

        public void Start( IState startState, string name, bool trace = false )
        {
            gameState = startState;
            Name = name;
            cancel = false;
        }

        public void Stop()
        {
            cancel = true;
        }

        public bool CheckState(System.Type stateType)
        {
            return gameState.GetType() == stateType;
        }


        public IEnumerator Update()
        {
            active = true;
            while( !cancel )
            {
                if( Trace )
                    Debug.Log( string.Format("Machine {0}: Go to {1}", Name, gameState.GetType().Name) );

                gameState.Start();
                
                var recursive = new RecursiveEnumerator( gameState.DoWork() );
                IEnumerator e = recursive.Engine();
                // MoveNext is evaluated before the cancel flag, so after Stop the current state
                // still runs one more step before the loop exits.
                while( e.MoveNext() && !cancel )
                {
                    yield return e.Current;
                }

                IState nextGameState = gameState.NextGameState;
               
                // After a Stop, a missing next state is accepted: Cleanup still runs, gameState
                // becomes null and the outer loop ends with active cleared.
                if( nextGameState == null && !cancel )
                {
                    Debug.LogError( string.Format("Machine {0}: State {1} not set NextGameState",Name, gameState.GetType().Name) );
                    yield break;
                }

                gameState.Cleanup();

                gameState = nextGameState;
            }
            active = false;
        }
    }
}
