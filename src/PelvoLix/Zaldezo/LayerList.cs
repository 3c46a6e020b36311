/*
 * Holds a drawing's layers twice: in a list of name keys and in a dictionary keyed by unique id,
 * both filled through AddFromPool. Name lookups binary-search the list, so ISortableList.Sort must
 * run after every layer has been added and before GetItemsByName or the string indexer is used.
 * The integer indexer and enumeration follow the list's current order. Lookups by name return a
 * new LayerList holding every adjacent match. The class also has helpers that XOR values with key
 * masks obtained from the drawing core.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// A collection of <see cref="Layer"/>s
	/// </summary>
    public class LayerList : ISortableList, IEntityPool<Layer>, IEnumerable, IObjectList<Layer>,
        IEnumerable<Layer>, IPooledList<Layer>, INamedList<Layer, LayerList>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Drawing drawing;
        /// <summary>
        /// Name-keyed entries; these must be sorted with LayerKeyComparer for BinarySearch to give
        /// valid results.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<LayerKey> layers;
        /// <summary>
        /// Filled alongside layers; a duplicate id makes AddFromPool throw from Dictionary.Add.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<ulong, Layer> layersById;

		internal LayerList(Drawing drawing)
		{
            this.drawing = drawing;
            this.layers = new List<LayerKey>();
            this.layersById = new Dictionary<ulong, Layer>();
		}

        /// <summary>
        /// The number of layers in the collection
        /// </summary>
        public int Count
        {
            get { return this.layers.Count; }
        }

        /// <summary>
        /// Gets the layer at the given position
        /// </summary>
        /// <param name="index"></param>
        public Layer this[int index]
        {
            get { return this.layers[index].GetLayer(); }
        }

        /// <summary>
        /// Appends without sorting, so name lookups are only valid after ISortableList.Sort.
        /// </summary>
        void IEntityPool<Layer>.AddFromPool(Layer layer)
        {
            this.layers.Add(new LayerKey(layer.Name, layer));
            this.layersById.Add(layer.UniqueId, layer);
        }

        void ISortableList.Sort()
        {
            this.layers.Sort(new LayerKeyComparer());
        }

        public IEnumerator<Layer> GetEnumerator()
        {
            return new LayerEnumerator(this.layers);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new LayerEnumerator(this.layers);
        }

        /// <summary>
        /// Gets the layer with the given unique id
        /// </summary>
        /// <param name="uniqueId"></param>
        public Layer GetItemByUniqueId(ulong uniqueId)
        {
            Layer layer = null;
            try
            {
                // The framework's KeyNotFoundException from the dictionary is translated into the
                // library's own exception type.
                layer = this.layersById[uniqueId];
            }
            catch (KeyNotFoundException)
            {
                throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704701646));
            }
            return layer;
        }

        /// <summary>
        /// Gets the single layer with the given name
        /// </summary>
        /// <param name="name"></param>
        public Layer this[string name]
        {
            get
            {
                // Exactly one match is required: none throws KeyNotFoundException and more than
                // one throws DuplicateKeysFound.
                LayerList found = GetItemsByName(name);
                if (found.Count == 0)
                {
                    throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704701646));
                }
                if (found.Count > 1)
                {
                    throw new Exceptions.DuplicateKeysFound(StringLookup.GetString(-704701682));
                }
                return found[0];
            }
        }

        /// <summary>
        /// Gets all layers with the given name
        /// </summary>
        /// <param name="name"></param>
        public LayerList GetItemsByName(string name)
        {
            LayerKey key = new LayerKey(name, null);
            // With duplicate names, BinarySearch may return any one matching index, so the loops
            // below scan outward in both directions to collect the whole run.
            int index = this.layers.BinarySearch(key, new LayerKeyComparer());
            LayerList result = new LayerList(this.drawing);
            IEntityPool<Layer> pool = result;
            // A negative index means no match, and the empty result list is returned.
            if (index >= 0)
            {
                int first, last;
                // The outward scan compares GetName against this trimmed, upper-cased form of the
                // name.
                string searchName = name.Trim().ToUpper();
                first = index - 1;
                last = index + 1;
                for (; first >= 0; first--)
                {
                    if (string.Compare(searchName, this.layers[first].GetName()) != 0)
                    {
                        break;
                    }
                }
                // Example: matches sit at 3, 4 and 5 and the search hits 4. The first loop stops
                // at 2 and is moved up to 3, the second stops at 6 and is moved back to 5, so
                // items 3 to 5 are added.
                first++;
                for (; last < this.layers.Count; last++)
                {
                    if (string.Compare(searchName, this.layers[last].GetName()) != 0)
                    {
                        break;
                    }
                }
                last--;
                for (int i = first; i <= last; i++)
                {
                    pool.AddFromPool(this.layers[i].GetLayer());
                }
            }
            return result;
        }

		/// <summary>
		/// Optionally masks id with the object table's bit-size area, then masks it again with size
		/// and stores the result as the object offset id that GetTableSeed reads.
		/// </summary>
		internal void EncodeHandle(ulong id, int size, bool isMasked)
		{
			ulong andVal;
			if (isMasked)
			{
				andVal = this.ApplyMask(id, this.drawing.GetObjectTable().ObjHandleBitsizeArea);
			}
			else
			{
				andVal = id;
			}
			this.drawing.GetCore().GetObjectOffset().SetId(ApplyMask(andVal, size));
		}

        private ulong GetBaseKey()
        {
            return 235923819687188099UL;
        }

		internal ulong GetTableSeed()
		{
            return this.drawing.GetCore().GetObjectOffset().GetId();
		}

        /// <summary>
        /// XORs the value with the core's key mask for size, so applying it twice with the same
        /// size gives back the original value.
        /// </summary>
        private ulong ApplyMask(ulong num, int size)
        {
            ulong result = num;
            ulong shiftval = this.drawing.GetCore().GetKeyMask(size);
            result = result ^ shiftval;
            return result;
        }

		internal ObjectType ValidateObjectType(ObjectType num, int size, int index)
		{
            ObjectType result;
            // Returns ObjectType.Unknown when the masked base key is below the table key for
            // index; otherwise the given type is returned unchanged.
            if (ApplyMask(GetBaseKey(), size) < GetTableKey(index))
            {
                result = ObjectType.Unknown;
            }
            else
            {
                result = num;
            }
			return result;
		}

		private ulong GetTableKey(int index)
		{
			ulong res = 0UL;
            // Each branch masks a seed from a different drawing table with a different
            // object-table size. The first branch whose size equals index wins, and an index
            // matching none gives 0.
            if (index == this.drawing.GetObjectTable().ObjHandleAppSize)
            {
                res = ApplyMask(this.drawing.RegisteredApps.GetDocumentHandle(),
                    this.drawing.GetObjectTable().ObjHandleBitsizeArea);
            }
            else if (index == this.drawing.GetObjectTable().ObjHandleTextStylesSize)
            {
                res = ApplyMask(this.drawing.TextStyles.ReadHandleSeed(),
                    this.drawing.GetObjectTable().ObjHandleViewsSize);
            }
            else if (index == this.drawing.GetObjectTable().ObjHandleLinetypesSize)
            {
                res = ApplyMask(this.drawing.Linetypes.GetHandleSeed(),
                    this.drawing.GetObjectTable().ObjHandleTextStylesSize);
            }
            else if (index == this.drawing.GetObjectTable().ObjHandleNamedObjectsDictionarySize)
            {
                res = ApplyMask(this.GetTableSeed(),
                    this.drawing.GetObjectTable().ObjHandleVariablesSize);
            }
            else if (index == this.drawing.GetObjectTable().ObjHandleViewsSize)
            {
                res = ApplyMask(this.drawing.Views.GetHandleSeed(),
                    this.drawing.GetObjectTable().ObjHandleNamedObjectsDictionarySize);
            }
            else if (index == this.drawing.GetObjectTable().ObjHandleBlocksSize)
            {
                res = ApplyMask(this.drawing.Blocks.GetNextHandle(),
                    this.drawing.GetObjectTable().ObjHandleLinetypesSize);
            }
			return res;
		}

        /// <summary>
        /// Wraps the list's enumerator and turns each key into its layer. Because it uses
        /// List&lt;T&gt;'s enumerator, changing the list during enumeration makes MoveNext throw.
        /// </summary>
        private sealed class LayerEnumerator : IEnumerator, IDisposable, IEnumerator<Layer>
        {
            private List<LayerKey> keys;
            private IEnumerator<LayerKey> inner;

            public LayerEnumerator(List<LayerKey> keys)
            {
                this.keys = keys;
                this.inner = this.keys.GetEnumerator();
            }

            public Layer Current
            {
                get
                {
                    Layer layer = this.inner.Current.GetLayer();
                    return layer;
                }
            }

            object IEnumerator.Current
            {
                get { return this.Current; }
            }

            public bool MoveNext()
            {
                return this.inner.MoveNext();
            }

            public void Reset()
            {
                this.inner.Reset();
            }

            public void Dispose()
            {
            }
        }
    }
}
