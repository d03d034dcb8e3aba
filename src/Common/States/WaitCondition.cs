/*
 * Builds a coroutine that yields 0 each step while a condition holds. The condition is checked
 * before each yield, so one that is already false at the start ends without yielding.
 */
using System;
using System.Collections;

namespace Common.States
{
    public class WaitCondition
    {
        private WaitCondition() { }

        private IEnumerator Enumerator( Func<bool> condition )
        {
            while( condition() )
            {
                yield return 0;
            }
            yield break;
        }

        public static IEnumerator While( Func<bool> whileCondition )
        {
            var wc = new WaitCondition();
            return wc.Enumerator( whileCondition );
        }
    }
}
