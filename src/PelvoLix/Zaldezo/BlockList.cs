/*
 * Holds a drawing's blocks in two forms. One is pool, a list of NamedBlock name/block pairs used
 * for ordering, enumeration and lookup by name; the other is a dictionary keyed by unique id.
 * Entries arrive only through the explicit IEntityPool AddFromPool. Because GetItemsByName binary
 * searches pool, ISortableList.Sort has to run after loading and before any lookup by name. The
 * remaining helpers combine handles and table seeds with per-index key masks from the drawing core
 * by XOR, for span registration and for ResolveType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo {

    public class BlockList: IEntityPool<Block>, ISortableList, IEnumerable, IObjectList<Block>, IEnumerable<Block>, IPooledList<Block>, INamedList<Block, BlockList> {
        #region Private properties

        #region drawing
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Drawing drawing;
        #endregion

        #region pool
        /// <summary>
        /// Each entry pairs a name with its block; the list stays in insertion order until
        /// ISortableList.Sort runs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<NamedBlock> pool;
        #endregion

        #region uniqueIds
        /// <summary>
        /// Keyed by each block's UniqueId; lookups by id go here instead of through pool.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Dictionary<ulong, Block> uniqueItems;
        #endregion

        #endregion

        #region Constructor
        internal BlockList(Drawing d) {
            drawing = d;
            pool = new List<NamedBlock>();
            uniqueItems = new Dictionary<ulong, Block>();
        }
        #endregion

        #region Count
        public int Count {
            get { return pool.Count; }
        }
        #endregion

        #region Indexer

        #region By index
        public Block this[int index] {
            get { return pool[index].GetBlock(); }
        }
        #endregion

        #endregion

        #region Methods

        #region AddFromPool
        /// <summary>
        /// Adds the block to both collections; a second block with the same UniqueId makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        void IEntityPool<Block>.AddFromPool(Block item) {
            pool.Add(new NamedBlock(item.Name, item));
            uniqueItems.Add(item.UniqueId, item);
        }
        #endregion

        #region Sort
        /// <summary>
        /// Must run before any lookup by name, because GetItemsByName binary searches pool with
        /// this same comparer.
        /// </summary>
        void ISortableList.Sort() {
            pool.Sort(new NamedBlockComparer());
        }
        #endregion
        #endregion

        #region GetEnumerator
        public IEnumerator<Block> GetEnumerator() {
            return new BlockEnumerator(pool);
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return new BlockEnumerator(pool);
        }
        #endregion

        #region GetItemByUniqueId
        /// <summary>
        /// A missing id raises the framework exception, which is rethrown as the library's own
        /// KeyNotFoundException.
        /// </summary>
        public Block GetItemByUniqueId(ulong uniqueId) {
            Block r = null;
            try {
                r = uniqueItems[uniqueId];
            } catch (System.Collections.Generic.KeyNotFoundException) {
                throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException(Strings.ObjectNotFoundKeyNotFound);
            }
            return r;
        }
        #endregion

        #region GetBlock
        /// <summary>
        /// Requires exactly one block with the given name: none throws KeyNotFoundException, and
        /// several throw DuplicateKeysFound.
        /// </summary>
        public Block this[string name] {
            get {
                BlockList objectList=GetItemsByName(name);
                if (objectList.Count == 0) {
                    throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException(Strings.ObjectNotFoundKeyNotFound);
                }
                if (objectList.Count>1) {
                    throw new DuplicateKeysFound(Strings.SeveralObjectsFoundWithSameName);
                }
                return objectList[0];
            }
        }
        #endregion
        #region GetItemsByName
        public BlockList GetItemsByName(string name) {
            
            NamedBlock obj = new NamedBlock(name, null);
            // BinarySearch returns one matching index among possibly several equal names, or a
            // negative value when nothing matches; in that case an empty list is returned.
            int index = pool.BinarySearch(obj, new NamedBlockComparer());
            BlockList list = new BlockList(drawing);
            IEntityPool<Block> loadList = list;

            if (index >= 0) {
                int lowIndex, max;
                string searchName;
            
                searchName = name.Trim().ToUpper();
                lowIndex = index - 1;
                max = index + 1;
        
                // Walks outward from the hit to find the run of equal names; for example, sorted
                // A,B,B,B,C with a hit at index 2 gives lowIndex 1 and max 3, so three blocks are
                // added. Each step compares the trimmed, upper-cased search name with the entry's
                // GetName using case-sensitive String.Compare.
                for (; lowIndex >= 0; lowIndex--) {
                    if (String.Compare(searchName, pool[lowIndex].GetName()) != 0) {
                        break;
                    }
                }
                lowIndex++;

                for (; max < pool.Count; max++) {
                    if (String.Compare(searchName, pool[max].GetName()) != 0) {
                        break;
                    }
                }
        
                max--;
                for (int i = lowIndex; i <= max; i++) {
                    loadList.AddFromPool(pool[i].GetBlock());
                }
            }

            return list;
        }
        #endregion

        #region RegisterHandle
        /// <summary>
        /// With calculateOffset the handle is first XORed with the key mask at baseIx. Either way
        /// it is then XORed with the mask at index and stored as the spans' owner id.
        /// </summary>
        internal void RegisterHandle(ulong handle, int index, bool calculateOffset) {
            ulong offset;
            if (calculateOffset) {
                offset = AddUniqueId(handle, drawing.GetObjectTable().baseIx);
            } else {
                offset = handle;
            }

            drawing.GetCore().GetSpans().SetOwnerUniqueId(AddUniqueId(offset, index));
        }
        #endregion

        #region UniqueId
        /// <summary>
        /// Returns a fixed constant whose only use is as ResolveType's left operand.
        /// </summary>
        private ulong AddUniqueId() {
            return 598170050000133512L;
        }
        #endregion

        internal ulong GetNextHandle() {
            return drawing.GetCore().GetSpans().GetSpanUniqueId();
        }

        #region AddUniqueId
        /// <summary>
        /// XORs the handle with the key mask for index; applying the same mask twice restores the
        /// input, for example 1010 ^ 0110 = 1100 and 1100 ^ 0110 = 1010.
        /// </summary>
        ulong AddUniqueId(ulong handle, int index) {
            ulong t = handle;
            ulong adder = drawing.GetCore().GetKeyMask(index);
            t = t ^ adder;
            return t;
        }
        #endregion

        #region ResolveType
        /// <summary>
        /// Returns ObjectType.Unknown when the masked constant is smaller than the value chosen for
        /// sizeFileVersion. If sizeFileVersion matches no table index, that value is 0; no unsigned
        /// value is below 0, so type is returned unchanged.
        /// </summary>
        internal ObjectType ResolveType(ObjectType type, int blockIndex, int sizeFileVersion) {
            ObjectType r;
            if (AddUniqueId(AddUniqueId(), blockIndex) < AddUniqueId(sizeFileVersion)) {
                r = ObjectType.Unknown;
            } else {
                r = type;
            }
            return r;
        }
        #endregion

        #region AddUniqueId
        /// <summary>
        /// Picks a seed from the table whose index equals token and masks it with a different
        /// index. The first matching branch wins if indexes coincide, and no match returns 0.
        /// </summary>
        ulong AddUniqueId(int token) {
            ulong t = 0L;
            if (token == drawing.GetObjectTable().regAppIx) {
                t = AddUniqueId(drawing.RegisteredApps.GetDocumentHandle(), drawing.GetObjectTable().baseIx);
            } else if (token == drawing.GetObjectTable().styleIx) {
                t = AddUniqueId(drawing.TextStyles.ReadHandleSeed(), drawing.GetObjectTable().styleIx12);
            } else if (token == drawing.GetObjectTable().lineIx) {
                t = AddUniqueId(drawing.Linetypes.GetHandleSeed(), drawing.GetObjectTable().styleIx);
            } else if (token == drawing.GetObjectTable().layerIx) {
                t = AddUniqueId(drawing.Layers.GetTableSeed(), drawing.GetObjectTable().ucsIx);
            } else if (token == drawing.GetObjectTable().styleIx12) {
                t = AddUniqueId(drawing.Views.GetHandleSeed(), drawing.GetObjectTable().layerIx);
            } else if (token == drawing.GetObjectTable().blockIndex) {
                t = AddUniqueId(GetNextHandle(), drawing.GetObjectTable().lineIx);
            }
            return t;
        }
        #endregion

        #region BlockEnumerator

        /// <summary>
        /// Wraps the list's own enumerator and unwraps each NamedBlock to its Block, so enumeration
        /// follows pool's current order; changing pool during enumeration invalidates it, as with
        /// any List enumerator.
        /// </summary>
        private sealed class BlockEnumerator: IEnumerator, IDisposable, IEnumerator<Block> {
            #region Private properties

            #region list
            List<NamedBlock> list;
            #endregion

            #region enumerator
            IEnumerator<NamedBlock> enumerator;
            #endregion

            #endregion

            #region Constructor
            public BlockEnumerator(List<NamedBlock> lst) {
                list = lst;
                this.enumerator = list.GetEnumerator();
            }
            #endregion

            #region Current
            object IEnumerator.Current {
                get { return this.Current; }
            }

            public Block Current {
                get {
                    Block current = enumerator.Current.GetBlock();
                    return current;
                }
            }
            #endregion

            #region MoveNext
            public bool MoveNext() {
                return enumerator.MoveNext();
            }
            #endregion

            #region Reset
            public void Reset() {
                enumerator.Reset();
            }
            #endregion

            #region Dispose
            /// <summary>
            /// There is nothing to release; the wrapped enumerator is not disposed.
            /// </summary>
            public void Dispose() {
            }
            #endregion
        }
        #endregion
    }
}
