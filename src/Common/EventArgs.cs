/*
 * Generic event-argument classes that carry one to four typed values. Each one derives from the
 * one with one fewer value, so an EventArgs<T1, T2> can be passed wherever an EventArgs<T1> is
 * expected and still exposes Parametr1.
 */
namespace Common
{
    public class EventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// Readonly, so the value is fixed by the constructor.
        /// </summary>
        public readonly T Parametr1;
        public EventArgs(T parametr1)
        {
            Parametr1 = parametr1;
        }
    }

    public class EventArgs<T1, T2> : EventArgs<T1>
    {
        public readonly T2 Parametr2;
        public EventArgs(T1 parametr1, T2 parametr2)
            : base(parametr1)
        {
            Parametr2 = parametr2;
        }
    }

    public class EventArgs<T1, T2, T3> : EventArgs<T1, T2>
    {
        public readonly T3 Parametr3;
        public EventArgs(T1 parametr1, T2 parametr2, T3 parametr3)
            : base(parametr1, parametr2)
        {
            Parametr3 = parametr3;
        }
    }

    public class EventArgs<T1, T2, T3, T4> : EventArgs<T1, T2, T3>
    {
        public readonly T4 Parametr4;
        public EventArgs(T1 parametr1, T2 parametr2, T3 parametr3, T4 parametr4)
            : base(parametr1, parametr2, parametr3)
        {
            Parametr4 = parametr4;
        }
    }
}
