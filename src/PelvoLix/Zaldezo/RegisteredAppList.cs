namespace PelvoLix.Zaldezo
{
    using PelvoLix.Zaldezo.Exceptions;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Represents an ordered collection of case-insensitive <see cref="T:RegisteredApp">RegisteredApp</see> objects that are identified by a Name property.
    /// </summary>
    public class RegisteredAppList : ISortableList, IEnumerable, IEntityPool<RegisteredApp>, IObjectList<RegisteredApp>, IEnumerable<RegisteredApp>, IPooledList<RegisteredApp>, INamedList<RegisteredApp, RegisteredAppList>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Drawing drawing;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<RegisteredAppEntry> items;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<ulong, RegisteredApp> itemsByUniqueId;
        internal RegisteredAppList(Drawing drawing)
        {
            this.drawing = drawing;
            this.items = new List<RegisteredAppEntry>();
            this.itemsByUniqueId = new Dictionary<ulong, RegisteredApp>();
            return;
        }

        /// <summary>Gets the number of items in the collection.</summary>
        /// <value>The number of items in the collection.</value>
        public int Count { get { return this.items.Count; } }
        /// <summary>
        /// Retrieves a <see cref="T:RegisteredApp">RegisteredApp</see> at a given index.
        /// </summary>
        /// <param name="index">The index of the item to be retrieved.</param>
        /// <returns>
        /// A <see cref="T:RegisteredApp">RegisteredApp</see>.
        /// </returns>
        public RegisteredApp this[int index] { get { return this.items[index].GetApp(); } }
        /// <summary>
        /// Adds an item to both the list and the id index. A duplicate UniqueId makes
        /// Dictionary.Add throw, and the list entry is already added when that happens. New items
        /// are unsorted until Sort is called.
        /// </summary>
        void IEntityPool<RegisteredApp>.AddFromPool(RegisteredApp item)
        {
            RegisteredAppEntry entityNameListItem;
            entityNameListItem = new RegisteredAppEntry(item.Name, item);
            this.items.Add(entityNameListItem);
            this.itemsByUniqueId.Add(item.UniqueId, item);
            return;
        }

        /// <summary>
        /// Must be called before GetItemsByName. BinarySearch on an unsorted list gives undefined
        /// results.
        /// </summary>
        void ISortableList.Sort()
        {
            this.items.Sort(new NameComparer3());
            return;
        }

        /// <summary>
        /// Retrieves an enumerator that can iterate through the items in a <see cref="T:RegisteredApp">RegisteredApp</see> class.
        /// </summary>
        /// <returns>
        /// Returns an enumerator that can iterate through the items in a <see cref="T:RegisteredApp">RegisteredApp</see> class
        /// </returns>
        public IEnumerator<RegisteredApp> GetEnumerator()
        {
            // The enumerator walks the live list in its current order. It returns items sorted
            // only after Sort has run.
            return new RegisteredAppEnumerator(this.items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new RegisteredAppEnumerator(this.items);
        }

        /// <summary>
        /// Retrieves a single <see cref="T:RegisteredApp">RegisteredApp</see> with the specified UniqueID. If no match is found, a KeyNotFoundException is thrown.
        /// </summary>
        /// <param name="uniqueId">The UniqueID of the <see cref="T:RegisteredApp">RegisteredApp</see> to retrieve.</param>
        /// <returns>A <see cref="T:RegisteredApp">RegisteredApp</see>.</returns>
        public RegisteredApp GetItemByUniqueId(ulong uniqueId)
        {
            RegisteredApp registedApp = null;
            try
            {
                // A missing id is turned into the library's own KeyNotFoundException, so callers
                // catch one exception type.
                registedApp = this.itemsByUniqueId[uniqueId];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704700574));
            }
            return registedApp;
        }

        /// <summary>
        /// Retrieves a single <see cref="T:RegisteredApp">RegisteredApp</see> by name.
        /// </summary>
        /// <param name="name">The name of the <see cref="T:RegisteredApp">RegisteredApp</see> to retrieve.</param>
        /// <returns>A <see cref="T:RegisteredApp">RegisteredApp</see>.</returns>
        /// <exception cref="T:PelvoLix.Zaldezo.Exceptions.KeyNotFoundException">When the supplied name does not have a match.</exception>
        /// <exception cref="T:PelvoLix.Zaldezo.Exceptions.DuplicateKeysFound">When the supplied name has more than one match.</exception>
        public RegisteredApp this[string name]
        {
            get
            {
                RegisteredAppList data;
                // Both the empty and the duplicate case throw, so this indexer returns only when
                // the name matches exactly one item.
                data = this.GetItemsByName(name);
                if (data.Count == 0)
                {
                    throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704700574));
                }
                if (data.Count > 1)
                {
                    throw new DuplicateKeysFound(StringLookup.GetString(-704700618));
                }
                return data[0];
            }
        }
        /// <summary>
        /// Retrieves a collection of <see cref="T:RegisteredApp">RegisteredApp</see> objects by name. If an exact match is not found, an empty list is returned.
        /// </summary>
        /// <param name="name">The name of the <see cref="T:RegisteredApp">RegisteredApp</see> to retrieve.</param>
        /// <returns>A <see cref="T:RegisteredAppList"/>.</returns>
        public RegisteredAppList GetItemsByName(string name)
        {
            RegisteredAppEntry entityNameListItem;
            int foundIndex;
            RegisteredAppList list;
            IEntityPool<RegisteredApp> pool;
            string normalizedName;
            int first;
            int last;
            int index;
            // A probe entry with a null app is used only for comparison. The comparer therefore
            // must not touch the app.
            entityNameListItem = new RegisteredAppEntry(name, null);
            // BinarySearch may land on any one of several equal names. The loops below widen the
            // match to the full run of equal names.
            foundIndex = this.items.BinarySearch(entityNameListItem, new NameComparer3());
            list = new RegisteredAppList(this.drawing);
            pool = list;
            if (foundIndex >= 0)
            {
                // The name is normalised the same way as the stored entries: trimmed and
                // upper-cased. A null name throws here, but only after the search has found a
                // match.
                normalizedName = name.Trim().ToUpper();
                for (first = foundIndex - 1; first >= 0; first--)
                {
                    if (string.Compare(normalizedName, this.items[first].GetNormalizedName()) != 0)
                    {
                        break;
                    }
                }
                // The loop stops one step past the run, so one is added back to reach the first
                // match. Likewise one is subtracted from last below. For example, with a match at
                // 5 and equal names at 3 to 6, the loops stop at 2 and 7, giving first = 3 and
                // last = 6.
                first++;
                for (last = foundIndex + 1; last < items.Count; last++)
                {
                    if (string.Compare(normalizedName, items[last].GetNormalizedName()) != 0)
                    {
                        break;
                    }
                }
                last--;
                for (index = first; index <= last; index++)
                {
                    // The result is a new list over the same RegisteredApp instances. The items
                    // are not copied, and the new list was never sorted, although its items are
                    // already in order.
                    pool.AddFromPool(this.items[index].GetApp());
                }
            }
            return list;
        }
        internal ObjectType ResolveObjectType(ObjectType objectType, int index, int codeValue)
        {
            ObjectType objectType_new;
            if (ApplyKey(GetSeed(), index) < GetTableValue(codeValue))
            {
                objectType_new = ObjectType.Unknown;
            }
            else
            {
                objectType_new = objectType;
            }
            return objectType_new;
        }
        internal void WriteUniqueIdHandle(ulong offset, int index, bool flag)
        {
            ulong value;
            if (flag == true)
            {
                value = ApplyKey(offset, this.drawing.GetObjectTable().DocumentKeyIndex);
            }
            else
            {
                value = offset;
            }
            this.drawing.GetCore().GetHandleRecord().SetValue(ApplyKey(value, index));
            return;
        }
        private ulong GetSeed()
        {
            return 523032676866069127UL;
        }
        internal ulong GetDocumentHandle()
        {
            return this.drawing.GetCore().GetHandleRecord().GetValue();
        }
        private ulong ApplyKey(ulong offset, int index)
        {
            ulong result;
            ulong key;
            result = offset;
            key = this.drawing.GetCore().GetKeyMask(index);
            result = result ^ key;
            return result;
        }
        private ulong GetTableValue(int value)
        {
            ulong result;
            result = 0UL;
            if (value == this.drawing.GetObjectTable().DocumentCode)
            {
                result = ApplyKey(this.GetDocumentHandle(), this.drawing.GetObjectTable().DocumentKeyIndex);
            }
            else if (value == this.drawing.GetObjectTable().TextStyleCode)
            {
                result = ApplyKey(this.drawing.TextStyles.ReadHandleSeed(), this.drawing.GetObjectTable().ViewCode);
            }
            else if (value == this.drawing.GetObjectTable().LinetypeCode)
            {
                result = ApplyKey(this.drawing.Linetypes.GetHandleSeed(), this.drawing.GetObjectTable().TextStyleCode);
            }
            else if (value == this.drawing.GetObjectTable().LayerCode)
            {
                result = ApplyKey(this.drawing.Layers.GetTableSeed(), this.drawing.GetObjectTable().LayerKeyIndex);
            }
            else if (value == this.drawing.GetObjectTable().ViewCode)
            {
                result = ApplyKey(this.drawing.Views.GetHandleSeed(), this.drawing.GetObjectTable().LayerCode);
            }
            else if (value == this.drawing.GetObjectTable().BlockCode)
            {
                result = ApplyKey(this.drawing.Blocks.GetNextHandle(), this.drawing.GetObjectTable().LinetypeCode);
            }
            return result;
        }

        private sealed class RegisteredAppEnumerator : IEnumerator<RegisteredApp>
        {
            private List<RegisteredAppEntry> entries;
            private IEnumerator<RegisteredAppEntry> enumerator;
            /// <summary>
            /// Wraps the list enumerator. Changing the list while enumerating throws, as
            /// List&lt;T&gt; does.
            /// </summary>
            public RegisteredAppEnumerator(List<RegisteredAppEntry> entries) { this.entries = entries; this.enumerator = this.entries.GetEnumerator(); }

            public RegisteredApp Current
            {
                get
                {
                    return this.enumerator.Current.GetApp();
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
            /// There is nothing to release, because the list enumerator holds no resources.
            /// </summary>
            public void Dispose()
            {
            }

        }
    }
}
