/*
 * Keeps the most recent items in a fixed-size array and overwrites the oldest once full. Add moves
 * a write position that wraps to zero, and count grows until it reaches the capacity. The indexer,
 * the forward enumerator and Reverse all work out where the oldest item is from these two values,
 * so both must be updated together.
 */
using System;
using System.Collections.Generic;

namespace qualelia.View.Common
{
    class SimpleRingBuffer<T> : System.Collections.Generic.IEnumerable<T>
    {
        protected T[] buffer;
        protected int writeIndex;
        protected int count;

        public SimpleRingBuffer(int size)
        {
            buffer = new T[size];
            writeIndex = 0;
            count = 0;
        }

        public int Count { get { return count; } }

        public void Add(T item)
        {
            buffer[writeIndex++] = item;
            if (writeIndex >= buffer.Length)
                writeIndex = 0;
            if (count < buffer.Length) count++;
        }

        public void Clear()
        {
            // Only the counters reset; old elements stay in the array until they are overwritten.
            writeIndex = 0;
            count = 0;
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= count)
                    throw new ArgumentOutOfRangeException("index");
                // Index 0 is always the oldest item. When full, writeIndex is the oldest slot;
                // when not full, writeIndex equals count, so the modulo gives index itself.
                // Example: capacity 4 after adding a to e holds [e,b,c,d] with writeIndex 1, so
                // index 0 reads slot 1, b.
                int readIndex = (writeIndex + index) % count;
                return buffer[readIndex];
            }
        }
        #region IEnumerable Members

        public IEnumerator<T> GetEnumerator()
        {
            if (count != 0)
            {
                int readIndex = 0;
                // Yields oldest to newest: from slot 0 when not full, otherwise from writeIndex
                // round the ring until it is back at writeIndex.
                if (count == buffer.Length)
                    readIndex = writeIndex;
                do
                {
                    yield return buffer[readIndex];
                    readIndex++;
                    if (readIndex >= buffer.Length)
                        readIndex = 0;
                } while (readIndex != writeIndex);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        public IEnumerable<T> Reverse
        {
            get
            {
                if (count != 0)
                {
                    int readIndex = count - 1;
                    // Starts at the newest item, the slot before writeIndex, wrapping to the last
                    // slot. When not full, count - 1 is already the newest. The walk stops when it
                    // wraps back to its start.
                    if (count == buffer.Length)
                        readIndex = (writeIndex == 0) ? (count - 1) : (writeIndex - 1);
                    int endIndex = readIndex;
                    do
                    {
                        yield return buffer[readIndex];
                        readIndex--;
                        if (readIndex < 0)
                            readIndex = count - 1;
                    } while (readIndex != endIndex);
                }
            }
        }

        public SimpleRingBuffer<T> Clone()
        {
            return new SimpleRingBuffer<T>(this);
        }

        protected SimpleRingBuffer(SimpleRingBuffer<T> org)
        {
            buffer = new T[org.buffer.Length];
            // Array.Copy copies element values, so reference-type items are shared by the clone
            // and the original.
            Array.Copy(org.buffer, buffer, buffer.Length);
            writeIndex = org.writeIndex;
            count = org.count;
        }
    }
}
