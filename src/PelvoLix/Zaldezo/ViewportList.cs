/*
 * Holds a set of Viewport objects and indexes them two ways: a list of name entries, which Sort
 * orders by name, and a dictionary keyed by UniqueId. Items enter only through the explicit
 * IEntityPool AddFromPool, which appends without sorting. Name lookups binary-search the list, so
 * they depend on Sort having run after the last addition. The int indexer and the enumerator
 * follow the list's current order.
 */
namespace PelvoLix.Zaldezo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;

    public class ViewportList : ISortableList, IEnumerable, IEntityPool<Viewport>, IObjectList<Viewport>, IEnumerable<Viewport>, IPooledList<Viewport>, INamedList<Viewport, ViewportList>
    {
        /// <summary>
        /// Holds entries in insertion order until Sort runs. GetItemsByName binary-searches it, so
        /// it must be sorted by ViewportNameComparer first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<ViewportEntry> currentViewportList;
        /// <summary>
        /// Dictionary.Add throws ArgumentException when two viewports share a UniqueId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<ulong, Viewport> viewportsById;
        /// <summary>
        /// Stored and returned through SetLookupIndex and GetLookupIndex; no other code here reads
        /// it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int lookupIndex;

        internal ViewportList()
        {
            this.currentViewportList = new List<ViewportEntry>();
            this.viewportsById = new Dictionary<ulong, Viewport>();
        }

        public int Count
        {
            get
            {
                return this.currentViewportList.Count;
            }
        }

        public Viewport this[int index]
        {
            get
            {
                return this.currentViewportList[index].GetViewport();
            }
        }

        /// <summary>
        /// Appends to the list without re-sorting, so after a batch of additions Sort is needed
        /// before any lookup by name.
        /// </summary>
        void IEntityPool<Viewport>.AddFromPool(Viewport item)
        {
            this.currentViewportList.Add(new ViewportEntry(item.Name, item));
            this.viewportsById.Add(item.UniqueId, item);
        }

        void ISortableList.Sort()
        {
            this.currentViewportList.Sort(new ViewportNameComparer());
        }

        public IEnumerator<Viewport> GetEnumerator()
        {
            return new Enumerator(this.currentViewportList);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this.currentViewportList);
        }

        /// <summary>
        /// Converts the dictionary's KeyNotFoundException into the library's own
        /// Exceptions.KeyNotFoundException for an unknown id.
        /// </summary>
        public Viewport GetItemByUniqueId(ulong uniqueId)
        {
            Viewport viewport = null;
            try
            {
                viewport = this.viewportsById[uniqueId];
            }
            catch (KeyNotFoundException)
            {
                throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704705891));
            }
            return viewport;
        }

        /// <summary>
        /// Succeeds only when exactly one entry matches: none throws KeyNotFoundException, and two
        /// or more throw DuplicateKeysFound.
        /// </summary>
        public Viewport this[string name]
        {
            get
            {
                ViewportList itemsByName = this.GetItemsByName(name);
                if (itemsByName.Count == 0)
                {
                    throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704705891));
                }
                if (itemsByName.Count > 1)
                {
                    throw new Exceptions.DuplicateKeysFound(StringLookup.GetString(-704705926));
                }
                return itemsByName[0];
            }
        }

        /// <summary>
        /// Returns a new list holding the run of entries whose names equal the search name, and an
        /// empty list when BinarySearch finds no match. For example, if entries 3, 4 and 5 match
        /// and BinarySearch returns 4, the scans stop at 2 and 6 and then step back to 3 and 5, so
        /// viewports 3 to 5 are added in order.
        /// </summary>
        public ViewportList GetItemsByName(string name)
        {
            ViewportEntry searchItem = new ViewportEntry(name, null);
            int index = this.currentViewportList.BinarySearch(searchItem, new ViewportNameComparer());
            ViewportList viewportList = new ViewportList();
            IEntityPool<Viewport> nlist = viewportList;
            if (index >= 0)
            {
                int num2;
                int num3;
                // The neighbour scans compare this trimmed, upper-cased key with each entry's
                // stored name using string.Compare. The entry BinarySearch found is included
                // without that comparison.
                string str = name.Trim().ToUpper();
                num2 = index - 1;
                num3 = index + 1;
                for (; num2 >= 0; num2--)
                {
                    if (string.Compare(str, this.currentViewportList[num2].GetViewportName()) != 0)
                    {
                        break;
                    }
                }
                // The backward loop stops on the first mismatch or at -1, so stepping forward once
                // gives the first index in the run.
                num2++;
                for (; num3 < this.currentViewportList.Count; num3++)
                {
                    if (string.Compare(str, this.currentViewportList[num3].GetViewportName()) != 0)
                    {
                        break;
                    }
                }
                // The forward loop stops one past the run, so stepping back once gives the last
                // index in the run.
                num3--;
                for (int i = num2; i <= num3; i++)
                {
                    nlist.AddFromPool(this.currentViewportList[i].GetViewport());
                }
            }
            return viewportList;
        }

        internal void SetLookupIndex(int index)
        {
            this.lookupIndex = index;
        }

        internal int GetLookupIndex()
        {
            return this.lookupIndex;
        }

        /// <summary>
        /// Wraps the list's own enumerator and returns each entry's Viewport. Adding to or sorting
        /// the list during an enumeration makes the next MoveNext throw InvalidOperationException.
        /// </summary>
        private sealed class Enumerator : IEnumerator, IDisposable, IEnumerator<Viewport>
        {
            private List<ViewportEntry> entries;
            private IEnumerator<ViewportEntry> entryEnumerator;

            public Enumerator(List<ViewportEntry> viewports)
            {
                this.entries = viewports;
                this.entryEnumerator = this.entries.GetEnumerator();
            }

            public Viewport Current
            {
                get
                {
                    Viewport item = this.entryEnumerator.Current.GetViewport();
                    return item;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            public bool MoveNext()
            {
                return this.entryEnumerator.MoveNext();
            }

            public void Reset()
            {
                this.entryEnumerator.Reset();
            }

            public void Dispose()
            {
            }
        }
    }
}
