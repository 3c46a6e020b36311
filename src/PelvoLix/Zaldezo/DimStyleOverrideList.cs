using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;
using KeyNotFoundException = PelvoLix.Zaldezo.Exceptions.KeyNotFoundException;

namespace PelvoLix.Zaldezo
{
	/// <summary>A collection of DimStyleOverride objects.</summary>
	public class DimStyleOverrideList : IEntityPool<DimStyleOverride>, ISortableList, IEnumerable,
		IObjectList<DimStyleOverride>, IEnumerable<DimStyleOverride>, INamedList<DimStyleOverride, DimStyleOverrideList>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<DimStyleOverrideEntry> collectionList;

		/// <summary>
		/// This method creates a collection of DimStyleOverride items.
		/// </summary>
		internal DimStyleOverrideList()
		{
			// Overrides are kept in the order they are added until Sort runs. Duplicate names are
			// kept.
			collectionList = new List<DimStyleOverrideEntry>();
		}

		#region IEnumerable<DimStyleOverride> Members
		/// <summary>Gets the number of items in the collection.</summary>
		public int Count
		{
			get
			{
				return collectionList.Count;
			}
		}

		/// <summary>Provides access to the string contents of the collection by index.</summary>
		/// <param name="index">A valid index within the collection</param>
		public DimStyleOverride this[int index]
		{
			get
			{
				return collectionList[index].GetDimStyleOverride();
			}
		}

		void IEntityPool<DimStyleOverride>.AddFromPool(DimStyleOverride item)
		{
			// Only the name is used as the key. No unique id map is kept for overrides.
			collectionList.Add(new DimStyleOverrideEntry(item.Name, item));
		}

		void ISortableList.Sort()
		{
			// GetItemsByName relies on this sort having been done with the same comparer.
			// Otherwise BinarySearch may miss entries that are present.
			collectionList.Sort(new DimStyleOverrideEntryComparer());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new DimStyleOverrideEnumerator(collectionList);
		}

		/// <summary>Implementation of IEnumerator for DimStyleOverrideList.</summary>
		public IEnumerator<DimStyleOverride> GetEnumerator()
		{
			return new DimStyleOverrideEnumerator(collectionList);
		}
		#endregion

		/// <summary>Provides access to the items in the collection by name.</summary>
		/// <param name="name">The name of the object to look up.</param>
		/// <exception cref="KeyNotFoundException">No items could be found with the
		/// specified name.</exception>
		/// <exception cref="DuplicateKeysFound">More than one item could be found with the
		/// specified name.</exception>
		public DimStyleOverride this[string name]
		{
			get
			{
				// Exactly one match is required. An empty result throws KeyNotFoundException and
				// several matches throw DuplicateKeysFound.
				DimStyleOverrideList returnCollection = GetItemsByName(name);

				if (returnCollection.Count == 0)
					throw new KeyNotFoundException("Name not found");
				if (returnCollection.Count > 1)
					throw new DuplicateKeysFound("One or more items found with the same name");
				return returnCollection[0];
			}
		}

		/// <summary>
		/// Returns a collection of DimStyleOverride objects whose name matches the specified string.
		/// </summary>
		/// <param name="name">The string to look up.</param>
		/// <remarks>Search is not case sensitive.</remarks>
		public DimStyleOverrideList GetItemsByName(string name)
		{
			DimStyleOverrideEntry lookName =
			  new DimStyleOverrideEntry(name, null);
			// BinarySearch returns the index of any one equal entry, or a negative value when
			// nothing matches.
			int index = collectionList.BinarySearch(lookName,
			  new DimStyleOverrideEntryComparer());
			DimStyleOverrideList outputCollection = new DimStyleOverrideList();
			IEntityPool<DimStyleOverride> outputPool = outputCollection;
			if (index >= 0)
			{
				int start;
				int finish;
				// This trimmed, upper-cased form is what the neighbour scans compare against each
				// entry's key.
				string find = name.Trim().ToUpper();
				start = index - 1;
				finish = index + 1;
				for (; start >= 0; start--)
				{
					if (string.Compare(find, collectionList[start].GetKey()) != 0)
						break;
				}
				// The loop exits on the first non-match or at -1, so one is added back to point at
				// the first matching entry.
				start = start + 1;
				for (; finish < collectionList.Count; finish++)
				{
					if (string.Compare(find, collectionList[finish].GetKey()) != 0)
						break;
				}
				// The loop likewise exits one past the last match or at Count, so one is taken
				// off.
				finish = finish - 1;
				for (int pass = start; pass <= finish; pass++)
				{
					// The source entries are added in sorted order, so the result keeps that order
					// without a further sort.
					outputPool.AddFromPool(collectionList[pass].GetDimStyleOverride());
				}
			}
			return outputCollection;
		}

		private sealed class DimStyleOverrideEnumerator : IEnumerator, IDisposable, IEnumerator<DimStyleOverride>
		{
			private List<DimStyleOverrideEntry> entryList;
			private IEnumerator<DimStyleOverrideEntry> entryEnumerator;

			public DimStyleOverrideEnumerator(List<DimStyleOverrideEntry> entries)
			{
				entryList = entries;
				entryEnumerator = entryList.GetEnumerator();
			}

			public DimStyleOverride Current
			{
				get
				{
					DimStyleOverride current = entryEnumerator.Current.GetDimStyleOverride();
					return current;
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			public bool MoveNext()
			{
				return entryEnumerator.MoveNext();
			}

			public void Reset()
			{
				entryEnumerator.Reset();
			}

			public void Dispose()
			{
				entryEnumerator.Dispose();
			}
		}
	}
}
