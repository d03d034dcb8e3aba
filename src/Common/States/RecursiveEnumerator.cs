/*
 * Flattens nested coroutines. An enumerator yielded from inside another runs to completion in its
 * place, and only values that are not enumerators reach the caller. A list used as a stack holds
 * the chain, and current is always its top element.
 */
using System.Collections;
using System.Collections.Generic;

namespace Common.States
{
    public class RecursiveEnumerator
    {
        private IEnumerator current;
        readonly List<IEnumerator> enumerators = new List<IEnumerator>();

        public RecursiveEnumerator(IEnumerator root)
        {
            Push(root);
        }

        /// <summary>
        /// A nested enumerator is pushed without yielding, so entering it costs no step. E.g. if
        /// root yields 1 and then WaitSecond.Wait(2), Engine yields 1, then the waiter's zeros
        /// until it ends, and then Pull resumes root.
        /// </summary>
        public IEnumerator Engine()
        {
            while (enumerators.Count > 0)
            {
                if (current.MoveNext())
                {
                    var temp = current.Current as IEnumerator;

                    if (temp != null)
                    {
                        Push(temp);
                    }
                    else
                    {
                        yield return current.Current;
                    }
                }
                else
                {
                    Pull();
                }
            }
        }

        private void Push(IEnumerator enumerator)
        {
            enumerators.Add(enumerator);
            current = enumerator;
        }

        private void Pull()
        {
            if (enumerators.Count < 1)
                return;
            enumerators.RemoveAt(enumerators.Count - 1);
            if (enumerators.Count > 0)
            {
                current = enumerators[enumerators.Count - 1];
            }
            else
            {
                current = null;
            }
        }
    }
}
