/*
 * Keeps values in a backing array that doubles whenever an add would overflow it, with a separate
 * count of the slots in use. Each Add overload grows the array first and then writes, Clear only
 * resets the count, and ToArray copies out just the used part.
 */
using System;
using System.Collections.Generic;

namespace qualelia.Utility
{
    /// <summary>
    /// fast growing list without constant throwing away lists
    /// like arraylist but without the boxing step and is more efficient
    /// </summary>
    internal class FastList<T>
    {
        int count;
        T[] data;

        public FastList(int initialCapacity)
        {
            count = 0;
            data = new T[initialCapacity];
        }

        public int Count
        {
            get
            {
                return count;
            }
        }

        void DoubleCapacity()
        {
            // Math.Max keeps a zero initial capacity from staying zero, so growth goes 0, 1, 2, 4.
            T[] newData = new T[Math.Max(1, data.Length*2)];
            data.CopyTo(newData, 0);
            data = newData;
        }

        public void Add(T p)
        {
            while (count + 1 > data.Length)
                DoubleCapacity();
            data[count++] = p;
        }

        public void Add(T p1, T p2)
        {
            while (count + 2 > data.Length)
                DoubleCapacity();
            data[count++] = p1;
            data[count++] = p2;
        }

        public void Add(T p1, T p2, T p3)
        {
            // A loop is needed because one doubling may not be enough: with capacity 1 and count
            // 1, adding three needs 4 slots, so the array goes 1, 2, 4.
            while (count + 3 > data.Length)
                DoubleCapacity();
            data[count++] = p1;
            data[count++] = p2;
            data[count++] = p3;
        }

        public void Add(T p1, T p2, T p3, T p4)
        {
            while (count + 4 > data.Length)
                DoubleCapacity();
            data[count++] = p1;
            data[count++] = p2;
            data[count++] = p3;
            data[count++] = p4;
        }

        public void Clear()
        {
            // Capacity is kept, and later adds overwrite the old slots.
            count = 0;
        }

        public T[] ToArray()
        {
            // Only the first count elements are copied, so the result's length equals Count.
            T[] retval = new T[count];
            System.Array.Copy(data, 0, retval, 0, count);
            return retval;
        }

        public T this[int i]
        {
            get { return data[i]; }
        }

    }
}
