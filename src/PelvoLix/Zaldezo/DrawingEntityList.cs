/*
 * Keeps drawing entities in the order they were added and also indexes them by UniqueId, so
 * callers can read them by position, by id or with foreach. Entities enter only through the
 * explicit IEntityPool AddFromPool member, which writes to both collections together. Enumeration
 * goes through a private wrapper around the list's own enumerator, so callers never get the List
 * itself.
 */
namespace PelvoLix.Zaldezo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    public class DrawingEntityList : IObjectList<DrawingEntity>, IPooledList<DrawingEntity>, IEntityPool<DrawingEntity>, IEnumerable<DrawingEntity>, IEnumerable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<DrawingEntity> items;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<ulong, DrawingEntity> itemsById;

        internal DrawingEntityList()
        {
            this.items = new List<DrawingEntity>();
            this.itemsById = new Dictionary<ulong, DrawingEntity>();
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        public DrawingEntity this[int index]
        {
            get
            {
                return this.items[index];
            }
        }

        void IEntityPool<DrawingEntity>.AddFromPool(DrawingEntity obj)
        {
            // The list is written first, so a duplicate UniqueId makes Dictionary.Add throw
            // ArgumentException after the list already holds the object.
            this.items.Add(obj);
            this.itemsById.Add(obj.UniqueId, obj);
        }

        public IEnumerator<DrawingEntity> GetEnumerator()
        {
            return new Enumerator(this.items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this.items);
        }

        public DrawingEntity GetItemByUniqueId(ulong uniqueId)
        {
            DrawingEntity entity = null;
            // The framework's KeyNotFoundException is replaced with the library's
            // Exceptions.KeyNotFoundException and a looked-up message, so callers catch that type
            // for an unknown id.
            try
            {
                entity = this.itemsById[uniqueId];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704702313));
            }
            return entity;
        }

        /// <summary>
        /// Forwards every call to the wrapped List enumerator, so adding to the list during a
        /// foreach makes MoveNext throw InvalidOperationException, as List&lt;T&gt; does.
        /// </summary>
        private sealed class Enumerator : IEnumerator, IDisposable, IEnumerator<DrawingEntity>
        {
            private List<DrawingEntity> list;
            private IEnumerator<DrawingEntity> inner;

            public Enumerator(List<DrawingEntity> list)
            {
                this.list = list;
                this.inner = this.list.GetEnumerator();
            }

            public DrawingEntity Current
            {
                get
                {
                    DrawingEntity current = this.inner.Current;
                    return current;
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
                return this.inner.MoveNext();
            }

            public void Reset()
            {
                this.inner.Reset();
            }

            public void Dispose()
            {
                this.inner.Dispose();
            }
        }
    }
}
