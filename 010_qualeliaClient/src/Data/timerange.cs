/*
 * A mutable span of two long instants; IsEmpty holds when Begin is not below End, equality
 * compares both fields, and ToString formats both ends as DateTime ticks.
 */
using System;

namespace qualelia.Client.Data
{
    [Serializable]
    public struct TimeRange
    {
        public long Begin;
        public long End;
        public TimeRange(long begin, long end) { Begin = begin; End = end; }
        /// <summary>
        /// The length is added as ticks, e.g. begin 100 with a 1 ms length gives End 10100.
        /// </summary>
        public TimeRange(long begin, TimeSpan length) { Begin = begin; End = begin + length.Ticks; }
        public TimeSpan Range { get => TimeSpan.FromTicks(End - Begin); }
        public bool IsEmpty { get => Begin >= End; }

        public static bool operator ==(TimeRange t1, TimeRange t2) { return t1.Begin == t2.Begin && t1.End == t2.End; }
        public static bool operator !=(TimeRange t1, TimeRange t2) { return t1.Begin != t2.Begin || t1.End != t2.End; }
        public override bool Equals(object obj)
        {
            TimeRange t = (TimeRange)obj;
            return (this == t);
        }

        public override int GetHashCode()
        {
            return (int)(Begin / 1000000 + (Begin - End));
        }

        /// <summary>
        /// Narrows this instance in place to the overlap, e.g. 0..10 with 5..20 gives 5..10;
        /// without overlap, 0..5 with 8..20 gives 8..5, which IsEmpty reports as empty.
        /// </summary>
        public void Intersect(TimeRange t)
        {
            Begin = Math.Max(Begin, t.Begin);
            End = Math.Min(End, t.End);
        }

        public override string ToString()
        {
            DateTime bTime = new DateTime(Begin);
            DateTime eTime = new DateTime(End);
            return $"{bTime.ToString("HH:mm:ss.ffffff")} -> {eTime.ToString("HH:mm:ss.ffffff")}";
        }
        public string DebugString { get => ToString();  } 
    }
}
