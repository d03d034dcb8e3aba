/*
 * Runs one request per handler instance as a coroutine on a given MonoBehaviour.
 * StartCoroutineHandler rejects a second start with AlreadyInProgress while _handler is set.
 * Handler shows the shared loader, steps the subclass Process and calls Finish if Process did not.
 * It then hides the loader and clears _handler so the handler can be started again. Finish first
 * tells ConnectionManager.OnHandlerFinished, then invokes the context callback.
 */
using System.Collections;
using Connection;
using UnityEngine;

namespace ConnectionLayer
{
    public abstract class CoroutineHandlerBase
    {
    }

    public abstract class CoroutineHandler<T> : CoroutineHandlerBase where T : ConnectionHandlerContext
    {
        protected abstract IEnumerator Process(T context);
        private IEnumerator _handler;

        protected bool IsFinished
        {
            get; private set;
        }

        public void StartCoroutineHandler(MonoBehaviour holder, T context)
        {
            // The rejection reports straight to the callback, without the loader and without
            // disturbing the running request.
            if (_handler != null)
            {
                context.Success       = false;
                context.ErrorCode     = ErrorCode.AlreadyInProgress;
                Finish(context);

                return;
            }

            _handler = Handler(context);
            holder.StartCoroutine(_handler);
        }

        private IEnumerator Handler(T context)
        {
            IsFinished = false;

            // Needs ConnectionManager.Instance to exist; the matching HideLoader below keeps the
            // count balanced.
            ConnectionManager.Instance.ShowLoader();

            var process = Process(context);

            // A null Process is treated as an empty one; each yielded value is passed through to
            // Unity.
            while (process != null && process.MoveNext())
            {
                yield return process.Current;
            }

            if (!IsFinished)
            {
                Finish(context);
            }

            ConnectionManager.Instance.HideLoader();

            // Cleared last, after the loader is hidden, so a new start is accepted only once this
            // run is complete.
            _handler = null;
        }

        protected void Finish(ConnectionHandlerContext context)
        {
            ConnectionManager.Instance.OnHandlerFinished(this);

            if (context.OnFinishedHandler != null)
            {
                context.OnFinishedHandler.Invoke(context);
            }
        }
    }
}
