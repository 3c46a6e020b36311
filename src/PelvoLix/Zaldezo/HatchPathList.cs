/*
 * An ordered collection of a hatch's boundary paths. Paths are added only through the explicit
 * IEntityPool.AddFromPool implementation. Readers use Count, the zero-based indexer or foreach,
 * all of which follow insertion order. The nested enumerator forwards every call to the backing
 * List's enumerator, so it reflects the live list and fails as List<T> does if the list changes
 * while it is iterating.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class HatchPathList : IEntityPool<HatchPath>, System.Collections.IEnumerable, IObjectList<HatchPath>, IEnumerable<HatchPath>
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<HatchPath> items;

        internal HatchPathList()
        {
            this.items = new List<HatchPath>();
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        /// <summary>
        /// Passes straight to List&lt;T&gt;, so an out-of-range index throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public HatchPath this[int index]
        {
            get
            {
                return this.items[index];
            }
        }

		/// <summary>
		/// Reachable only through an IEntityPool&lt;HatchPath&gt; reference. Each call appends at
		/// the end, and a null item or the same path twice is stored as given.
		/// </summary>
		void IEntityPool<HatchPath>.AddFromPool(HatchPath item)
        {
            this.items.Add(item);
		}

		public IEnumerator<HatchPath> GetEnumerator()
        {
            return new HatchPathEnumerator(this.items);
        }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new HatchPathEnumerator(this.items);
        }

		/// <summary>
		/// Adds no behaviour of its own; it simply forwards to the List&lt;T&gt; enumerator created
		/// in the constructor.
		/// </summary>
		private sealed class HatchPathEnumerator : System.Collections.IEnumerator, IDisposable, System.Collections.Generic.IEnumerator<HatchPath> {

			private List<HatchPath> list;
            private System.Collections.Generic.IEnumerator<HatchPath> inner;

			public HatchPathEnumerator(List<HatchPath> list) {
				this.list = list;
				// Taken once per wrapper, so each GetEnumerator call gets an independent position.
				this.inner = this.list.GetEnumerator();
	        }

			public HatchPath Current {
				get
                {
					// Yields null before the first MoveNext or after the end, following List<T>'s
					// generic enumerator.
					HatchPath item = this.inner.Current;
					return item;
				}
			}

			object System.Collections.IEnumerator.Current {
				get
				{
					return this.Current;
				}
			}

			public bool MoveNext() {
				return this.inner.MoveNext();
	        }

			public void Reset() {
				// Rewinds to the start. It throws if the list was modified after this enumerator
				// was created.
				this.inner.Reset();
			}

			public void Dispose() {
			}
        }
    }
}
