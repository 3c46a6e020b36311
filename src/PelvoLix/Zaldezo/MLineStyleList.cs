/*
 * Collection of multiline styles indexed two ways. namedItems holds name/style pairs for binary
 * search, and itemsByHandle maps uniqueId to style. AddFromPool feeds both, first namedItems and
 * then the dictionary, so a duplicate uniqueId throws from Dictionary.Add after the name entry was
 * already added. Name lookups use BinarySearch, so Sort must have run since the last addition.
 * Integer indexing and enumeration follow namedItems order. ResolveType compares values masked by
 * Scramble to decide whether a type is kept.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
	public class MLineStyleList : ISortableList, System.Collections.IEnumerable, IEntityPool<MLineStyle>, IObjectList<MLineStyle>, IEnumerable<MLineStyle>, IPooledList<MLineStyle>, INamedList<MLineStyle, MLineStyleList>
	{
		// Private fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Drawing                   drawing;  // Back pointer to Drawing object
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<NamedLineStyle>                   namedItems;  // List with name keys
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Dictionary<ulong, MLineStyle>           itemsByHandle;  // Dictionary with handle keys


		internal MLineStyleList(Drawing dr)
		{
		// Back pointer
			drawing = dr;

		// Lists
			namedItems = new List<NamedLineStyle>();
			itemsByHandle = new Dictionary<ulong, MLineStyle>();
		}


	// Public properties
		public int Count
		{
			get {return(namedItems.Count);}
		}


		public MLineStyle this[int index]
		{
			get {return(namedItems[index].GetLineStyle());}
		}


	// IEntityPool methods
		void IEntityPool<MLineStyle>.AddFromPool(MLineStyle item)
		{
		// Name dictionary
			namedItems.Add(new NamedLineStyle(item.Name, item));

		// Handle dictionary
			itemsByHandle.Add(item.UniqueId, item);
		}


		/// <summary>
		/// Reorders only namedItems, which changes integer indexing and enumeration order; handle
		/// lookups are unaffected.
		/// </summary>
		void ISortableList.Sort()
		{
		// Sort the named array list
			namedItems.Sort(new NameComparer());
		}


	// IEnumerable methods
		public IEnumerator<MLineStyle> GetEnumerator()
		{
			return(new MLineStyleList.Enumerator(namedItems));
		}


		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return(new MLineStyleList.Enumerator(namedItems));
		}


		private sealed class Enumerator : System.Collections.IEnumerator, IDisposable, IEnumerator<MLineStyle>
		{
		// Private fields
			private List<NamedLineStyle>    list;  // _list
			private IEnumerator<NamedLineStyle>     inner;  // _ie


			public Enumerator(List<NamedLineStyle> list)
			{
				this.list = list;
				inner = (IEnumerator<NamedLineStyle>)this.list.GetEnumerator();
			}


		// Public properties
			public MLineStyle Current
			{
				get
				{
					MLineStyle v = inner.Current.GetLineStyle();
					return(v);
				}
			}


			object System.Collections.IEnumerator.Current
			{
				get {return(Current);}
			}


		// Public methods
			public bool MoveNext()
			{
				return(inner.MoveNext());
			}


			public void Reset()
			{
				inner.Reset();
			}


			public void Dispose()
			{
			}
		}


	// INamedList methods //
		// By handle //
		public MLineStyle GetItemByUniqueId(ulong uniqueId)
		{
		// Initialize
			MLineStyle item = null;

			// A missing handle turns the framework KeyNotFoundException into the library's own
			// KeyNotFoundException.
			try
			{
				item = itemsByHandle[uniqueId];
			}
			catch (System.Collections.Generic.KeyNotFoundException)
			{
				throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException(StringLookup.GetString(-704706023));
			}

			return(item);
		}


		// By name //
		public MLineStyle this[string name]
		{
			// Succeeds only for exactly one match: none throws KeyNotFoundException, two or more
			// throw DuplicateKeysFound.
			get
			{
			// Get list
				MLineStyleList items = GetItemsByName(name);

			// Error checking
				if (items.Count == 0)
				{
					throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException(StringLookup.GetString(-704706023));
				}

				if (items.Count > 1)
				{
					throw new PelvoLix.Zaldezo.Exceptions.DuplicateKeysFound(StringLookup.GetString(-704705552));
				}

			// Success, return the item
				return(items[0]);
			}
		}


		public MLineStyleList GetItemsByName(string name)
		{
		// Find key in array list
			NamedLineStyle key = new NamedLineStyle(name, null);
			// On duplicate names, BinarySearch may land on any one of them, so the code below
			// walks both ways to collect the whole run. A negative index skips the walk and
			// returns an empty list.
			int index = namedItems.BinarySearch(key, new NameComparer());

		// Create list
			MLineStyleList result = new MLineStyleList(drawing);
			// The result is filled through its pool interface, so it gets its own name and handle
			// indexes. Its items are added in the already sorted order.
			IEntityPool<MLineStyle> added = result;

		// Walk duplicates
			if (index >= 0)
			{
			// Initialize
				int j;
				int k;
				// Neighbours are compared with string.Compare, which is case-sensitive, so a
				// neighbour extends the run only if its GetName value equals this trimmed,
				// upper-cased form.
				string normName = name.Trim().ToUpper();

			// Walk backwards
				j = index - 1;

				// Example: matches at 3, 4 and 5 with index 4. The backward loop stops at k = 2,
				// so j = 3; the forward loop stops at k = 6, which is decremented to 5; items 3 to
				// 5 are added.
				for (k = j; k >= 0; k--)
				{
					if (string.Compare(normName, namedItems[k].GetName()) != 0)
					{
						break;
					}
				}

				j = k + 1;

			// Walk forwards
				k = index + 1;

				for (; k < namedItems.Count; k++)
				{
					if (string.Compare(normName, namedItems[k].GetName()) != 0)
					{
						break;
					}
				}

				k--;

			// Add to list
				for (int i = j; i <= k; i++)
				{
					added.AddFromPool(namedItems[i].GetLineStyle());
				}
			}

			return(result);
		}


	// Internal methods
		internal ObjectType ResolveType(ObjectType value, int protpointer, int objhandle)
		{
		// Initialize
			ObjectType result;

		// Check test
			if (Scramble(GetSeed(), protpointer) < GetTableKey(objhandle))
			{
				// Unknown replaces the given type when Scramble(GetSeed(), protpointer) is less
				// than GetTableKey(objhandle); an equal or greater value keeps value.
				result = ObjectType.Unknown;
			}
			else
			{
				result = value;
			}

			return(result);
		}


		private ulong GetSeed()
		{
			return(378352331189915781uL);
		}


		/// <summary>
		/// handle is checked against six object-table fields in turn, and the first match wins.
		/// With no match the key stays 0, and since no ulong is below 0, ResolveType then returns
		/// value unchanged.
		/// </summary>
		private ulong GetTableKey(int handle)
		{
			ulong n = 0uL;

			if (handle == drawing.GetObjectTable().aul)
			{
				n = Scramble(drawing.RegisteredApps.GetDocumentHandle(), drawing.GetObjectTable().aut);
			}
			else
			if (handle == drawing.GetObjectTable().aum)
			{
				n = Scramble(drawing.TextStyles.ReadHandleSeed(), drawing.GetObjectTable().aup);
			}
			else
			if (handle == drawing.GetObjectTable().aun)
			{
				n = Scramble(drawing.Linetypes.GetHandleSeed(), drawing.GetObjectTable().aum);
			}
			else
			if (handle == drawing.GetObjectTable().auo)
			{
				n = Scramble(drawing.Layers.GetTableSeed(), drawing.GetObjectTable().aur);
			}
			else
			if (handle == drawing.GetObjectTable().aup)
			{
				n = Scramble(drawing.Views.GetHandleSeed(), drawing.GetObjectTable().auo);
			}
			else
			if (handle == drawing.GetObjectTable().auq)
			{
				n = Scramble(drawing.Blocks.GetNextHandle(), drawing.GetObjectTable().aun);
			}

			return(n);
		}


		/// <summary>
		/// A plain XOR with a mask taken from the core, so applying it twice with the same bit
		/// gives back n.
		/// </summary>
		private ulong Scramble(ulong n, int bit)
		{
			ulong result = n;
			ulong mask = drawing.GetCore().GetKeyMask(bit);
			result = (result ^ mask);
			return(result);
		}
	}
}
