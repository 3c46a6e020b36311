namespace PelvoLix.Zaldezo
{
    using PelvoLix.Zaldezo.Exceptions;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Represents an ordered collection of case-insensitive <see cref="Shapefile">Shapefile</see> objects that are identified by a Name property.
    /// </summary>
    public class ShapefileList : ISortableList, IEnumerable, IEntityPool<Shapefile>, IObjectList<Shapefile>, IEnumerable<Shapefile>, IPooledList<Shapefile>, INamedList<Shapefile, ShapefileList>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<NamedShapefile> items;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<ulong, Shapefile> itemsByUniqueId;
        internal ShapefileList()
        {
            this.items = new List<NamedShapefile>();
            this.itemsByUniqueId = new Dictionary<ulong, Shapefile>();
            return;
        }

        /// <summary>Gets the number of items in the collection.</summary>
        /// <value>The number of items in the collection.</value>
        public int Count { get { return this.items.Count; } }
        /// <summary>
        /// Retrieves a <see cref="Shapefile">Shapefile</see> at a given index.
        /// </summary>
        /// <param name="index">The index of the item to be retrieved.</param>
        /// <returns>
        /// A <see cref="Shapefile">Shapefile</see>.
        /// </returns>
        public Shapefile this[int index] { get { return this.items[index].GetShapefile(); } }
        /// <summary>
        /// Adds the item to both structures. A repeated UniqueId throws from Dictionary.Add after
        /// the list entry has already been added.
        /// </summary>
        void IEntityPool<Shapefile>.AddFromPool(Shapefile item)
        {
            NamedShapefile entityNameListItem;
            entityNameListItem = new NamedShapefile(item.Name, item);
            this.items.Add(entityNameListItem);
            this.itemsByUniqueId.Add(item.UniqueId, item);
            return;
        }

        /// <summary>
        /// Required before any lookup by name. Without it, BinarySearch on the unsorted list can
        /// miss existing names.
        /// </summary>
        void ISortableList.Sort()
        {
            this.items.Sort(new NamedShapefileComparer());
            return;
        }

        /// <summary>
        /// Retrieves an enumerator that can iterate through the items in a <see cref="Shapefile">Shapefile</see> class.
        /// </summary>
        /// <returns>
        /// Returns an enumerator that can iterate through the items in a <see cref="Shapefile">Shapefile</see> class
        /// </returns>
        public IEnumerator<Shapefile> GetEnumerator()
        {
            return new ShapefileEnumerator(this.items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ShapefileEnumerator(this.items);
        }

        /// <summary>
        /// Retrieves a single <see cref="Shapefile">Shapefile</see> with the specified UniqueID. If no match is found, a KeyNotFoundException is thrown.
        /// </summary>
        /// <param name="uniqueId">The UniqueID of the <see cref="Shapefile">Shapefile</see> to retrieve.</param>
        /// <returns>A <see cref="Shapefile">Shapefile</see>.</returns>
        public Shapefile GetItemByUniqueId(ulong uniqueId)
        {
            Shapefile shapefile = null;
            try
            {
                // The framework exception is turned into the library's own KeyNotFoundException.
                shapefile = this.itemsByUniqueId[uniqueId];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704705264));
            }
            return shapefile;
        }

        /// <summary>
        /// Retrieves a single <see cref="Shapefile">Shapefile</see> by name.
        /// </summary>
        /// <param name="name">The name of the <see cref="Shapefile">Shapefile</see> to retrieve.</param>
        /// <returns>A <see cref="Shapefile">Shapefile</see>.</returns>
        /// <exception cref="T:PelvoLix.Zaldezo.Exceptions.KeyNotFoundException">When the supplied name does not have a match.</exception>
        /// <exception cref="T:PelvoLix.Zaldezo.Exceptions.DuplicateKeysFound">When the supplied name has more than one match.</exception>
        public Shapefile this[string name]
        {
            get
            {
                ShapefileList data;
                // Throws on no match and on more than one match, so a returned value is always the
                // single match.
                data = this.GetItemsByName(name);
                if (data.Count == 0)
                {
                    throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704705264));
                }
                if (data.Count > 1)
                {
                    throw new DuplicateKeysFound(StringLookup.GetString(-704705816));
                }
                return data[0];
            }
        }

        /// <summary>
        /// Retrieves a collection of <see cref="Shapefile">Shapefile</see> objects by name. If an exact match is not found, an empty list is returned.
        /// </summary>
        /// <param name="name">The name of the <see cref="Shapefile">Shapefile</see> to retrieve.</param>
        /// <returns>A <see cref="ShapefileList"/>.</returns>
        public ShapefileList GetItemsByName(string name)
        {
            NamedShapefile entityNameListItem;
            int foundIndex;
            ShapefileList list;
            IEntityPool<Shapefile> pool;
            string normalizedName;
            int first;
            int last;
            int index;
            // The probe carries only the name. The comparer must work with a null Shapefile.
            entityNameListItem = new NamedShapefile(name, null);
            // BinarySearch can return any index inside a run of equal names. The loops below
            // extend it in both directions to cover the run.
            foundIndex = this.items.BinarySearch(entityNameListItem, new NamedShapefileComparer());
            list = new ShapefileList();
            pool = list;
            if (foundIndex >= 0)
            {
                // The search name is trimmed and upper-cased to match the stored names. A null
                // name throws here once a match has been found.
                normalizedName = name.Trim().ToUpper();
                for (first = foundIndex - 1; first >= 0; first--)
                {
                    if (string.Compare(normalizedName, this.items[first].GetName()) != 0)
                    {
                        break;
                    }
                }
                // The scan stops one step outside the run, so first is moved back in by one here
                // and last by one below.
                first++;
                for (last = foundIndex + 1; last < this.items.Count; last++)
                {
                    if (string.Compare(normalizedName, this.items[last].GetName()) != 0)
                    {
                        break;
                    }
                }
                last--;
                for (index = first; index <= last; index++)
                {
                    // The returned list shares the same Shapefile instances. It is not sorted, but
                    // its items come out in sorted order.
                    pool.AddFromPool(this.items[index].GetShapefile());
                }
            }
            return list;
        }

        private sealed class ShapefileEnumerator : IEnumerator<Shapefile>
        {
            private List<NamedShapefile> entries;
            private IEnumerator<NamedShapefile> enumerator;
            public ShapefileEnumerator(List<NamedShapefile> shapefileList) { this.entries = shapefileList; this.enumerator = this.entries.GetEnumerator(); }

            public Shapefile Current
            {
                get
                {
                    return this.enumerator.Current.GetShapefile();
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
                return this.enumerator.MoveNext();
            }

            public void Reset()
            {
                this.enumerator.Reset();
            }

            /// <summary>
            /// There is nothing to dispose, because the wrapped list enumerator holds no resources.
            /// </summary>
            public void Dispose()
            {
            }

        }
    }
}
