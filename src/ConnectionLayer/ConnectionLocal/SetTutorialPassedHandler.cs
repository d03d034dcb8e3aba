/*
 * Marks the given tutorial type as passed for the player and saves; there is no failure path, so
 * it always reports success.
 */
using System.Collections;
using Connection;

namespace ConnectionLayer.ConnectionLocal
{
    public class SetTutorialPassedHandler : CoroutineHandler<SetTutorialPassedContext>
    {
        protected override IEnumerator Process(SetTutorialPassedContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            PlayerInfo.Instance.SetTutorialPassed(context.TutorialType);
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
