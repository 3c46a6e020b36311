/*
 * Holds a read-only 3D point with its weight, and an ordered list of such points. Code inside the
 * assembly builds each point with SetPoint and SetWeight and appends it through the list's
 * explicitly implemented IEntityPool method. Public code only reads: Count, the indexer and
 * foreach. The nested enumerator delegates to the inner list's enumerator, so iteration follows
 * insertion order.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// A 3D Point Object.
    /// </summary>
    public class ControlPoint3d
    {
        #region private fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d point;

        /// <summary>
        /// Reads as 0 until SetWeight is called, because no other code path assigns it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double weight;

        #endregion

        /// <summary>
        /// Internal construction means public callers never create points. They only obtain them
        /// from a filled list.
        /// </summary>
        internal ControlPoint3d()
        {
        }

        /// <summary>
        /// Gets the X,Y,Z Coordinates of the point.
        /// </summary>
        public Point3d Point
        {
            get { return this.point; }
        }

        /// <summary>
        /// Gets the Weight of the point.
        /// </summary>
        public double Weight
        {
            get { return this.weight; }
        }

        #region internal methods

        /// <summary>
        /// Internal setter. It stores the argument as is, with no validation, and may be called
        /// more than once, in which case the last value wins.
        /// </summary>
        internal void SetPoint(Point3d point)
        {
            this.point = point;
        }

        internal void SetWeight(double weight)
        {
            this.weight = weight;
        }

        #endregion
    }

    /// <summary>
    /// A collection of 3D point objects.
    /// </summary>
    public class ControlPoint3dList : IEntityPool<ControlPoint3d>, IObjectList<ControlPoint3d>, System.Collections.Generic.IEnumerable<ControlPoint3d>
    {
        #region private fields

        /// <summary>
        /// The only storage for the collection. Each enumerator holds a reference to this same
        /// list, not a copy.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Collections.Generic.List<ControlPoint3d> mList;

        #endregion

        #region internal constructors

        internal ControlPoint3dList()
        {
            this.mList = new System.Collections.Generic.List<ControlPoint3d>();
        }

        #endregion

        /// <summary>
        /// Gets the number of points in this collection.
        /// </summary>
        public int Count
        {
            get
            {
                return this.mList.Count;
            }
        }

        /// <summary>
        /// Gets the index'th point in this collection.
        /// </summary>
        public ControlPoint3d this[int index]
        {
            get
            {
                // An index outside 0 to Count-1 raises ArgumentOutOfRangeException from the inner
                // list.
                return this.mList[index];
            }
        }

        /// <summary>
        /// Reachable only through an IEntityPool reference, which keeps the public surface
        /// read-only. Entries are appended in call order, with no check for null or duplicates.
        /// </summary>
        void IEntityPool<ControlPoint3d>.AddFromPool(ControlPoint3d element)
        {
            this.mList.Add(element);
        }

        /// <summary>
        /// returns an object that can be used to enumerate this collection using a foreach loop.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ControlPoint3d> GetEnumerator()
        {
            return new ControlPoint3dEnumerator(this.mList);
        }

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new ControlPoint3dEnumerator(this.mList);
        }

        #endregion

        /// <summary>
        /// Forwards Current, MoveNext, Reset and Dispose to the wrapped List enumerator. Changing
        /// the list during a walk makes MoveNext throw InvalidOperationException.
        /// </summary>
        private sealed class ControlPoint3dEnumerator : System.Collections.Generic.IEnumerator<ControlPoint3d>
        {
            private System.Collections.Generic.List<ControlPoint3d> list;

            private System.Collections.Generic.IEnumerator<ControlPoint3d> enumerator;

            public ControlPoint3dEnumerator(System.Collections.Generic.List<ControlPoint3d> list)
            {
                this.list = list;
                this.enumerator = this.list.GetEnumerator();
            }

            public ControlPoint3d Current
            {
                get
                {
                    return this.enumerator.Current;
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
