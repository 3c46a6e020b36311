/*
 * Keeps a drawing's groups in a list of GroupEntry name/group pairs and in a dictionary keyed by
 * unique ID, both filled through AddFromPool. ID lookups use the dictionary. Name lookups
 * binary-search the list with NameComparer4, so ISortableList.Sort must have run after the last
 * add for name results to be right. Name lookups return a new GroupList bound to the same drawing.
 * ResolveObjectType compares keys built by XOR-ing values from several drawing tables with masks
 * taken from the drawing's core.
 */
using System;
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// A collection of named groups of entities.
	/// </summary>
	public class GroupList : ISortableList, IEntityPool<Group>, IObjectList<Group>, IEnumerable<Group>, IPooledList<Group>, INamedList<Group, GroupList>
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Drawing _pDwg;

		/// <summary>
		/// Entries stay in insertion order until Sort runs. After that, indexes used with this[int]
		/// refer to the sorted order.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<GroupEntry> _list;

		/// <summary>
		/// Dictionary.Add throws if two groups share a UniqueId, so IDs must be distinct within one
		/// list.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Dictionary<ulong, Group> _dictByUniqueId;

        internal GroupList(Drawing parentDrawing)
		{
			_pDwg = parentDrawing;
			_list = new List<GroupEntry>();
            _dictByUniqueId = new Dictionary<ulong, Group>();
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
		/// <returns>An Group object.</returns>
		public Group this[int index]
		{
			get
			{
                return _list[index].GetGroup();
			}
		}

		void IEntityPool<Group>.AddFromPool(Group Group)
		{
			// Both collections are updated on each add, which keeps Count and ID lookup in step.
			_list.Add(new GroupEntry(Group.Name, Group));
            _dictByUniqueId.Add(Group.UniqueId, Group);
		}

		void ISortableList.Sort()
		{
			// This uses the same comparer that GetItemsByName passes to BinarySearch.
			_list.Sort(new NameComparer4());
		}

		#region IEnumerable<Group> Members

		/// <summary>
		/// Returns an enumerator, for enumerating the contents of this
		/// GroupList collection.
		/// </summary>
		public IEnumerator<Group> GetEnumerator()
		{
			return new GroupEnumerator(_list);
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new GroupEnumerator(_list);
		}

		#endregion

        /// <summary>
        /// Returns a Group from the collection using the given unique ID.
        /// </summary>
        /// <param name="uniqueId">The unique ID of the Group.</param>
        /// <returns>An Group object.</returns>
        public Group GetItemByUniqueId(ulong uniqueId)
        {
            Group Group = null;

            // Get Group, deal with exception in that case.
            try
            {
                // The framework's KeyNotFoundException is turned into the library's own exception
                // type.
                Group = _dictByUniqueId[uniqueId];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException("No Group exists in Drawing with that unique ID.");
            }

            return Group;
        }

        /// <summary>
        /// Returns an Group from the collection using the given name. An exception
        /// is thrown if no Group is found.
        /// The search is not case-sensitive.
        /// </summary>
        /// <param name="name">The Group's name.</param>
        public Group this[string name]
        {
            get
            {
                // This goes through GetItemsByName, so the same sort precondition applies.
                GroupList Groups = GetItemsByName(name);

                // No match throws the library KeyNotFoundException, and more than one match throws
                // DuplicateKeysFound. The indexer therefore returns only a uniquely named group.
                if (Groups.Count == 0)
                {
                    throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException("No Group exists in Drawing with that unique ID.");
                }

                if (Groups.Count > 1)
                {
                    throw new DuplicateKeysFound("More than one Group was found with the given name.");
                }

                return Groups[0];
            }

        }

        /// <summary>
        /// Returns a collection of Group objects where the name matches the
        /// given name. The search is not case-sensitive.
        /// </summary>
        /// <param name="name">The Group's name.</param>
        public GroupList GetItemsByName(string name)
        {
            // The probe entry carries only the name, with a null group, for the comparer.
            GroupEntry FindObject = new GroupEntry(name, null);
            // With duplicate names, BinarySearch may land on any one of the matching entries, not
            // the first. The loops below widen the range both ways from there.
            int found = _list.BinarySearch(
                FindObject, new NameComparer4());
            GroupList VBList = new GroupList(_pDwg);
            IEntityPool<Group> iVBList = VBList;

            if (found >= 0)
            {
                int i, j;
                string sNameUpper;

                // The trimmed, upper-cased name is compared with string.Compare against each
                // entry's GetKey value. Neighbours count as matches only when GetKey returns that
                // same form.
                sNameUpper = name.Trim().ToUpper();

                // Each loop stops one past the last match, so i++ and j-- step back onto it. For
                // example, found = 5 with matches at 4, 5 and 6 ends with i = 4 and j = 6.
                i = found - 1;
                j = found + 1;

                for (; i >= 0; i--)
                {
                    if (string.Compare(sNameUpper, _list[i].GetKey()) != 0) { break; }
                }
                i++;

                for (; j < _list.Count; j++)
                {
                    if (string.Compare(sNameUpper, _list[j].GetKey()) != 0) { break; }
                }
                j--;

                // Matches go through the new list's own AddFromPool, so each one is also entered
                // in that list's ID dictionary.
                for (int k = i; k <= j; k++)
                {
                    iVBList.AddFromPool(_list[k].GetGroup());
                }
            }

            return VBList;
        }

        /// <summary>
        /// Returns Unknown when the key built from the seed and ApplyTo is less than the key for
        /// origOwner; otherwise it returns ObjType unchanged.
        /// </summary>
        internal ObjectType ResolveObjectType(ObjectType ObjType, int ApplyTo, int origOwner)
        {
            ObjectType rtVal;
            if (CalcKey(GetSeedKey(), ApplyTo) < CalcKey(origOwner))
            {
                rtVal = ObjectType.Unknown;
            }
            else
            {
                rtVal = ObjType;
            }
            return rtVal;
        }

        private ulong GetSeedKey() { return 451255462605034374ul; }
        
		private ulong CalcKey(int handleType)
        {
            ulong key = 0;

            // Each of the six handle kinds pairs a different table's value with a mask. A
            // handleType that matches none gives key 0. If two of these handles are equal, the
            // first matching branch wins.
            if (handleType == _pDwg.GetObjectTable().InsertHandle)
            {
                key = CalcKey(_pDwg.RegisteredApps.GetDocumentHandle(), _pDwg.GetObjectTable().RegAppHandle);
            }
            else if (handleType == _pDwg.GetObjectTable().TextStyleHandle)
            {
                key = CalcKey(_pDwg.TextStyles.ReadHandleSeed(), _pDwg.GetObjectTable().BlockHandle);
            }
            else if (handleType == _pDwg.GetObjectTable().LayerHandle)
            {
                key = CalcKey(_pDwg.Linetypes.GetHandleSeed(), _pDwg.GetObjectTable().TextStyleHandle);
            }
            else if (handleType == _pDwg.GetObjectTable().ViewHandle)
            {
                key = CalcKey(_pDwg.Layers.GetTableSeed(), _pDwg.GetObjectTable().VPortHandle);
            }
            else if (handleType == _pDwg.GetObjectTable().BlockHandle)
            {
                key = CalcKey(_pDwg.Views.GetHandleSeed(), _pDwg.GetObjectTable().ViewHandle);
            }
            else if (handleType == _pDwg.GetObjectTable().LinetypeHandle)
            {
                key = CalcKey(_pDwg.Blocks.GetNextHandle(), _pDwg.GetObjectTable().LayerHandle);
            }

            return key;
        }

        /// <summary>
        /// The result is firstHandle XOR the mask from GetKeyMask for handleType. Because XOR is
        /// its own inverse, applying the same mask twice gives firstHandle back.
        /// </summary>
        private ulong CalcKey(ulong firstHandle, int handleType)
        {
            ulong key = firstHandle;
            ulong mask = _pDwg.GetCore().GetKeyMask(handleType);
            key ^= mask;
            return key;
        }

		/// <summary>
		/// Walks the entries in their current list order and yields each entry's group. Like any
		/// List enumerator, it fails if the list is changed during enumeration.
		/// </summary>
		private sealed class GroupEnumerator : IEnumerator<Group>
		{
			private List<GroupEntry> _entries;
			private IEnumerator<GroupEntry> _enumerator;

			public GroupEnumerator(List<GroupEntry> entries)
			{
				_entries = entries;
				_enumerator = _entries.GetEnumerator();
			}

			public Group Current
			{
				get
				{
					// GetGroup is called on every access to Current; the result is not cached.
					Group group = _enumerator.Current.GetGroup();
					return group;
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

			void IDisposable.Dispose()
			{
			}
		}
	}

}
