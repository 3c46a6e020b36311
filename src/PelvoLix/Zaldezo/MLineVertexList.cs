/*
 * Ordered list of multiline vertices that callers can read and enumerate but not change. Items are
 * appended only through the explicit IEntityPool.AddFromPool, and enumeration yields them in
 * insertion order through a wrapper over the List enumerator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class MLineVertexList : System.Collections.IEnumerable, IEntityPool<MLineVertex>, IObjectList<MLineVertex>, IEnumerable<MLineVertex>
	{
		// Private fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<MLineVertex>          items;  // Items


		internal MLineVertexList()
		{
			items = new List<MLineVertex>();
		}


	// Public properties
		public int Count
		{
			get {return(items.Count);}
		}


		/// <summary>
		/// An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the inner List.
		/// </summary>
		public MLineVertex this[int index]
		{
			get {return(items[index]);}
		}


	// IEntityPool methods
		void IEntityPool<MLineVertex>.AddFromPool(MLineVertex item)
		{
			items.Add(item);
		}


	// IEnumerable methods
		public IEnumerator<MLineVertex> GetEnumerator()
		{
			return(new MLineVertexList.Enumerator(items));
		}


		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return(new MLineVertexList.Enumerator(items));
		}


		/// <summary>
		/// Delegates MoveNext, Current and Reset to the List enumerator, so changing the list
		/// during enumeration makes MoveNext throw InvalidOperationException.
		/// </summary>
		private sealed class Enumerator : System.Collections.IEnumerator, IDisposable, IEnumerator<MLineVertex>
		{
		// Private fields
			private List<MLineVertex> list; // _list
			private IEnumerator<MLineVertex> inner; // _ie


			public Enumerator(List<MLineVertex> list)
			{
				this.list = list;
				inner = (IEnumerator<MLineVertex>)this.list.GetEnumerator();
			}


		// Public properties
			public MLineVertex Current
			{
				get
				{
					MLineVertex v = inner.Current;
					return(v);
				}
			}


			object System.Collections.IEnumerator.Current
			{
				get {return(Current);}
			}


		// Public methods
			public bool MoveNext()
			{
				return(inner.MoveNext());
			}


			public void Reset()
			{
				inner.Reset();
			}


			/// <summary>
			/// Does nothing; the inner enumerator is left undisposed.
			/// </summary>
			public void Dispose()
			{
			}
		}
	} // End of class
}
