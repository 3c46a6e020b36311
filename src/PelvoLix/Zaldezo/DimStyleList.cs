using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;
using KeyNotFoundException = PelvoLix.Zaldezo.Exceptions.KeyNotFoundException;

namespace PelvoLix.Zaldezo
{
	/// <summary>A collection of DimStyle objects.</summary>
	public class DimStyleList : IEntityPool<DimStyle>, ISortableList, IEnumerable, IObjectList<DimStyle>,
		IEnumerable<DimStyle>, IPooledList<DimStyle>, INamedList<DimStyle, DimStyleList>
	{
		#region Variable Declarations
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Drawing drawing;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<DimStyleEntry> keyList;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Dictionary<ulong, DimStyle> keyMap;
		#endregion

		/// <summary>
		/// The list starts empty. Items arrive only through AddFromPool, and the list must be
		/// sorted before name lookups.
		/// </summary>
		internal DimStyleList(Drawing uDr)
		{
			drawing = uDr;
			keyList = new List<DimStyleEntry>();
			keyMap = new Dictionary<ulong, DimStyle>();
		}

		#region IEnumerable<DimStyle> Members
		/// <summary>Gets the number of items in the collection.</summary>
		public int Count
		{
			get
			{
				return keyList.Count;
			}
		}

		/// <summary>Provides access to the items in the collection by index.</summary>
		/// <param name="index">A valid index within the collection</param>
		public DimStyle this[int index]
		{
			get
			{
				return keyList[index].GetDimStyle();
			}
		}

		void IEntityPool<DimStyle>.AddFromPool(DimStyle item)
		{
			// Names need not be unique, so several entries may share a name. The unique id is the
			// only key that must be distinct.
			keyList.Add(new DimStyleEntry(item.Name, item));
			// Dictionary.Add throws on a repeated unique id. At that point the entry has already
			// been appended to keyList, so the two stores would then disagree.
			keyMap.Add(item.UniqueId, item);
		}

		void ISortableList.Sort()
		{
			// GetItemsByName uses BinarySearch with this same comparer. That search is only
			// meaningful after this sort has run, and again after any later additions.
			keyList.Sort(new DimStyleNameComparer());
		}

		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// The enumerator walks keyList directly. Changing the list by adding or sorting while
			// enumerating makes MoveNext throw InvalidOperationException.
			return new DimStyleEnumerator(keyList);
		}

		/// <summary>Implementation of IEnumerator for DimStyleList.</summary>
		public IEnumerator<DimStyle> GetEnumerator()
		{
			return new DimStyleEnumerator(keyList);
		}
		#endregion

		/// <summary>Provides access to the items in the collection by unique id.</summary>
		/// <param name="uniqueId">The unique id of the object to look up.</param>
		/// <exception cref="KeyNotFoundException">No items could be found with the
		/// specified unique id.</exception>
		public DimStyle GetItemByUniqueId(ulong uniqueId)
		{
			DimStyle returnItem = null;
			try
			{
				// The framework exception is swapped for the library's own KeyNotFoundException,
				// so callers catch a single exception type.
				returnItem = keyMap[uniqueId];
			}
			catch (System.Collections.Generic.KeyNotFoundException)
			{
				throw new KeyNotFoundException("Unique Id not found");
			}

			return returnItem;
		}

		/// <summary>Provides access to the items in the collection by name.</summary>
		/// <param name="name">The name of the object to look up.</param>
		/// <exception cref="KeyNotFoundException">No items could be found with the
		/// specified name.</exception>
		/// <exception cref="DuplicateKeysFound">More than one item could be found with the
		/// specified name.</exception>
		public DimStyle this[string name]
		{
			get
			{
				// Exactly one match is required. None and several both throw, so a name shared by
				// more than one style cannot be read through this indexer.
				DimStyleList returnCollection = GetItemsByName(name);

				if (returnCollection.Count == 0)
					throw new KeyNotFoundException("Name not found");
				if (returnCollection.Count > 1)
					throw new DuplicateKeysFound("One or more items found with the same name");
				return returnCollection[0];
			}
		}

		/// <summary>
		/// Returns a collection of DimStyles objects whose name matches the specified string.
		/// </summary>
		/// <param name="name">The string to look up.</param>
		/// <remarks>Search is not case sensitive.</remarks>
		public DimStyleList GetItemsByName(string name)
		{
			DimStyleEntry lookName = new DimStyleEntry(name, null);
			// BinarySearch may land on any one of several equal entries. The scans below widen the
			// range to every neighbour with the same key.
			int index = keyList.BinarySearch(lookName, new DimStyleNameComparer());
			DimStyleList outputCollection = new DimStyleList(drawing);
			IEntityPool<DimStyle> outputPool = outputCollection;
			if (index >= 0)
			{
				int start;
				int finish;
				// The neighbour scans compare this trimmed, upper-cased form against the stored
				// style names with an ordinal-sensitive Compare.
				string find = name.Trim().ToUpper();
				start = index - 1;
				finish = index + 1;
				for (; start >= 0; start--)
				{
					if (string.Compare(find, keyList[start].GetStyleName()) != 0)
						break;
				}
				// The scan stops one step past the first non-match, so start is moved back onto
				// the first match. The finish adjustment below does the same.
				start = start + 1;
				for (; finish < keyList.Count; finish++)
				{
					if (string.Compare(find, keyList[finish].GetStyleName()) != 0)
						break;
				}
				finish = finish - 1;

				// The entries are copied in their sorted order, so the returned list is already
				// ordered by name. An empty result is returned when nothing matches.
				for (int pass = start; pass <= finish; pass++)
				{
					outputPool.AddFromPool(keyList[pass].GetDimStyle());
				}
			}
			return outputCollection;
		}

		internal ObjectType FilterByVersion(
			ObjectType pStatus, int recLevel, int linkType)
		{
			ObjectType retStatus;
			// Both sides are unsigned. An unmatched linkType gives a required mask of 0, which
			// nothing is less than, so pStatus is then returned unchanged.
			if (CombineMask(GetRequiredMask(), recLevel) < GetRequiredMask(linkType))
				retStatus = ObjectType.Unknown;
			else
				retStatus = pStatus;
			return retStatus;
		}

		/// <summary>
		/// This function gets the base required mask.
		/// </summary>
		private UInt64 GetRequiredMask()
		{
			UInt64 reqMask = 164146605426153346;
			return reqMask;
		}

		/// <summary>
		/// Given a link type this function returns a bit stream that indicates
		/// the required status when we encounter the specified object.
		/// A 1 bit indicates that an item is required. A 0 bit indicates that an item
		/// is not required.
		/// </summary>
		/// <param name="linkType">The object type of the object that we are linking
		/// to from DimStyle.</param>
		private UInt64 GetRequiredMask(int linkType)
		{
			UInt64 reqMask = 0;
			// Each supported link type pairs its own table's status mask with the status bit of a
			// different table entry. Any other linkType leaves the mask at 0.
			if (linkType == drawing.GetObjectTable().RegisteredApp)
			{
				reqMask = CombineMask(drawing.RegisteredApps.GetDocumentHandle(), drawing.GetObjectTable().Viewport);
			}
			else if (linkType == drawing.GetObjectTable().TextStyle)
			{
				reqMask = CombineMask(drawing.TextStyles.ReadHandleSeed(), drawing.GetObjectTable().View);
			}
			else if (linkType == drawing.GetObjectTable().Linetype)
			{
				reqMask = CombineMask(drawing.Linetypes.GetHandleSeed(), drawing.GetObjectTable().TextStyle);
			}
			else if (linkType == drawing.GetObjectTable().Layer)
			{
				reqMask = CombineMask(drawing.Layers.GetTableSeed(), drawing.GetObjectTable().Ucs);
			}
			else if (linkType == drawing.GetObjectTable().View)
			{
				reqMask = CombineMask(drawing.Views.GetHandleSeed(), drawing.GetObjectTable().Layer);
			}
			else if (linkType == drawing.GetObjectTable().Block)
			{
				reqMask = CombineMask(drawing.Blocks.GetNextHandle(), drawing.GetObjectTable().Linetype);
			}
			return reqMask;
		}


		private UInt64 CombineMask(ulong maskIn, int flagCode)
		{
			UInt64 tMask = maskIn;

			UInt64 xFlag = drawing.GetCore().GetKeyMask(flagCode);
			// XOR toggles the status bit rather than setting it. Combining twice with the same
			// flagCode restores the original mask.
			tMask ^= xFlag;
			return tMask;
		}

		private sealed class DimStyleEnumerator : IEnumerator, IDisposable, IEnumerator<DimStyle>
		{
			private List<DimStyleEntry> entryList;
			private IEnumerator<DimStyleEntry> entryEnumerator;

			public DimStyleEnumerator(List<DimStyleEntry> entries)
			{
				entryList = entries;
				entryEnumerator = entryList.GetEnumerator();
			}

			public DimStyle Current
			{
				get
				{
					// Each entry is unwrapped to its DimStyle, so callers never see the entry
					// type.
					DimStyle current = entryEnumerator.Current.GetDimStyle();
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
