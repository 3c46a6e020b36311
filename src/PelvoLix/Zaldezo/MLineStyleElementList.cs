/*
 * Ordered list of the elements of one multiline style. Callers can only read and enumerate it;
 * items are appended solely through the explicit IEntityPool.AddFromPool, which the style reader
 * reaches through its pool field. Enumeration wraps the inner List enumerator, so it yields items
 * in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class MLineStyleElementList : System.Collections.IEnumerable, IEntityPool<MLineStyleElement>, IObjectList<MLineStyleElement>, IEnumerable<MLineStyleElement>
	{
		// Private fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<MLineStyleElement>    items;  // Items


		internal MLineStyleElementList()
		{
			items = new List<MLineStyleElement>();
		}


	// Public properties
		public int Count
		{
			get {return(items.Count);}
		}


		/// <summary>
		/// Follows List rules: an index outside 0 to Count-1 throws ArgumentOutOfRangeException.
		/// </summary>
		public MLineStyleElement this[int index]
		{
			get {return(items[index]);}
		}


	// IEntityPool methods
		void IEntityPool<MLineStyleElement>.AddFromPool(MLineStyleElement item)
		{
			items.Add(item);
		}


	// IEnumerable methods
		public IEnumerator<MLineStyleElement> GetEnumerator()
		{
			return(new MLineStyleElementList.Enumerator(items));
		}


		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return(new MLineStyleElementList.Enumerator(items));
		}


		/// <summary>
		/// Thin adapter over the List enumerator, so adding an item while enumerating makes the
		/// next MoveNext throw InvalidOperationException.
		/// </summary>
		private sealed class Enumerator : System.Collections.IEnumerator, IDisposable, IEnumerator<MLineStyleElement>
		{
		// Private fields
			private List<MLineStyleElement>    list;  // _list
			private IEnumerator<MLineStyleElement>     inner;  // _ie


			public Enumerator(List<MLineStyleElement> list)
			{
				this.list = list;
				inner = (IEnumerator<MLineStyleElement>)this.list.GetEnumerator();
			}


		// Public properties
			public MLineStyleElement Current
			{
				get
				{
					MLineStyleElement v = inner.Current;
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
			/// Does nothing; the inner enumerator is never disposed.
			/// </summary>
			public void Dispose()
			{
			}
		}
	} // End of class
}
