/*
 * Handles every login request by waiting out the emulated latency and then loading or resetting
 * the local save; it always reports success.
 */
using System.Collections;
using Connection;

namespace ConnectionLayer.ConnectionLocal
{
    public class LoginHandler : CoroutineHandler<LoginContext>
    {
        protected override IEnumerator Process(LoginContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            LocalConnection.LoadPlayerLocal();
            context.Success = true;
        }
    }
}
