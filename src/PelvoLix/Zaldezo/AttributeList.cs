/*
 * Keeps attributes in two private collections: a list that preserves the order they were added,
 * and a dictionary keyed by UniqueId. AddFromPool is the only member that adds, and it writes to
 * both collections, which keeps them in step. Index access and enumeration read the list.
 * GetItemByUniqueId reads the dictionary and reports a missing id with the library's own
 * KeyNotFoundException.
 */
using PelvoLix.Zaldezo.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents collection of attributes.
    /// </summary>
    public class AttributeList : IEntityPool<Attribute>, IEnumerable, IObjectList<Attribute>, IEnumerable<Attribute>, IPooledList<Attribute>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Attribute> attributes;

        /// <summary>
        /// Lookup index over the same objects as the list, keyed by each attribute's UniqueId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<ulong, Attribute> attributesById;

        internal AttributeList()
        {
            attributes = new List<Attribute>();
            attributesById = new Dictionary<ulong, Attribute>();
        }

        /// <summary>
        /// Gets the number of elements contained in the AttributeList.
        /// </summary>
        public int Count
        {
            get
            {
                return attributes.Count;
            }
        }

        /// <summary>
        /// Gets the attribute by index.
        /// </summary>
        public Attribute this[int index]
        {
            get
            {
                // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from List<T>.
                return attributes[index];
            }
        }

        /// <summary>
        /// Callable only through an IEntityPool&lt;Attribute&gt; reference, because this is an
        /// explicit interface implementation.
        /// </summary>
        void IEntityPool<Attribute>.AddFromPool(Attribute attribute)
        {
            attributes.Add(attribute);
            // A duplicate UniqueId makes Dictionary.Add throw ArgumentException.
            attributesById.Add(attribute.UniqueId, attribute);
        }

        /// <summary>
        /// Gets enumerator for iterating.
        /// </summary>
        /// <returns>Enumerator.</returns>
        public IEnumerator<Attribute> GetEnumerator()
        {
            return new Enumerator(attributes);
        }

        /// <summary>
        /// Gets non-generic enumerator for iterating.
        /// </summary>
        /// <returns>Enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(attributes);
        }

        /// <summary>
        /// Gets the object from this list with the specified unique ID.
        /// </summary>
        /// <param name="uniqueId">The unique ID.</param>
        /// <returns>The object.</returns>
        /// <exception cref="PelvoLix.Zaldezo.Exceptions.KeyNotFoundException">Object is not contained in this list.</exception>
        public Attribute GetItemByUniqueId(ulong uniqueId)
        {
            Attribute result = null;
            try
            {
                result = attributesById[uniqueId];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                // Replaces the BCL KeyNotFoundException with the library's exception type, with a
                // message looked up by number.
                throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException(StringLookup.GetString(-704703576));
            }

            return result;
        }

        private sealed class Enumerator : IEnumerator, IDisposable, IEnumerator<Attribute>
        {
            private List<Attribute> list;

            private IEnumerator<Attribute> enumerator;

            public Enumerator(List<Attribute> objects)
            {
                list = objects;
                // Each GetEnumerator call builds a fresh wrapper, so every foreach starts at the
                // first attribute. Adding to the list during a pass makes MoveNext throw
                // InvalidOperationException.
                enumerator = list.GetEnumerator();
            }

            public Attribute Current
            {
                get
                {
                    Attribute attribute = enumerator.Current;
                    return attribute;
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
                return enumerator.MoveNext();
            }

            public void Reset()
            {
                enumerator.Reset();
            }

            /// <summary>
            /// Holds no resources of its own, so there is nothing to release.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
