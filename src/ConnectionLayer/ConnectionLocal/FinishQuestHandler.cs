/*
 * Completes a finish-quest request locally by waiting out the simulated latency and reporting
 * success, without changing any player data.
 */
using System.Collections;

namespace ConnectionLayer.ConnectionLocal
{
    public class FinishQuestHandler : CoroutineHandler<Connection.FinishQuestContext>
    {
        #region overrides

        protected override IEnumerator Process(Connection.FinishQuestContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            context.Success = true;
        }

        #endregion
    }
}
