using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
	/// <summary>A collection of System.Double objects.</summary>
	public class DoubleList : IEntityPool<double>, IEnumerable, IObjectList<double>, IEnumerable<double>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<double> doubleList;

		/// <summary>
		/// This method creates a collection of System.Double items.
		/// </summary>
		internal DoubleList()
		{
			// Values keep insertion order and are never sorted. Duplicates are kept.
			doubleList = new List<double>();
		}

		#region IEnumerable<double> Members
		/// <summary>Gets the number of items in the collection.</summary>
		public int Count
		{
			get
			{
				return doubleList.Count;
			}
		}

		/// <summary>Provides access to the contents of the collection by index.</summary>
		/// <param name="index">A valid index within the collection</param>
		public double this[int index]
		{
			get
			{
				return (doubleList[index]);
			}
		}

		void IEntityPool<double>.AddFromPool(double item)
		{
			// Values are appended as they are read. Callers can only read them through the indexer
			// or by enumerating.
			doubleList.Add(item);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new DoubleEnumerator(doubleList);
		}

		/// <summary>Implementation of IEnumerator for DoubleList.</summary>
		public IEnumerator<double> GetEnumerator()
		{
			return new DoubleEnumerator(doubleList);
		}

		#endregion

		private sealed class DoubleEnumerator : IEnumerator, IDisposable, IEnumerator<double>
		{
			private List<double> valueList;
			private IEnumerator<double> valueEnumerator;

			public DoubleEnumerator(List<double> values)
			{
				valueList = values;
				// The enumerator wraps the live list, so any addition during enumeration makes
				// MoveNext throw InvalidOperationException.
				valueEnumerator = valueList.GetEnumerator();
			}

			public double Current
			{
				get
				{
					// Before the first MoveNext or after the end, the List enumerator yields 0
					// rather than throwing.
					double current = valueEnumerator.Current;
					return current;
				}
			}

			object IEnumerator.Current
			{
				get
				{
					// The double is boxed here for callers using the non-generic interface.
					return Current;
				}
			}

			public bool MoveNext()
			{
				return valueEnumerator.MoveNext();
			}

			public void Reset()
			{
				valueEnumerator.Reset();
			}

			public void Dispose()
			{
				valueEnumerator.Dispose();
			}
		}
	}
}
