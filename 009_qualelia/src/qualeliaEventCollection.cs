/*
 * Stores qualeliaEvent items in a growable array, keeping the live count apart from the array
 * length. A version counter goes up on each change so that enumerators can detect edits. Two
 * nested wrappers derive from the class but keep no storage of their own. The synchronized wrapper
 * locks on the wrapped collection's SyncRoot around each forwarded call. The read-only wrapper
 * forwards reads and throws NotSupportedException on every write. The explicit IList members cast
 * object arguments to qualeliaEvent and call the typed members, and ITypedList lets data-bound
 * grids find the columns.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
namespace qualelia {
	/// <summary>
	/// A strongly-typed collection of <see cref="qualeliaEvent"/> objects.
	/// </summary>
	[Serializable()]
	public class qualeliaEventCollection : IList, ICloneable, ITypedList {
		#region Private Member Variables
		/// <summary>
		/// Default capacity when created using the constructor qualeliaEventCollection()
		/// </summary>
		const int DEFAULT_CAPACITY = 16;
		/// <summary>
		/// Internal array of elements
		/// </summary>
		qualeliaEvent[] m_array;
		/// <summary>
		/// Counter for number of elements currently in the collection.
		/// </summary>
		int m_count;
		/// <summary>
		/// version of collection when enumerating
		/// </summary>
		[NonSerialized]
		int m_version;
		#endregion
		#region static members
		/// to support synchronization, this method is used.  It returns a
		/// synchronized (thread-safe) wrapper for the qualeliaEventCollection
		public static qualeliaEventCollection Synchronized(qualeliaEventCollection list) {
			// A null list is rejected here, before the wrapper constructor reads list.SyncRoot.
			if (list == null)
				throw new System.ArgumentNullException("list");
			// The wrapper refers to the same data as list, so a change made through either is seen
			// in both; only calls made through the wrapper take the lock.
			return new SyncibaEventCollection(list);
		}
		/// SyncibaEventCollection
		///<summary>
		/// A Synchronized (thread-safe) wrapper class for the qualeliaEventCollection collection.
		///</summary>
		class SyncibaEventCollection : qualeliaEventCollection
		{
			/// <summary>
			/// All data lives here. The wrapper's own inherited m_array stays null because the Tag
			/// constructor is used, so every member reached through the wrapper has to be
			/// overridden to forward to this collection.
			/// </summary>
			qualeliaEventCollection m_collection;
			/// <summary>
			/// Taken once at construction and used for every lock; other code can lock the
			/// wrapper's SyncRoot to make several calls one atomic step.
			/// </summary>
			object	m_root;
			
			internal SyncibaEventCollection(qualeliaEventCollection list) : base(qualeliaEventCollection.Tag.Default) {
				m_root = list.SyncRoot;
				m_collection = list;
			}
			#region CopyTo
			public override void CopyTo(qualeliaEvent[] array) {
				// The lock keeps another caller of the wrapper from adding or removing between the
				// size check and the copy inside the wrapped CopyTo.
				lock(m_root) {
					m_collection.CopyTo(array);
				}
			}
			public override void CopyTo(qualeliaEvent[] array, int start) {
				lock(m_root) {
					m_collection.CopyTo(array,start);
				}
			}
			#endregion
			// count
			public override int Count 
			  { get { lock(m_root) { return m_collection.Count; }  } }
			// synchronized
			public override bool IsSynchronized 
			  { get { return true; }  }
			/// <summary>
			/// The SyncRoot object for this Collection.  Note that this is
			/// NOT a synchronized wrapper.
			/// </summary>
			public override object SyncRoot 
			  { get { return m_root; }  }
			/// <summary>
			/// Gets or sets the element at the specified index.  
			/// This is a synchronized wrapper.
			/// </summary>
			public override qualeliaEvent this[int i] {
				get {
					lock(m_root) {
						return m_collection[i];
					}
				}
				set {
					lock(m_root) {
						m_collection[i] = value;
					}
				}
			}
			#region Add
			public override int Add(qualeliaEvent x) {
				// Add may replace the wrapped array when it grows, so it runs under the same lock
				// as the readers that index into that array.
				lock(m_root) {
					return m_collection.Add(x);
				}
			}
			#endregion
			#region Clear
			public override void Clear() {
				lock(m_root) {
					m_collection.Clear();
				}
			}
			#endregion
			#region Contains
			public override bool Contains(qualeliaEvent x) {
				// The lock covers the whole linear scan, so no element can be inserted or removed
				// through the wrapper in the middle of a search.
				lock(m_root) 
					return m_collection.Contains(x);
			}
			#endregion
			#region IndexOf
			public override int IndexOf(qualeliaEvent x) {
				lock(m_root) 
					return m_collection.IndexOf(x);
			}
			#endregion			
			#region Insert
			public override void Insert(int pos, qualeliaEvent x) {
				lock(m_root) 
					m_collection.Insert(pos,x);
			}
			#endregion
			#region Remove
			public override void Remove(qualeliaEvent x) {
				lock(m_root) 
					m_collection.Remove(x);
			}
			#endregion
			#region RemoveAt
			public override void RemoveAt(int pos) {
				lock(m_root) 
					m_collection.RemoveAt(pos);
			}
			#endregion
			#region Fixed Size
			public override bool IsFixedSize {
				// Read without the lock because both the plain collection and the read-only
				// wrapper return constants here.
				get {return m_collection.IsFixedSize; }
			}
			#endregion
			#region IsReadOnly
			public override bool IsReadOnly {
				get { return m_collection.IsReadOnly; }
			}
			#endregion
			#region GetEnumerator
			// IEnumerable
			public override IibaEventCollectionEnumerator GetEnumerator() {
				// Only the creation of the enumerator is locked. The enumerator then reads the
				// wrapped collection directly, so a caller iterating across threads must hold
				// SyncRoot for the whole loop.
				lock(m_root)
					return m_collection.GetEnumerator();
			}
			#endregion
			#region Helper Functions
			// expand the capacity to allow more elements to be stored
			public override int Capacity {
				get { lock(m_root) return m_collection.Capacity;}
				// The setter replaces the wrapped array, so it must not overlap any other call
				// made through the wrapper.
				set { lock(m_root) { m_collection.Capacity = value;} }
			}
			// Copy elements from a collection at the end of this one
			public override int AddRange(qualeliaEventCollection x){
				// The whole append is one locked step, so other callers of the wrapper see either
				// none of the new items or all of them.
				lock(m_root) 
					return m_collection.AddRange(x);
			}
			public override int AddRange(qualeliaEvent[] x) {
				lock(m_root) 
					return m_collection.AddRange(x);
			}
			#endregion			
		}
		/// <summary>
		/// Creates a readonly version of the <see cref="qualeliaEventCollection"/>
		/// </summary>
		/// <param name="list">Collection to create readonly wrapper for</param>
		/// <returns>A readonly version of the collection</returns>
		public static qualeliaEventCollection ReadOnly(qualeliaEventCollection list) {
			if (list == null)
				throw new System.ArgumentNullException("list");
			// The wrapper keeps a reference to list, not a copy, so later changes made to list
			// directly show through it.
			return new ReadOnlyibaEventCollection(list);
		}
		/// ReadOnlyibaEventCollection
		///<summary>
		/// An internal class used to wrap a collection to make it ReadOnly
		///</summary>
		class ReadOnlyibaEventCollection : qualeliaEventCollection
		{
			qualeliaEventCollection	m_collection;
			/// <summary>
			/// The Tag constructor leaves m_array null; every member of this wrapper forwards to
			/// m_collection instead.
			/// </summary>
			internal ReadOnlyibaEventCollection(qualeliaEventCollection list) : base(qualeliaEventCollection.Tag.Default) {
				m_collection = list;
			}
			#region CopyTo
			public override void CopyTo(qualeliaEvent[] array) {
				m_collection.CopyTo(array);
			}
			public override void CopyTo(qualeliaEvent[] array, int start) {
				m_collection.CopyTo(array,start);
			}
			#endregion
			// count
			public override int Count { get { return m_collection.Count; } }
			// synchronized
			public override bool IsSynchronized { get { return m_collection.IsSynchronized; } }   
			/// <summary>
			/// The SyncRoot object for this Collection.  Note that this is
			/// NOT a synchronized wrapper.
			/// </summary>
			public override object SyncRoot 
			  { get { return m_collection.SyncRoot; }  }
			/// <summary>
			/// Gets or sets the element at the specified index.  
			/// This is a read-only wrapper.  Attempts to modify will throw an exception.
			/// </summary>
			public override qualeliaEvent this[int i] {
				// Reads pass straight through to the wrapped collection. Every member that writes
				// throws NotSupportedException.
				get { return m_collection[i]; }
				set { throw new System.NotSupportedException("This is a Read Only Collection and can not be modified"); }
			}
			#region Add
			public override int Add(qualeliaEvent x) {
				throw new System.NotSupportedException("This is a Read Only Collection and can not be modified");
			}
			#endregion
			#region Clear
			public override void Clear() {
				throw new System.NotSupportedException("This is a Read Only Collection and can not be modified");
			}
			#endregion
			public override bool Contains(qualeliaEvent x) {
				return m_collection.Contains(x);
			}
			public override int IndexOf(qualeliaEvent x) {
				return m_collection.IndexOf(x);
			}
			public override void Insert(int pos, qualeliaEvent x) {
				throw new System.NotSupportedException("This is a Read Only Collection and can not be modified");
			}
			public override void Remove(qualeliaEvent x) {
				throw new System.NotSupportedException("This is a Read Only Collection and can not be modified");
			}
			public override void RemoveAt(int pos) {
				throw new System.NotSupportedException("This is a Read Only Collection and can not be modified");
			}
			public override bool IsFixedSize{
				// This is true whatever the wrapped collection reports, because no member of this
				// wrapper can change the count.
				get {return true;}
			}
			public override bool IsReadOnly{
				get {return true;}
			}
			// IEnumerable
			public override IibaEventCollectionEnumerator GetEnumerator() {
				// The enumerator belongs to the wrapped collection, so a change made to it
				// directly still makes MoveNext throw.
				return m_collection.GetEnumerator();
			}
			#region Helper Functions
			// expand the capacity to allow more elements to be stored
			public override int Capacity {
				get { return m_collection.Capacity; }
				set { throw new System.NotSupportedException("This is a Read Only Collection and can not be modified"); }
			}
			// Copy elements from a collection at the end of this one
			public override int AddRange(qualeliaEventCollection x){
				throw new System.NotSupportedException("This is a Read Only Collection and can not be modified");
			}
			public override int AddRange(qualeliaEvent[] x){
				throw new System.NotSupportedException("This is a Read Only Collection and can not be modified");
			}
			#endregion
		}
		#endregion
		#region Constructors
		/// Default ctor
		/// <summary>
		/// Default Constructor.  
		/// Initializes a new instance of the qualeliaEventCollection class that is empty and has the default initial capacity.
		/// </summary>
		public qualeliaEventCollection()
		  { m_array = new qualeliaEvent[DEFAULT_CAPACITY]; }
		/// Create with initial capacity
		/// <summary>
		/// Initializes a new instance of the qualeliaEventCollection class that is empty and has the specified initial capacity.
		/// </summary>
		/// <param name="capacity">
		/// The number of elements that the new array can initially store.
		/// </param>
		public qualeliaEventCollection(int capacity)
		  { m_array = new qualeliaEvent[capacity]; }
		/// Copy ctor
		/// <summary>
		/// Initializes a new instance of the qualeliaEventCollection class 
		/// that contains elements copied from the specified qualeliaEventCollection. 
		/// The new qualeliaEventCollection will have an initial capacity equal to the Count of the 
		//// specified qualeliaEventCollection.
		/// </summary>
		/// <param name="c">The qualeliaEventCollection whose elements are copied to the new collection.</param>
		public qualeliaEventCollection(qualeliaEventCollection c)
		  { m_array = new qualeliaEvent[c.Count]; AddRange(c); }
		/// Create from array
		/// <summary>
		/// Initializes a new instance of the qualeliaEventCollection class 
		/// that contains elements copied from the specified array. 
		/// The new qualeliaEventCollection will have an initial capacity equal 
		/// to the size of the specified array.
		/// </summary>
		/// <param name="a">The array whose elements are copied to the new list.</param>
		public qualeliaEventCollection(qualeliaEvent[] a)
		  { m_array = new qualeliaEvent[a.Length]; AddRange(a); }
		/// Protected enum used to prevent accidental calling of this constructor with an int type
		protected enum Tag 
		{ 
			/// Default type
			Default 
		}
		/// Null ctor
		/// <summary>
		/// Protected constructor for use with Synchronized and ReadOnly methods so that the default empty array is not created.
		/// </summary>
		protected qualeliaEventCollection(Tag t) 
		  { m_array = null; }
		#endregion
		#region Count
		/// <summary>
		/// Gets the number of elements actually contained in the qualeliaEventCollection.
		/// </summary>
		public virtual int Count 
		  { get { return m_count; } }
		#endregion
		#region CopyTo
		/// <summary>
		/// Copies the entire qualeliaEventCollection to a one-dimensional qualeliaEvent array.
		/// </summary>
		/// <param name="array">
		/// The one-dimensional qualeliaEvent array to copy to.
		/// </param>
		public virtual void CopyTo(qualeliaEvent[] array) 
		  { this.CopyTo(array,0); }
		/// <summary>
		/// Copies the entire qualeliaEventCollection to a one-dimensional qualeliaEvent array, 
		/// starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional qualeliaEvent array to copy to</param>
		/// <param name="start">The zero-based index in <c>array</c> at which copying begins.</param>
		public virtual void CopyTo(qualeliaEvent[] array,int start) {
			// GetUpperBound(0)+1 is the target length, so the check requires room for m_count
			// items from start. Example: length 10, start 7, 4 items gives 4 > 3, which throws. A
			// negative start passes this check and is rejected by Array.Copy.
			if (m_count > array.GetUpperBound(0) + 1 - start) 
				throw new System.ArgumentException("Destination array was not long enough.");
			// Only the first m_count slots are copied; the spare capacity after them is never
			// exposed.
			System.Array.Copy(m_array, 0, array, start, m_count);
		}
		#endregion
		#region Synchronized
		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
		/// <returns>true if access to the ICollection is synchronized (thread-safe); otherwise, false.</returns>
		public virtual bool IsSynchronized 
		  { get { return m_array.IsSynchronized; } }
		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public virtual object SyncRoot 
		  { get { return this; } }
		#endregion
		#region this
		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		public virtual qualeliaEvent this[int index] {
			get  {
				// ValidateIndex checks against m_count, not against the array length, so slots in
				// the spare capacity can't be read or written.
				ValidateIndex(index); // throws
				return m_array[index]; 
			}
			set  { 
				ValidateIndex(index); // throws
				// Setting an element counts as a change, so an open enumerator throws on its next
				// MoveNext.
				++m_version; 
				m_array[index] = value; 
			}
		}
		#endregion
		#region Add
		/// <summary>
		/// Adds an object to the end of the qualeliaEventCollection.
		/// </summary>
		/// <param name="item">The qualeliaEvent to be added to the end of the qualeliaEventCollection.</param>
		/// <returns>The index at which the value has been added.</returns>
		public virtual int Add(qualeliaEvent item) {
			// The array grows only when every slot is full. EnsureCapacity then at least doubles
			// it, for example from 16 full slots to 32, so a run of Adds copies the array only
			// occasionally.
			if(m_count == m_array.Length)
			  EnsureCapacity(m_count + 1);
			m_array[m_count] = item;
			m_version++;
			// The post-increment returns the slot just filled, which is the index IList.Add must
			// return, and then raises the count.
			return m_count++;         
		}
		#endregion
		#region Clear
		/// <summary>
		/// Removes all elements from the qualeliaEventCollection.
		/// </summary>
		public virtual void Clear() {
			++m_version;	
			// A fresh array of default size replaces the old one rather than wiping it. After
			// Clear the capacity is back to 16 and the old array is no longer referenced by the
			// collection.
			m_array = new qualeliaEvent[DEFAULT_CAPACITY];
			m_count = 0;
		}
		#endregion
		#region Clone
		/// <summary>
		/// Creates a shallow copy of the qualeliaEventCollection.
		/// </summary>
		/// <returns>A new qualeliaEventCollection with a shallow copy of the collection data.</returns>
		public virtual object Clone() {
			// The clone's array is sized exactly to m_count, so a clone of an empty collection
			// starts with a zero-length array. Its first Add then grows it to DEFAULT_CAPACITY
			// through EnsureCapacity, because the length is 0.
			qualeliaEventCollection newColl;
			lock(SyncRoot) {
				int count = Count;
				newColl = new qualeliaEventCollection(count);
				CopyTo(newColl.m_array, 0);
				newColl.m_count = count;
			}
			// This only sets where the clone's own counter starts; enumerators compare against the
			// version of the collection that created them.
			newColl.m_version = m_version;
			return newColl;
		}
		#endregion
		#region Contains
		/// <summary>
		/// Determines whether a given qualeliaEvent is in the qualeliaEventCollection.
		/// </summary>
		/// <param name="item">The qualeliaEvent to check for.</param>
		/// <returns>true if the qualeliaEvent is found in the qualeliaEventCollection; otherwise, false.</returns>
		public virtual bool Contains(qualeliaEvent item) {
			// A linear scan with Equals on each stored element, so the cost grows with Count and
			// matching follows the element type's equality.
			for(int i=0; i != m_count; ++i)
				if(object.Equals(m_array[i], item))
					return true;
			return false;
		}
		#endregion
		#region IndexOf
		/// <summary>
		/// Returns the zero-based index of the first occurrence of an qualeliaEvent 
		/// in the qualeliaEventCollection or in a portion of it.
		/// </summary>
		/// <param name="item">The qualeliaEvent to locate in the qualeliaEventCollection.</param>
		/// <returns>
		/// The zero-based index of the first occurrence of item within the entire qualeliaEventCollection, 
		/// if found; otherwise, –1.
		/// </returns>
		public virtual int IndexOf(qualeliaEvent item) {
			// The same scan as Contains, stopping at the first match, so with duplicates the index
			// of the earliest copy is returned.
			for(int i=0; i != m_count; ++i)
				if(object.Equals(m_array[i], item))
					return i;
			return -1;
		}
		#endregion
		#region Insert
		/// <summary>
		/// Inserts an element into the qualeliaEventCollection at the specified index
		/// </summary>
		/// <param name="index">The zero-based index at which the new element should be inserted.</param>
		/// <param name="item">The qualeliaEvent to insert.</param>
		public virtual void Insert(int index, qualeliaEvent item) {
			// Passing true allows index == m_count, which appends at the end. Example: with 3
			// items, indexes 0 to 3 are accepted and 4 throws.
			ValidateIndex(index,true); // throws
			// Growing before the shift ensures the slot at m_count exists for the element pushed
			// off the end.
			if(m_count == m_array.Length)
			  EnsureCapacity(m_count + 1);
			if(index < m_count) {
				// Moves items index..m_count-1 one slot to the right; Array.Copy handles the
				// overlapping ranges. Example: 3 items, insert at 1, so 2 items move from slot 1
				// to slot 2.
				System.Array.Copy(m_array, index, m_array, index + 1 , m_count - index);
			}
			m_array[index] = item;
			m_count++;
			m_version++;
		}
		#endregion
		#region Remove
		/// <summary>
		/// Removes the first occurrence of a specific qualeliaEvent from the qualeliaEventCollection.
		/// </summary>
		/// <param name="item">The qualeliaEvent to remove from the qualeliaEventCollection.</param>
		/// <exception cref="System.ArgumentException">item not found in the collection</exception>
		public virtual void Remove(qualeliaEvent item) {
			// Only the first equal element is removed; further copies of the item stay in the
			// list.
			int i = IndexOf(item);
			// A missing item is reported as an error, not ignored.
			if(i < 0) 
			  throw new System.ArgumentException("Cannot remove the specified item because it was not found in the specified Collection.");
			++m_version;
			RemoveAt(i);
		}
		#endregion
		#region RemoveAt
		/// <summary>
		/// Removes the element at the specified index of the qualeliaEventCollection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public virtual void RemoveAt(int index) {
			// The index must be below m_count, so RemoveAt on an empty collection always throws.
			ValidateIndex(index); // throws
			// The count is lowered first, so m_count then names the last used slot, which the
			// shift vacates. Example: 5 items, remove at 1; m_count becomes 4, items 2..4 move to
			// 1..3, and slot 4 is cleared below.
			m_count--;
			if(index < m_count) {
				System.Array.Copy(m_array, index + 1, m_array, index, m_count - index);
			}
			// We can't set the deleted entry equal to null, because it might be a value type.
			// Instead, we'll create an empty single-element array of the right type and copy it 
			// over the entry we want to erase.
			qualeliaEvent[] temp = new qualeliaEvent[1];
			// Overwriting the vacated slot with a default value means the collection no longer
			// holds the removed element there.
			System.Array.Copy(temp, 0, m_array, m_count, 1);
			m_version++;
		}
		#endregion
		#region Fixed Size
		/// <summary>
		/// Gets a value indicating whether the collection has a fixed size.
		/// </summary>
		public virtual bool IsFixedSize
		  { get { return false; } }
		#endregion
		#region IsReadOnly
		/// <summary>
		/// Gets a value indicating whether the IList is read-only.
		/// </summary>
		public virtual bool IsReadOnly
		  { get { return false; } }
		#endregion
		#region GetEnumerator
		// Enumerator
		/// <summary>
		/// Returns an enumerator that can iterate through the qualeliaEventCollection.
		/// </summary>
		/// <returns>An IibaEventCollectionEnumerator for the entire qualeliaEventCollection.</returns>
		public virtual IibaEventCollectionEnumerator GetEnumerator() 
		  { return new Enumerator(this); }
		/// <summary>
		/// Type-safe enumerator
		/// </summary>
		public interface IibaEventCollectionEnumerator {
			/// <summary>
			/// Gets the current element in the collection.
			/// </summary>
			qualeliaEvent Current { get; }
			/// <summary>
			/// Advances the enumerator to the next element in the collection.
			/// </summary>
			/// <returns>
			/// true if the enumerator was successfully advanced to the next element; 
			/// false if the enumerator has passed the end of the collection.
			/// </returns>
			/// <exception cref="System.InvalidOperationException">
			/// The collection was modified after the enumerator was created.
			/// </exception>
			bool MoveNext();
			/// <summary>
			/// Sets the enumerator to its initial position, which is before the first element in the collection.
			/// </summary>
			void Reset();
		}
		// Inner class implements IEnumerator interface:
		private class Enumerator :  System.Collections.IEnumerator, IibaEventCollectionEnumerator {
			qualeliaEventCollection	m_collection;
			int           m_index;
			int           m_version;
			/// <summary>
			/// Initialize 
			/// </summary>
			internal Enumerator(qualeliaEventCollection tc) {
				m_collection = tc;
				// Starting at -1 means Current is not valid until the first MoveNext.
				m_index			= -1;
				// A snapshot of the collection's version. Any later Add, Insert, Remove, RemoveAt,
				// Clear, AddRange or indexer set changes the collection's version and no longer
				// matches it.
				m_version		= tc.m_version;
			}
			/// <summary>
			/// Gets the current element in the collection.
			/// </summary>
			public qualeliaEvent Current {
				// Current goes through the indexer, so reading it before the first MoveNext or
				// after the last element throws ArgumentOutOfRangeException instead of returning a
				// stale slot.
				get { return m_collection[m_index]; }
			}
			/// <summary>
			/// Advances the enumerator to the next element in the collection.
			/// </summary>
			/// <returns>
			/// true if the enumerator was successfully advanced to the next element; 
			/// false if the enumerator has passed the end of the collection.
			/// </returns>
			/// <exception cref="System.InvalidOperationException">
			/// The collection was modified after the enumerator was created.
			/// </exception>
			public bool MoveNext() {
				// The version is checked before advancing, so a change is reported on the next
				// step even when the loop has reached the end.
				if (m_version != m_collection.m_version)
					throw new System.InvalidOperationException("Collection was modified; enumeration operation may not execute.");
				++m_index;
				// Count is read again on each call. Reset rewinds only the index and keeps the old
				// version snapshot.
				return (m_index < m_collection.Count) ? true : false;
			}
			/// <summary>
			/// Sets the enumerator to its initial position, which is before the first element in the collection.
			/// </summary>
			public void Reset()
			  { m_index = -1; }

			#region IEnumerator Members

			object IEnumerator.Current
			{
				// The untyped Current forwards to the typed one, so foreach over the non-generic
				// interface gets the same checks.
				get { return Current; }
			}

			#endregion
		}
		#endregion
		#region Helper functions
		/// <summary>
		/// Allows getting and setting the total number of elements the internal array can hold.
		/// </summary>
		public virtual int Capacity  {
			// The array length is always at least Count, because the setter never goes below
			// m_count.
			get { return m_array.Length; }
			set  {
				// Requests below Count are raised to Count, so shrinking never drops elements.
				// Example: 10 items, value 4, capacity becomes 10.
				if(value < m_count)
					value = m_count;
				if(value != m_array.Length) {
					// A value of 0 can only reach here when the collection is empty. It allocates
					// DEFAULT_CAPACITY slots instead of a zero-length array, so trimming an empty
					// collection with a larger array leaves 16 slots.
					if(value > 0) {
						qualeliaEvent[] temp = new qualeliaEvent[value];
						// Only the used slots are copied into the new array.
						System.Array.Copy(m_array,temp,m_count);
						m_array = temp;
					}
					else 
					  m_array = new qualeliaEvent[DEFAULT_CAPACITY];
				}
			}
		}
		#endregion
		#region AddRange
		/// <summary>
		/// Adds the elements of another qualeliaEventCollection to the current qualeliaEventCollection.
		/// </summary>
		/// <param name="x">The qualeliaEventCollection whose elements should be added to the end of the current qualeliaEventCollection.</param>
		/// <returns>The new <see cref="qualeliaEventCollection.Count">Count</see> of the qualeliaEventCollection.</returns>
		public virtual int AddRange(qualeliaEventCollection x) {
			// The >= also grows the array when the new items would fill it exactly, and
			// EnsureCapacity turns that into at least a doubling. Example: 10 of 16 used plus 6
			// new gives 32.
			int xCount = x.Count;
			if(m_count + xCount >= m_array.Length) 
			  EnsureCapacity(m_count + xCount);
			// Copies through x's CopyTo, which copies only x's used slots, so x's spare
			// slots are never taken.
			x.CopyTo(m_array, m_count);
			m_count += xCount;	
			m_version++;
			return m_count;
		}
		/// <summary>
		/// Adds the elements of a qualeliaEvent array to the current qualeliaEventCollection.
		/// </summary>
		/// <param name="x">The qualeliaEvent array whose elements should be added to the end of the qualeliaEventCollection.</param>
		/// <returns>The new <see cref="qualeliaEventCollection.Count">Count</see> of the qualeliaEventCollection.</returns>
		public virtual int AddRange(qualeliaEvent[] x) {
			// Same growth rule as the collection overload, counted by x.Length; every slot of x is
			// appended, including default entries.
			if(m_count + x.Length >= m_array.Length) 
			  EnsureCapacity(m_count + x.Length);
			System.Array.Copy(x,0,m_array,m_count,x.Length);
			m_count += x.Length;	
			m_version++;
			return m_count;
		}
		#endregion
		#region TrimToSize
		/// <summary>
		/// Sets the capacity to the actual number of elements.
		/// </summary>
		public virtual void TrimToSize()
		  { this.Capacity = m_count; } 
		#endregion
		#region private functions
		/// Validate an index - throw an exception if it is invalid
		private void ValidateIndex(int i) 
		  { ValidateIndex(i,false); }
		private void ValidateIndex(int i,bool allowEqualEnd) {
			// With allowEqualEnd the valid range is 0..m_count, which Insert needs in order to
			// append; otherwise it is 0..m_count-1, an empty range when the collection is empty.
			int max = (allowEqualEnd) ? (m_count) : (m_count-1);
			if (i < 0 || i > max)
				throw new System.ArgumentOutOfRangeException("Index was out of range.  Must be non-negative and less than the size of the collection.",i,"Specified argument was out of the range of valid values.");
		}
		#region Ensure capacity
		/// Expands the capacity of the array.
		private void EnsureCapacity(int min) {
			// Doubles the length, or starts at DEFAULT_CAPACITY when the array is empty; if that
			// is still below min, min is used. Example: length 16 and min 40, so 32 is too small
			// and 40 is taken.
			int newCapacity = ((m_array.Length == 0) ? DEFAULT_CAPACITY : m_array.Length * 2);
			if(newCapacity < min)
			  newCapacity = min;
			// The Capacity setter does the reallocation and copies the used slots.
			this.Capacity = newCapacity;
		}
		#endregion
		#endregion
		#region Explicit implementations
		// ---------- Explicit Interface Implementations: ----------
		// ICollection
		void System.Collections.ICollection.CopyTo(System.Array array, int start)
		  { CopyTo((qualeliaEvent[])array,start); }
		// IList
			object System.Collections.IList.this[int i] {
			get { return this[i];  }
			// The cast throws InvalidCastException for an object of another type, so untyped
			// callers such as binding code can't store foreign objects.
			set { this[i] = (qualeliaEvent)value;  }
		}
		int System.Collections.IList.Add(object x)
		  { return Add((qualeliaEvent)x); }

		bool System.Collections.IList.Contains(object x)
		  { return Contains((qualeliaEvent)x); }

		int System.Collections.IList.IndexOf(object x)
		  { return IndexOf((qualeliaEvent)x); }

		void System.Collections.IList.Insert(int pos, object x)
		  { Insert(pos,(qualeliaEvent)x); }

		void System.Collections.IList.Remove(object x)
		  { Remove((qualeliaEvent)x); }

		void System.Collections.IList.RemoveAt(int pos)
		  { RemoveAt(pos); }
		// IEnumerable
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		  { return (System.Collections.IEnumerator)(this.GetEnumerator()); }

		#region ITypedList Members

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			// Nested list accessors are not supported; a grid asking for a child list's properties
			// gets null.
			if (listAccessors != null)
				return null;

			// The properties come from the element type, not from stored items, so grid columns
			// are known even while the collection is empty.
			return TypeDescriptor.GetProperties(typeof(qualeliaEvent));
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			if (listAccessors != null)
				return null;

			return "qualeliaEventCollection";
		}

		#endregion
		#endregion
	}
}
