using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// A list of Point3d objects.
	/// </summary>
	public class Point3dList : IEnumerable, IEntityPool<Point3d>, IObjectList<Point3d>, IEnumerable<Point3d>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		List<Point3d> points;

		internal Point3dList()
		{
			this.points = new List<Point3d>();
		}

		/// <summary>
		/// The number of Point3d objects in the list.
		/// </summary>
		public int Count
		{
			get { return this.points.Count; }
		}

		/// <summary>
		/// The Point3d object at the specified index.
		/// </summary>
		public Point3d this[int index]
		{
			get
			{
				return this.points[index];
			}
		}

		/// <summary>
		/// The pool interface is the only way to add points, so the public surface stays read-only.
		/// </summary>
		void IEntityPool<Point3d>.AddFromPool(Point3d point)
		{
			this.points.Add(point);
		}

		/// <summary>
		/// Causes the ZALDEZO.IDrawing.EntriesPool.Point3dList to be enumerated per ZALDEZO.IDrawing.EntriesPool.Point3d.
		/// </summary>
		/// <returns>IEnumerator</returns>
		public IEnumerator<Point3d> GetEnumerator()
		{
			return new Enumerator(this.points);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Enumerator(this.points);
		}

		/// <summary>
		/// Wraps the list enumerator so the underlying list is never exposed; changes to the list
		/// during enumeration make MoveNext throw, as with a plain list.
		/// </summary>
		sealed class Enumerator : IEnumerator, IDisposable, IEnumerator<Point3d>
		{
			List<Point3d> point3dList;
			IEnumerator<Point3d> enumerator;

			public Enumerator(List<Point3d> point3dList)
			{
				this.point3dList = point3dList;
				this.enumerator = this.point3dList.GetEnumerator();
			}

			public Point3d Current
			{
				get
				{
					Point3d point3d = this.enumerator.Current;
					return point3d;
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
