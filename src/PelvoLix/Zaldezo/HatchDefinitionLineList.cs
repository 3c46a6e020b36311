/*
 * An ordered collection of hatch pattern definition lines. Items enter only through the explicitly
 * implemented IEntityPool.AddFromPool, so adding needs a reference of that interface type. Count,
 * the indexer and enumeration read the items back in insertion order. Enumeration wraps the
 * backing List's own enumerator, so it sees the live list. Changing the list while a foreach is
 * running makes the next MoveNext throw, as it does for List<T>.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class HatchDefinitionLineList : IEntityPool<HatchDefinitionLine>, System.Collections.IEnumerable, IObjectList<HatchDefinitionLine>, IEnumerable<HatchDefinitionLine>
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<HatchDefinitionLine> items;

        internal HatchDefinitionLineList()
        {
            this.items = new List<HatchDefinitionLine>();
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        /// <summary>
        /// Passes straight to List&lt;T&gt;, so an index below 0 or at or above Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public HatchDefinitionLine this[int index]
        {
            get
            {
                return this.items[index];
            }
        }

        /// <summary>
        /// This is an explicit implementation, reachable only through an
        /// IEntityPool&lt;HatchDefinitionLine&gt; reference. List&lt;T&gt; accepts null, so a null
        /// item is stored and counted.
        /// </summary>
        void IEntityPool<HatchDefinitionLine>.AddFromPool(HatchDefinitionLine item)
        {
            this.items.Add(item);
		}

		public IEnumerator<HatchDefinitionLine> GetEnumerator()
		{
			return new HatchDefinitionLineEnumerator(this.items);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new HatchDefinitionLineEnumerator(this.items);
		}

        /// <summary>
        /// A pass-through wrapper: it neither copies nor filters, and every call goes to the list's
        /// own enumerator.
        /// </summary>
        private sealed class HatchDefinitionLineEnumerator : System.Collections.IEnumerator, IDisposable, System.Collections.Generic.IEnumerator<HatchDefinitionLine>
        {

            private List<HatchDefinitionLine> list;
            private System.Collections.Generic.IEnumerator<HatchDefinitionLine> inner;

            public HatchDefinitionLineEnumerator(List<HatchDefinitionLine> list)
            {
                this.list = list;
                // The inner enumerator is taken once, here. It starts before the first element, so
                // MoveNext must run before Current is meaningful.
                this.inner = this.list.GetEnumerator();
            }

            public HatchDefinitionLine Current
            {
                get
                {
                    // Before the first MoveNext, or after the last one returns false, this yields
                    // null, because that is what List<T>'s generic enumerator returns for a class
                    // type.
                    HatchDefinitionLine item = this.inner.Current;
                    return item;
                }
            }

            object System.Collections.IEnumerator.Current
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
                // Rewinds to before the first item. It throws if the list was changed since the
                // enumerator was created, because List<T>'s enumerator checks for that.
                this.inner.Reset();
            }

            /// <summary>
            /// There is nothing to release, since the wrapped List&lt;T&gt; enumerator holds no
            /// resources.
            /// </summary>
            public void Dispose()
            {
            }
        }

	}
}
