/*
 * Declares RECT-typed collection contracts in three layers: a collection that counts, copies and
 * enumerates, the enumerator it returns, and a list that extends the collection with indexed
 * editing and search, so a list implementer must also supply every collection member.
 */
using qualelia.Client.Win32;

namespace qualelia.View.Common
{
    internal interface IRECTCollection
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }
        void CopyTo(RECT[] array, int arrayIndex);
        IRECTEnumerator GetEnumerator();
    }

    internal interface IRECTEnumerator
    {
        RECT Current { get; }
        bool MoveNext();
        void Reset();
    }

    internal interface IRECTList : IRECTCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        RECT this[int index] { get; set; }
        int Add(RECT value);
        void Clear();
        bool Contains(RECT value);
        int IndexOf(RECT value);
        void Insert(int index, RECT value);
        void Remove(RECT value);
        void RemoveAt(int index);
    }
}
