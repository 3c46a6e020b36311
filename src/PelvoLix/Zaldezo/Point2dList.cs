using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// A list of Point2d objects.
	/// </summary>
	public class Point2dList : IEnumerable, IEntityPool<Point2d>, IObjectList<Point2d>, IEnumerable<Point2d>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		List<Point2d> points;

		internal Point2dList()
		{
			this.points = new List<Point2d>();
		}

		/// <summary>
		/// The number of Point2d objects in the list.
		/// </summary>
		public int Count
		{
			get { return this.points.Count; }
		}

		/// <summary>
		/// The Point2d object at the specified index.
		/// </summary>
		public Point2d this[int index]
		{
			get
			{
				return this.points[index];
			}
		}

		/// <summary>
		/// Added only through the pool interface, so callers outside the assembly see the list as
		/// read-only.
		/// </summary>
		void IEntityPool<Point2d>.AddFromPool(Point2d point2d)
		{
			this.points.Add(point2d);
		}

		/// <summary>
		/// Causes the ZALDEZO.IDrawing.EntriesPool.Point2dList to be enumerated per ZALDEZO.IDrawing.EntriesPool.Point2d.
		/// </summary>
		/// <returns>IEnumerator</returns>
		public IEnumerator<Point2d> GetEnumerator()
		{
			return new Enumerator(this.points);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Enumerator(this.points);
		}

		/// <summary>
		/// Wraps the list's own enumerator so callers cannot cast back to the underlying list;
		/// adding to the list during enumeration still fails as with a plain list enumerator.
		/// </summary>
		sealed class Enumerator : IEnumerator, IDisposable, IEnumerator<Point2d>
		{
			List<Point2d> point2dList;
			IEnumerator<Point2d> enumerator;

			public Enumerator(List<Point2d> point2dList)
			{
				this.point2dList = point2dList;
				this.enumerator = this.point2dList.GetEnumerator();
			}

			public Point2d Current
			{
				get
				{
					Point2d point2d = this.enumerator.Current;
					return point2d;
				}
			}

			object IEnumerator.Current
			{
				get { return this.Current; }
			}

			public bool MoveNext()
			{
				return this.enumerator.MoveNext();
			}

			public void Reset()
			{
				this.enumerator.Reset();
			}

			public void Dispose()
			{
				this.enumerator.Dispose();
			}
		}
	}
}
