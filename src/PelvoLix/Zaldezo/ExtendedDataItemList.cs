using System;
using System.Collections.Generic;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Holds a collection of ExtendedDataItem objects.
	/// </summary>
	public class ExtendedDataItemList : IEntityPool<ExtendedDataItem>, IObjectList<ExtendedDataItem>, IEnumerable<ExtendedDataItem>
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<ExtendedDataItem> _list;

		/// <summary>
		/// Internal so that items are only added by the file reader, through the pool interface.
		/// </summary>
		internal ExtendedDataItemList()
		{
			_list = new List<ExtendedDataItem>();
		}
        
		/// <summary>
		/// The number of items in the collection.
		/// </summary>
		public int Count
		{
			get
			{
                return _list.Count;
			}
		}

		/// <summary>
		/// Get an item from the collection.
		/// </summary>
		/// <param name="index">Index of item to retrieve.</param>
		/// <returns>An ExtendedDataItem object.</returns>
		public ExtendedDataItem this[int index]
		{
			get
			{
                return _list[index];				
			}
		}
        
		/// <summary>
		/// Explicit implementation keeps AddFromPool off the public surface, so callers cannot add
		/// items.
		/// </summary>
		void IEntityPool<ExtendedDataItem>.AddFromPool(ExtendedDataItem item)
		{
			_list.Add(item);
		}

		#region IEnumerable<ExtendedDataItem> Members

		/// <summary>
		/// Returns an enumerator, for enumerating the contents of this
		/// ExtendedDataItemList collection.
		/// </summary>
		public System.Collections.Generic.IEnumerator<ExtendedDataItem> GetEnumerator()
		{
			return new ItemEnumerator(_list);
		}

		#endregion

		#region IEnumerable Members
        
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new ItemEnumerator(_list);
		}

		#endregion

		/// <summary>
		/// Wraps the List&lt;T&gt; enumerator, so changing the list during enumeration throws, just
		/// as List&lt;T&gt; does.
		/// </summary>
		private sealed class ItemEnumerator : IEnumerator<ExtendedDataItem>
		{
			private List<ExtendedDataItem> _items;
			private IEnumerator<ExtendedDataItem> _enumerator;

			public ItemEnumerator(List<ExtendedDataItem> items)
			{
				_items = items;
				_enumerator = _items.GetEnumerator();
			}

			public ExtendedDataItem Current
			{
				get
				{
					ExtendedDataItem item = _enumerator.Current;
					return item;
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get { return Current; }
			}

			public bool MoveNext()
			{
				return _enumerator.MoveNext();
			}

			public void Reset()
			{
				_enumerator.Reset();
			}

			/// <summary>
			/// Nothing to release, because the wrapped List&lt;T&gt; enumerator holds no resources.
			/// </summary>
			void IDisposable.Dispose()
			{
			}
		}
	}

}
