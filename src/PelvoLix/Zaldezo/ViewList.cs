/*
 * Keeps one drawing's views in two structures: a list of name keys for index access, enumeration
 * and name lookup, and a dictionary keyed by unique id. Views enter through the explicit
 * AddFromPool, and ISortableList.Sort orders the keys with ViewKeyComparer. Name lookup
 * binary-searches those keys and then widens to the neighbouring keys with the same name, so it
 * relies on Sort having run after the last add. The class also carries a sort key and handle
 * helpers that XOR values with masks from the drawing's core before passing them on.
 */
namespace PelvoLix.Zaldezo
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;

    public class ViewList : ISortableList, IEnumerable<View>, IEnumerable, IEntityPool<View>, IObjectList<View>, IPooledList<View>, INamedList<View, ViewList>
    {
        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private Drawing owner;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private List<ViewKey> keys;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private Dictionary<ulong, View> viewsById;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private int sortKey;

        internal ViewList(Drawing drawing)
        {
            owner = drawing;
            this.keys = new List<ViewKey>();
            this.viewsById = new Dictionary<ulong, View>();
        }

        public int Count
        {
            
            get
            {
                return this.keys.Count;
            }
        }

        public View this[int index]
        {
            
            get
            {
                return this.keys[index].GetView();
            }
        }

        public IEnumerator<View> GetEnumerator()
        {
            return new ViewEnumerator(this.keys);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ViewEnumerator(this.keys);
        }

        /// <summary>
        /// A missing id raises the library's own KeyNotFoundException instead of the framework's.
        /// </summary>
        public View GetItemByUniqueId(ulong uniqueId)
        {
            View result = null;
            try
            {
                result = this.viewsById[uniqueId];
            }
            catch (KeyNotFoundException)
            {
                throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704704199));
            }
            return result;
        }

        public View this[string name]
        {
            
            // Exactly one match returns it; no match throws not-found; two or more throw
            // DuplicateKeysFound.
            get
            {
                ViewList itemsByName = this.GetItemsByName(name);
                switch (itemsByName.Count)
                {
                    case 0:
                        throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704704199));
                    default:
                        throw new Exceptions.DuplicateKeysFound(StringLookup.GetString(-704704230));
                    case 1:
                        return itemsByName[0];
                }
            }
        }

        /// <summary>
        /// Returns a new list on the same drawing holding every key equal to the name. Example:
        /// sorted names A, B, B, B, C with the search hitting index 2 walk i down to 1 and j up to
        /// 3, so indices 1 to 3 are added. A miss gives an empty list.
        /// </summary>
        public ViewList GetItemsByName(string name)
        {
            var value = new ViewKey(name, null);
            var num = this.keys.BinarySearch(value, new ViewKeyComparer());
            var viewList = new ViewList(owner);
            IEntityPool<View> pool = viewList;
            if (num >= 0)
            {
                // Neighbours are compared against the trimmed, upper-cased name, while the binary
                // search itself uses ViewKeyComparer on the raw name.
                string key = name.Trim().ToUpper();
                int i = num - 1;
                int j = num + 1;
                while (i >= 0)
                {
                    if (string.Compare(key, this.keys[i].GetName()) != 0)
                    {
                        break;
                    }
                    i--;
                }
                i++;
                while (j < this.keys.Count)
                {
                    if (string.Compare(key, this.keys[j].GetName()) != 0)
                    {
                        break;
                    }
                    j++;
                }
                j--;
                for (int k = i; k <= j; k++)
                {
                    pool.AddFromPool(this.keys[k].GetView());
                }
            }
            return viewList;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the unique id is already present; by then
        /// the key has been added to the list, so the two structures no longer match.
        /// </summary>
        void IEntityPool<View>.AddFromPool(View obj)
        {
            this.keys.Add(new ViewKey(obj.Name, obj));
            this.viewsById.Add(obj.UniqueId, obj);
        }

        void ISortableList.Sort()
        {
            this.keys.Sort(new ViewKeyComparer());
        }

        internal void SetSortKey(int value)
        {
            this.sortKey = value;
        }

        internal int GetSortKey()
        {
            return this.sortKey;
        }

        /// <summary>
        /// With fromIndex, the id is first XORed with the mask for the object table's aut value; in
        /// both cases it is then XORed with the mask for pos and handed to avy.
        /// </summary>
        internal void WriteHandle(ulong uniqueid, int pos, bool fromIndex)
        {
            ulong a = 0uL;
            if (fromIndex)
            {
                a = MaskHandle(uniqueid, owner.GetObjectTable().aut);
            }
            else
            {
                a = uniqueid;
            }
            owner.GetCore().avy(MaskHandle(a, pos));
        }

        internal ulong GetHandleSeed()
        {
            return owner.GetCore().edn();
        }

        /// <summary>
        /// XOR with the core's mask for the position, so applying the same position twice restores
        /// the value.
        /// </summary>
        private ulong MaskHandle(ulong value, int position)
        {
            ulong dp = value;
            ulong num = owner.GetCore().GetKeyMask(position);
            dp ^= num;
            return dp;
        }

        /// <summary>
        /// A thin wrapper over the key list's enumerator that yields each key's view; changing the
        /// list during enumeration surfaces through the inner List enumerator.
        /// </summary>
        private sealed class ViewEnumerator : IEnumerator, IDisposable, IEnumerator<View>
        {
            private List<ViewKey> list;

            private IEnumerator<ViewKey> inner;

            public ViewEnumerator(List<ViewKey> list)
            {
                this.list = list;
                inner = this.list.GetEnumerator();
            }

            public View Current
            {
                
                get
                {
                    View result = inner.Current.GetView();
                    return result;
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
                return inner.MoveNext();
            }

            public void Reset()
            {
                inner.Reset();
            }

            public void Dispose()
            {
            }
        }

    }
}
