/*
 * Holds a pair of instants with begin never after end, in whatever order the constructor receives
 * them. Equality treats every empty range, one whose begin equals its end, as equal to every other
 * empty range, while ordering looks only at Begin. Intersects and Union both skip empty ranges,
 * and Union returns the default, empty value when no non-empty range is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.View.velveNor {
    /// <summary>
    /// represents a range of time along the time-span axis of an lineplot (value type)
    /// </summary>
    internal struct LineRange : IEquatable<LineRange>, IComparable<LineRange> {

        /// <summary>
        /// creates a new linerange, checking if t1 &lt; t2
        /// </summary>
        public LineRange(DateTime t1, DateTime t2) {
            // Swaps when needed, so new LineRange(10:00, 09:00) gives Begin 09:00 and End 10:00;
            // equal times give an empty range.
            if (t1 < t2) {
                this.begin = t1;
                this.end = t2;
            } else {
                this.begin = t2;
                this.end = t1;
            }
        }

        public static bool operator ==(LineRange r1, LineRange r2) {
            // Any two empty ranges are equal whatever instant they sit at; a non-empty range
            // equals another only when both Begin and End match.
            if (r1.IsEmpty())
                return r2.IsEmpty();
            else return r1.begin == r2.begin && r1.end == r2.end;
        }

        public static bool operator !=(LineRange r1, LineRange r2) {
            return !(r1 == r2);
        }

        /// <summary>
        ///implements IEquatable&lt;LineRange&gt;
        /// </summary>
        public bool Equals(LineRange other) {
            return this == other;
        }

        /// <summary>
        ///overrides <see cref="object.Equals"/>
        /// </summary>
        public override bool Equals(object obj) {
            return obj is LineRange && this == (LineRange)obj;
        }

        /// <summary>
        ///overrides <see cref="object.GetHashCode"/>
        /// </summary>
        public override int GetHashCode() {
            return (begin.GetHashCode() + end.GetHashCode()) / 2;
        }

        /// <summary>
        /// compares based on <see cref="Begin"/>
        /// </summary>
        public int CompareTo(LineRange other) {
            // End is ignored, so two ranges with the same start compare as 0 even when == says
            // they differ, and sorting orders by start only.
            return begin.CompareTo(other.begin);
        }

        /// <returns> the earliest time instance in this LineRange </returns>
        public DateTime Begin => begin;
        private DateTime begin;

        /// <returns> the latest time instance in this LineRange </returns>
        public DateTime End => end;
        private DateTime end;

        /// <returns> the time span between <see cref="Begin"/> and <see cref="End"/> </returns>
        public TimeSpan Span => end - begin;

        /// <returns> true if this LineRange is empty (Begin == End) </returns>
        public bool IsEmpty() {
            // A default LineRange has both bounds at DateTime's default value and is therefore
            // empty.
            return begin == end;
        }

        /// <returns>true if this range shares at least one time instance with the given range</returns>
        public bool Intersects(LineRange range) {
            // An empty range never intersects anything, not even a range that contains its
            // instant.
            if (this.IsEmpty() || range.IsEmpty())
                return false;
            // Both ends are inclusive, so ranges that only touch, such as 9:00-10:00 and
            // 10:00-11:00, count as intersecting.
            return range.end >= this.begin && range.begin <= this.end;
        }

        /// <summary>
        /// The union of the ranges, going from the earliest "Begin" to the lastest "End"
        /// Returns an empty LineRange if no non empty ranges were found
        /// </summary>
        public static LineRange Union(IEnumerable<LineRange> ranges) {
            // min starts at the latest possible value and max at the earliest, so the first
            // non-empty range replaces both.
            var min = DateTime.MaxValue;
            var max = DateTime.MinValue;
            if (ranges != null) {
                // A null sequence is handled like one with no ranges, and gaps are spanned: 9-10
                // and 12-13 unite to 9-13.
                foreach (var r in ranges) {
                    if (!r.IsEmpty()) {
                        if (min > r.begin)
                            min = r.begin;
                        if (max < r.end)
                            max = r.end;
                    }
                }
            }
            if (min == DateTime.MaxValue && max == DateTime.MinValue)//no non-empty ranges
                return new LineRange();//empty
            return new LineRange(min, max);
        }
    }
}
