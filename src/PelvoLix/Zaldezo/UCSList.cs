namespace PelvoLix.Zaldezo
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;

    /// <summary>
    /// A strongly typed collection of the drawing's named UCS objects, in name order once sorted.
    /// </summary>
    public class UCSList : ISortableList, IEnumerable<UCS>, IEnumerable, IEntityPool<UCS>, IObjectList<UCS>, IPooledList<UCS>, INamedList<UCS, UCSList>
    {
        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]

        private List<UcsName> keys;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]

        private Dictionary<ulong, UCS> ucssById;

        internal UCSList()
        {
            this.keys = new List<UcsName>();
            this.ucssById = new Dictionary<ulong, UCS>();
        }

        /// <summary>
        /// Indicates the number of items in the list.
        /// </summary>
        public int Count
        {
            
            get
            {
                return this.keys.Count;
            }
        }

        /// <summary>
        /// Gets the item at a specified 0-based index. The index follows the sorted name order.
        /// </summary>
        public UCS this[int index]
        {
            
            get
            {
                return this.keys[index].GetCharSet();
            }
        }

        public IEnumerator<UCS> GetEnumerator()
        {
            return new UCSEnumerator(this.keys);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new UCSEnumerator(this.keys);
        }

        /// <summary>
        /// The dictionary's KeyNotFoundException is translated into the library's own exception
        /// type.
        /// </summary>
        public UCS GetItemByUniqueId(ulong uniqueId)
        {
            UCS result = null;
            try
            {
                result = this.ucssById[uniqueId];
            }
            catch (KeyNotFoundException)
            {
                throw new Exceptions.KeyNotFoundException("Item not found.");
            }
            return result;
        }

        /// <summary>
        /// Fails unless exactly one UCS has the name: no match and duplicate matches each raise
        /// their own exception.
        /// </summary>
        public UCS this[string name]
        {
            
            get
            {
                UCSList itemsByName = this.GetItemsByName(name);
                switch (itemsByName.Count)
                {
                    case 0:
                        throw new Exceptions.KeyNotFoundException("Item not found.");
                    case 1:
                        return itemsByName[0];
                    default:
                        throw new Exceptions.DuplicateKeysFound("More than one item found.");
                }
            }
        }

        /// <summary>
        /// Relies on the keys being sorted with NameComparer2. BinarySearch lands on one matching
        /// entry, and the loops then widen outward to cover the whole run of equal names. A name
        /// that is not found gives an empty list.
        /// </summary>
        public UCSList GetItemsByName(string name)
        {
            var value = new UcsName(name, null);
            var num = this.keys.BinarySearch(value, new NameComparer2());
            var ucsList = new UCSList();
            IEntityPool<UCS> pool = ucsList;
            if (num >= 0)
            {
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
                    pool.AddFromPool(this.keys[k].GetCharSet());
                }
            }
            return ucsList;
        }

        /// <summary>
        /// Adds to both the key list and the id dictionary. A duplicate unique id throws from
        /// Dictionary.Add after the key has already been appended.
        /// </summary>
        void IEntityPool<UCS>.AddFromPool(UCS obj)
        {
            this.keys.Add(new UcsName(obj.Name, obj));
            this.ucssById.Add(obj.UniqueId, obj);
        }

        /// <summary>
        /// Must run before any name lookup, because the binary search assumes sorted keys.
        /// </summary>
        void ISortableList.Sort()
        {
            this.keys.Sort(new NameComparer2());
        }

        /// <summary>
        /// Enumerates the live key list, so changing the list during enumeration makes the
        /// underlying List enumerator throw.
        /// </summary>
        private sealed class UCSEnumerator : IEnumerator, IDisposable, IEnumerator<UCS>
        {
            private List<UcsName> list;

            private IEnumerator<UcsName> inner;

            public UCSEnumerator(List<UcsName> list)
            {
                this.list = list;
                inner = this.list.GetEnumerator();
            }

            public UCS Current
            {
                
                get
                {
                    UCS result = inner.Current.GetCharSet();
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
