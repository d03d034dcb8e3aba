/*
 * Tutorial controller that registers with TutorialManager.Connector in Awake and unregisters in
 * OnDestroy. Its state machine advances on every Update and stops when Cleanup is called.
 */
using Common.States;

namespace Tutorial
{
    public abstract class TutorialBase : StateMachineUser
    {
        protected virtual void Awake()
        {
            TutorialManager.Connector.Register(this);
        }

        protected virtual void Update()
        {
            UpdateStateMachine();
        }

        protected void Cleanup()
        {
            DisableStateMachine();
        }

        protected override void OnDestroy()
        {
            TutorialManager.Connector.Unregister(this);
            base.OnDestroy();
        }
    }
}
