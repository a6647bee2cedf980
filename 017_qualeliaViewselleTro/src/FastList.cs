/*
 * Array-backed list that only appends, clears, indexes and copies out. Items occupy
 * data[0..count). When an add would pass the array length, the array is doubled. Clear only resets
 * count, so later adds reuse the same array.
 */
using System;

namespace qualelia.View.selleTro
{
    /// <summary>
    /// A simple growable list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class FastList<T>
    {
        /// <summary>
        /// Number of items added since construction or the last Clear; it is never more than
        /// data.Length.
        /// </summary>
        int count;
        T[] data;


        /// <summary>
        /// Initializes a new instance of the <see cref="FastList&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="initialCapacity">The initial capacity.</param>
        public FastList(int initialCapacity)
        {
            count = 0;
            data = new T[initialCapacity];
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// Doubles the capacity.
        /// </summary>
        void DoubleCapacity()
        {
            // Math.Max keeps a zero-length array growing: capacity 0 becomes 1, then 2, 4 and so
            // on.
            T[] buffer = new T[Math.Max(1, data.Length * 2)];
            data.CopyTo(buffer, 0);
            data = buffer;
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="p">The item.</param>
        public void Add(T p)
        {
            if (count + 1 > data.Length)
                DoubleCapacity();
            data[count++] = p;
        }

        /// <summary>
        /// Adds the specified items.
        /// </summary>
        /// <param name="p1">The p1.</param>
        /// <param name="p2">The p2.</param>
        public void Add(T p1, T p2)
        {
            // This is a loop rather than one check, because a single doubling may be too small:
            // with capacity 0 and two items, 0 goes to 1, then to 2.
            while (count + 2 > data.Length)
                DoubleCapacity();
            data[count++] = p1;
            data[count++] = p2;
        }

        /// <summary>
        /// Adds the specified items.
        /// </summary>
        /// <param name="p1">The p1.</param>
        /// <param name="p2">The p2.</param>
        /// <param name="p3">The p3.</param>
        public void Add(T p1, T p2, T p3)
        {
            while (count + 3 > data.Length)
                DoubleCapacity();
            data[count++] = p1;
            data[count++] = p2;
            data[count++] = p3;
        }

        /// <summary>
        /// Adds the specified items.
        /// </summary>
        /// <param name="p1">The p1.</param>
        /// <param name="p2">The p2.</param>
        /// <param name="p3">The p3.</param>
        /// <param name="p4">The p4.</param>
        public void Add(T p1, T p2, T p3, T p4)
        {
            while (count + 4 > data.Length)
                DoubleCapacity();
            data[count++] = p1;
            data[count++] = p2;
            data[count++] = p3;
            data[count++] = p4;
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // The array and the items in it are kept; only count goes back to zero, so they are
            // overwritten by later adds.
            count = 0;
        }

        /// <summary>
        /// Returns the items as an array.
        /// </summary>
        /// <returns></returns>
        public T[] ToArray()
        {
            // Copies only the first count items, so the result has exactly Count elements and is
            // separate from the backing array.
            T[] buffer = new T[count];
            Array.Copy(data, 0, buffer, 0, count);
            return buffer;
        }

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        /// <value></value>
        public T this[int i]
        {
            // Reads the backing array directly; only indexes below Count hold added items, and an
            // index past the array length throws.
            get { return data[i]; }
        }
    }
}
