/*
 * Base types for states run by StateMachine. The generic version keeps a context object passed to
 * its constructor and supplies empty Start and Cleanup, so subclasses need only DoWork. Subclasses
 * set NextGameState.
 */
using System.Collections;
using UnityEngine;

namespace Common.States
{
    public abstract class StateBase : IState
    {
        public virtual IState NextGameState { get; protected set; }

        public abstract IEnumerator DoWork();
        public abstract void Start();
        public abstract void Cleanup();
    }

    public abstract class StateBase<TContext> : StateBase
    {
        protected TContext Context { get; set; }
        protected StateBase( TContext context )
        {
            Context = context;
        }

        public override void Start()
        {
        }

        public override void Cleanup()
        {
        }
    }
}
