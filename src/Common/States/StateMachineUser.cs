/*
 * Component base that owns a StateMachine and its Update enumerator. Subclasses start the machine
 * with EnableStateMachine and advance it by calling UpdateStateMachine themselves, which returns
 * each yielded value. DisableStateMachine detaches the machine at once and lets it finish in a
 * separate coroutine.
 */
using System.Collections;

namespace Common.States
{
    public abstract class StateMachineUser : MonoBehaviourExt
    {
        protected abstract string Name { get; }

        protected StateMachine StateMachine;
        protected IEnumerator StateMachineUpdater;

        public bool TraceStateMachine;

        public virtual bool IsWork
        {
            get
            {
                return (StateMachine != null) && StateMachine.IsActive;
            }
        }

        protected void EnableStateMachine( IState startState )
        {
            StateMachine = new StateMachine();
            StateMachine.Start( startState, Name );
            StateMachineUpdater = StateMachine.Update();
        }

        protected void DisableStateMachine()
        {
            if( StateMachine == null )
                return;
            
            // The coroutine stops the machine and drains its updater, which lets the current state
            // take its last step and run Cleanup. The fields are cleared right away, so IsWork
            // turns false and UpdateStateMachine returns null from then on.
            StartCoroutine( StopStateMachine( StateMachine, StateMachineUpdater ) );
            StateMachine = null;
            StateMachineUpdater = null;
        }


        protected bool CheckActiveState(System.Type stateType)
        {
            return StateMachine != null && StateMachine.CheckState(stateType);
        }

        protected IEnumerator StopStateMachine( StateMachine machine, IEnumerator machineUpdater )
        {
            if( ( machine == null ) || ( machineUpdater == null ) )
                yield break;

            machine.Stop();
            while( machineUpdater.MoveNext() )
            {
                yield return machineUpdater.Current;
            }
        }

        protected object UpdateStateMachine()
        {
            if( StateMachineUpdater != null )
            {
                StateMachine.Trace = TraceStateMachine;
                StateMachineUpdater.MoveNext();
                return StateMachineUpdater.Current;
            }
            return null;
        }

        public override string ToString()
        {
            // Returns the inherited name member, not the abstract Name property.
            return name;
        }
    }
}
