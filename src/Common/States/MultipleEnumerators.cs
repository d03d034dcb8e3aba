/*
 * Steps a set of enumerators together, giving each one step per MoveNext call.
 */
using System.Collections;
using System.Collections.Generic;

namespace Common.States
{
    public class MultipleEnumerators
    {
        private List<IEnumerator> enumers = new List<IEnumerator>();

        public void Add( IEnumerator en )
        {
            enumers.Add( en );
        }

        /// <summary>
        /// Advances every live enumerator once, removes those that ended and returns true if any is
        /// still running. E.g. with three entries where the second ends, two remain and true is
        /// returned; null entries from Add are also removed here.
        /// </summary>
        public bool MoveNext()
        {
            bool result = false;
            for ( int i = 0, c = enumers.Count; i < c; i++ )
            {
                if ( enumers[i] != null )
                {
                    if ( enumers[i].MoveNext() )
                    {
                        result = true;
                    }
                    else
                    {
                        enumers[i] = null;
                    }
                }
            }

            enumers.RemoveAll(( en ) => { return en == null; });

            return result;
        }

        public IEnumerator Current
        {
            get
            {
                // Returns the first enumerator itself, not the value it last yielded, or null when
                // none remain.
                return enumers.Count > 0 ? enumers[0] : null;
            }
        }
        
        public void CleanAll()
        {
            this.enumers = new List<IEnumerator>();
        }
    }
}
