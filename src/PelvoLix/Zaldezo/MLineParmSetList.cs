/*
 * Provides a read-only, indexable and enumerable list of multiline parameter sets backed by a
 * List. Items can be added only through the explicit IEntityPool implementation, so code holding
 * the public type sees no add method. Enumeration goes through a private wrapper that forwards to
 * the backing list's enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PelvoLix.Zaldezo
{
    public class MLineParmSetList : IEnumerable, IEntityPool<MLineParmSet>, IObjectList<MLineParmSet>, IEnumerable<MLineParmSet>
    {
        private List<MLineParmSet> _items;

        internal MLineParmSetList()
        {
            _items = new List<MLineParmSet>();
        }

        public int Count
        {
            get
            {
                return _items.Count;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException from the backing List for an index below zero or at
        /// or above Count.
        /// </summary>
        public MLineParmSet this[int index]
        {
            get
            {
                return _items[index];
            }
        }

        void IEntityPool<MLineParmSet>.AddFromPool(MLineParmSet item)
        {
            _items.Add(item);
        }

        public IEnumerator<MLineParmSet> GetEnumerator()
        {
            return new MLineParmSetList.MLineParmSetEnumerator(_items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new MLineParmSetList.MLineParmSetEnumerator(_items);
        }

        /// <summary>
        /// Wraps the backing List enumerator, so adding to the list during enumeration makes
        /// MoveNext throw InvalidOperationException.
        /// </summary>
        private sealed class MLineParmSetEnumerator : IEnumerator, IDisposable, IEnumerator<MLineParmSet>
        {
            private List<MLineParmSet> _list;

            private IEnumerator<MLineParmSet> _enumerator;

            public MLineParmSetEnumerator(List<MLineParmSet> list)
            {
                _list = list;
                _enumerator = (IEnumerator<MLineParmSet>)_list.GetEnumerator();
            }

            public MLineParmSet Current
            {
                get
                {
                    MLineParmSet current = _enumerator.Current;
                    return current;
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
                return _enumerator.MoveNext();
            }

            /// <summary>
            /// Forwards to the List enumerator through the interface, which moves the position back
            /// before the first item.
            /// </summary>
            public void Reset()
            {
                _enumerator.Reset();
            }

            public void Dispose()
            {
                _enumerator.Dispose();
            }
        }
    }
}
