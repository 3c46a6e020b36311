/*
 * Holds the text styles of a drawing in two structures. A list of name entries, sorted by
 * TextStyleEntryComparer, serves name lookups, indexing and enumeration; a dictionary keyed by
 * unique id serves id lookups. Items enter only through the explicit AddFromPool, which updates
 * both. The explicit Sort must run before name lookups, because GetItemsByName binary-searches the
 * list. The class also reads and writes a value in the drawing core's seed store and derives
 * values by XOR with core key masks, which ResolveObjectType compares to decide whether to replace
 * an object type with Unknown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents a collection of textstyle entities.
    /// </summary>
    public class TextStyleList : ISortableList, IEnumerable, IEntityPool<TextStyle>, IObjectList<TextStyle>, IEnumerable<TextStyle>, IPooledList<TextStyle>, INamedList<TextStyle, TextStyleList>
    {
        /// <summary>
        /// Wraps the list's own enumerator and maps each entry to its TextStyle. It shares the live
        /// list, so adding to the list mid-enumeration makes MoveNext throw, as the list's
        /// enumerator does.
        /// </summary>
        sealed class TextStyleEnumerator : IEnumerator, IDisposable, IEnumerator<TextStyle>
        {
            List<TextStyleEntry> _wList;
            IEnumerator<TextStyleEntry> _wEnumerator;
            public TextStyleEnumerator(List<TextStyleEntry> wList)
            {
                this._wList = wList;
                _wEnumerator = _wList.GetEnumerator();
            }

            public TextStyle Current
            {
                get 
                {
                    // Valid only after MoveNext has returned true.
                    TextStyle value = _wEnumerator.Current.GetTextStyle();
                    return value;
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
                return _wEnumerator.MoveNext();
            }

            public void Reset()
            {
                _wEnumerator.Reset();
            }

            public void Dispose()
            {
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Drawing _drawing;
        /// <summary>
        /// Holds insertion order until Sort is called, then comparer order. The int indexer and
        /// enumeration follow whichever order currently holds.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<TextStyleEntry> _list;
        /// <summary>
        /// Holds the same styles keyed by UniqueId. Dictionary.Add throws ArgumentException on a
        /// repeated id, so a style can be pooled at most once per list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<UInt64, TextStyle> _dictionary;
        internal TextStyleList(Drawing drawing)
        {
            this._drawing = drawing;
            _list = new List<TextStyleEntry>();
            _dictionary = new Dictionary<UInt64, TextStyle>();
        }

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// Gets the TextStyle.
        /// </summary>
        public TextStyle this[int index]
        {
            get
            {
                // The index refers to the current list order, and an out-of-range index throws
                // from List.
                return  _list[index].GetTextStyle();
            }
        }

        void IEntityPool<TextStyle>.AddFromPool(TextStyle value)
        {
            // The entry takes the style's current Name as its sort key. The list is not re-sorted
            // here.
            TextStyleEntry entry = new TextStyleEntry(value.Name, value);
            _list.Add(entry);
            _dictionary.Add(value.UniqueId, value);
        }

        void ISortableList.Sort()
        {
            // Must use the same comparer as the binary search in GetItemsByName, or name lookups
            // can miss matches.
            _list.Sort(new TextStyleEntryComparer());
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An Enumerator.</returns>
        public IEnumerator<TextStyle> GetEnumerator()
        {
            return new TextStyleEnumerator(_list);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new TextStyleEnumerator(_list);
        }

        /// <summary>
        /// Gets an element in the collection using an unique identifier.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of the TextStyle to retrieve.</param>
        /// <exception cref="PelvoLix.Zaldezo.Exceptions.KeyNotFoundException"></exception>
        /// <returns>The TextStyle requested or null if the element doesn't exist.</returns>
        public TextStyle GetItemByUniqueId(UInt64 uniqueId)
        {
            // A missing id surfaces as the library's KeyNotFoundException with a resource message,
            // not as a null return.
            TextStyle temp = null;
            try
            {
                temp = _dictionary[uniqueId];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException(Res.TextStyleItemByUniqueIdExceptionMessage);
            }
            return temp;
        }

        /// <summary>
        /// Gets an element in the collection using a search key.
        /// </summary>
        /// <param name="name">The name of the TextStyle to retrieve.</param>
        /// <exception cref="PelvoLix.Zaldezo.Exceptions.KeyNotFoundException"></exception>
        /// <exception cref="PelvoLix.Zaldezo.Exceptions.DuplicateKeysFound"></exception>
        /// <returns>The requested TextStyle. If an object with the same key doesn't exist, or if an object with the same key has been deleted,  a PelvoLix.Zaldezo.Exceptions.KeyNotFoundException is thrown. If more than one TextStyle with the same key is found a PelvoLix.Zaldezo.Exceptions.DuplicateKeysFound is thrown.</returns>        
        public TextStyle this[string name]
        {
            get
            {
                // Delegates to GetItemsByName and accepts exactly one hit. No hit throws
                // KeyNotFoundException, and two or more throw DuplicateKeysFound.
                TextStyleList list = GetItemsByName(name);
                if (list.Count == 0)
                {
                    throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException(Res.SearchKeyNotFound);
                }
                else if (list.Count > 1)
                {
                    throw new PelvoLix.Zaldezo.Exceptions.DuplicateKeysFound(Res.TextStyleDuplicateKeyException);
                }
                return list[0];
            }
        }

        /// <summary>
        /// Gets elements in the collection by Name.
        /// </summary>
        /// <param name="name">The name of the TextStyle to search for.</param>        
        /// <returns>A new collection containing all elements that fullfill the Name given.</returns>
        public TextStyleList GetItemsByName(string name)
        {
            // The probe entry carries no style; only its key takes part in the comparison.
            TextStyleEntry entry = new TextStyleEntry(name, null);
            int index;
            // BinarySearch returns the index of some matching entry, not necessarily the first. A
            // negative result means no match, and an empty list is returned.
            index = _list.BinarySearch(entry, new TextStyleEntryComparer());
            TextStyleList list = new TextStyleList(_drawing);
            IEntityPool<TextStyle> list2 = list;
            if (index >= 0)
            {
                int left;
                int right;
                int i;
                string key;
                // Neighbours are compared against the trimmed upper-case name, so the expansion
                // only groups entries whose GetKey returns that exact form.
                key = name.Trim().ToUpper();

                // Each scan stops at the first non-matching key and then steps back one. For keys
                // ARIAL, STANDARD, STANDARD, TITLE with a hit at 2: left walks to 1, stops at 0
                // and becomes 1; right stops at 3 and becomes 2; entries 1 and 2 are copied.
                left = index - 1;
                right = index + 1;

                // Look for matches at the left
                for (; left >= 0; left--)
                {
                    if (string.Compare(key, _list[left].GetKey()) != 0)
                    {
                        break;
                    }
                }
                left++;

                // Look for matches at the right
                for (; right < _list.Count; right++)
                {
                    if (string.Compare(key, _list[right].GetKey()) != 0)
                    {
                        break;
                    }
                }
                right--;

                for (i = left; i <= right; i++)
                {
                    // Copies go through AddFromPool in list order, so the result is already in
                    // comparer order. It shares the drawing but has its own entry list and
                    // dictionary.
                    list2.AddFromPool(_list[i].GetTextStyle());
                }
            }

            return list;
        }

        /// <summary>
        /// Optionally XORs activeLineTypeId with the key mask for the last viewport reference
        /// first. It then XORs the result with the mask for activeLineTypeCode and stores it in the
        /// seed store that ReadHandleSeed reads back.
        /// </summary>
        internal void WriteHandle(UInt64 activeLineTypeId, int activeLineTypeCode, bool refreshFromRegister)
        {
            UInt64 currentId;
            if (refreshFromRegister)
            {
                currentId = LastItemUniqueId(activeLineTypeId, _drawing.GetObjectTable().LastVPortHandleRef);
            }
            else
            {
                currentId = activeLineTypeId;
            }
            _drawing.GetCore().GetSeedStore().SetSeed(LastItemUniqueId(currentId, activeLineTypeCode));
        }

        private UInt64 Linetypes()
        {
            return 306575116928881028UL;
        }
        internal UInt64 ReadHandleSeed()
        {
            return _drawing.GetCore().GetSeedStore().GetSeed();
        }
        /// <summary>
        /// XOR with the same mask is its own inverse. For example, start 0b1100 with mask 0b1010
        /// gives 0b0110, and applying the same mask again gives 0b1100 back.
        /// </summary>
        private UInt64 LastItemUniqueId(UInt64 start, int handleref)
        {
            UInt64 uniqueId = start;
            UInt64 newVnum = _drawing.GetCore().GetKeyMask(handleref);
            uniqueId = uniqueId ^ newVnum;
            return uniqueId;
        }

        internal ObjectType ResolveObjectType(ObjectType objectType,
            int handleref,
            int activeHandle)
        {
            ObjectType type;
            // The constant, XORed with the mask for handleref, is compared unsigned against
            // LastOtherItemUniqueId, and only a strictly smaller value yields Unknown. When
            // activeHandle matches no reference that value is 0, so the type always passes through
            // unchanged.
            if (LastItemUniqueId(Linetypes(), handleref) < LastOtherItemUniqueId(activeHandle))
            {
                type = ObjectType.Unknown;
            }
            else
            {
                type = objectType;
            }
            return type;
        }

        private UInt64 LastOtherItemUniqueId(int handleref)
        {
            UInt64 result = 0;
            // Branches are tried in order, and the first reference equal to handleref wins. Each
            // branch pairs a collection's seed or handle with a different reference's key mask;
            // the text style branch uses this list's own seed store.
            if (handleref == _drawing.GetObjectTable().LastRegisteredAppHandleRef)
            {
                result = LastItemUniqueId(_drawing.RegisteredApps.GetDocumentHandle(), _drawing.GetObjectTable().LastVPortHandleRef);
            }
            else if (handleref == _drawing.GetObjectTable().LastTextStyleHandleRef)
            {
                result = LastItemUniqueId(ReadHandleSeed(), _drawing.GetObjectTable().LastViewHandleRef);
            }
            else if (handleref == _drawing.GetObjectTable().LastLineTypeHandleRef)
            {
                result = LastItemUniqueId(_drawing.Linetypes.GetHandleSeed(), _drawing.GetObjectTable().LastTextStyleHandleRef);
            }
            else if (handleref == _drawing.GetObjectTable().LastLayerHandleRef)
            {
                result = LastItemUniqueId(_drawing.Layers.GetTableSeed(), _drawing.GetObjectTable().LastUcsHandleRef);
            }
            else if (handleref == _drawing.GetObjectTable().LastViewHandleRef)
            {
                result = LastItemUniqueId(_drawing.Views.GetHandleSeed(), _drawing.GetObjectTable().LastLayerHandleRef);
            }
            else if (handleref == _drawing.GetObjectTable().LastBlockHandleRef)
            {
                result = LastItemUniqueId(_drawing.Blocks.GetNextHandle(), _drawing.GetObjectTable().LastLineTypeHandleRef);
            }

            return result;
        }
    }
}
