/*
 * An ordered collection of the segments of one hatch path, held as the abstract base type.
 * Segments are appended only through the explicit IEntityPool.AddFromPool implementation. Count,
 * the indexer and enumeration return them in the order they were added. Callers read each item's
 * SegmentType to decide which subclass to cast to. Enumeration forwards to the backing List's
 * enumerator, so it sees the live list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class HatchPathSegmentList : IEntityPool<HatchPathSegment>, System.Collections.IEnumerable, IObjectList<HatchPathSegment>, IEnumerable<HatchPathSegment>
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<HatchPathSegment> items;

        internal HatchPathSegmentList()
        {
            this.items = new List<HatchPathSegment>();
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        /// <summary>
        /// An index outside 0 to Count-1 throws ArgumentOutOfRangeException from List&lt;T&gt;.
        /// </summary>
        public HatchPathSegment this[int index]
        {
            get
            {
                return this.items[index];
            }
        }

		/// <summary>
		/// Only an IEntityPool&lt;HatchPathSegment&gt; reference can call this. Items of any
		/// subclass, or null, are appended at the end without checks.
		/// </summary>
		void IEntityPool<HatchPathSegment>.AddFromPool(HatchPathSegment item)
        {
            this.items.Add(item);
		}

		public IEnumerator<HatchPathSegment> GetEnumerator()
        {
            return new HatchPathSegmentEnumerator(this.items);
        }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new HatchPathSegmentEnumerator(this.items);
		}

		/// <summary>
		/// Every member forwards to the List&lt;T&gt; enumerator, so ordering and failure rules are
		/// those of List&lt;T&gt;.
		/// </summary>
		private sealed class HatchPathSegmentEnumerator : System.Collections.IEnumerator, IDisposable, System.Collections.Generic.IEnumerator<HatchPathSegment> {

			private List<HatchPathSegment> list;
            private System.Collections.Generic.IEnumerator<HatchPathSegment> inner;

			public HatchPathSegmentEnumerator(List<HatchPathSegment> list) {
				this.list = list;
                this.inner = this.list.GetEnumerator();
	        }

			public HatchPathSegment Current {
				get
                {
					// Before the first MoveNext, or past the end, this returns null rather than
					// throwing.
					HatchPathSegment item = this.inner.Current;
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
                // Rewinds to before the first segment, or throws if the list changed since
                // enumeration began.
                this.inner.Reset();
			}

			public void Dispose() {
			}
		}		
	}
}
