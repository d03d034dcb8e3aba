/*
 * Lets a plain object drive a StateMachine. EnableStateMachine builds and starts the machine, and
 * each UpdateStateMachine call advances it one step and discards the yielded value. Calls made
 * before EnableStateMachine do nothing.
 */
using System.Collections;
using UnityEngine;

namespace Common.States
{
    public class StateMachineAdapter
    {
        private StateMachine stateMachine;
        private IEnumerator stateMachineUpdater;

        public bool TraceStateMachine;

        public string Name { get; set; }

        public void EnableStateMachine(IState startState)
        {
            stateMachine = new StateMachine();
            stateMachine.Start(startState, Name);
            stateMachineUpdater = stateMachine.Update();
        }

        public void UpdateStateMachine()
        {
            if (stateMachineUpdater != null)
            {
                // Trace is copied on every step, so TraceStateMachine can be switched at run time.
                stateMachine.Trace = TraceStateMachine;
                stateMachineUpdater.MoveNext();
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
