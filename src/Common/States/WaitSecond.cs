/*
 * Builds coroutines that wait a given number of seconds, counted from their first step, because an
 * iterator body only starts on its first MoveNext.
 */
using System.Collections;
using UnityEngine;

namespace Common.States
{
    public class WaitSecond
    {
        private WaitSecond( float second )
        {
            this.second = second;
        }

        private readonly float second;
        private float startTime;
        private IEnumerator Enumerator()
        {
            startTime = Time.time;
            // The <= makes a zero wait yield once, since within the first frame the difference is
            // 0.
            while( Time.time - startTime <= second )
            {
                yield return 0;
            }
            yield break;
        }

        private IEnumerator IgnoreEnumerator()
        {
            // Real time since startup ignores Time.timeScale, so this wait still ends while a zero
            // time scale holds game time still.
            startTime = Time.realtimeSinceStartup;
            while( Time.realtimeSinceStartup - startTime <= second )
            {
                yield return 0;
            }
            yield break;
        }

        public static IEnumerator Wait( float second )
        {
            var wc = new WaitSecond( second );
            return wc.Enumerator();
        }

        public static IEnumerator WaitIgnoreTimeScale( float second )
        {
            var wc = new WaitSecond( second );
            return wc.IgnoreEnumerator();
        }
    }
}
