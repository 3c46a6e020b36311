/*
 * Holds a read-only 2D point paired with a weight, and an ordered list of such points. Code inside
 * the assembly creates a point, fills it through SetPoint and SetWeight, and then appends it to a
 * ControlPoint2dList through that list's IEntityPool side. Public callers can only count, index
 * and enumerate. Enumeration wraps the inner list's own enumerator, so points come back in the
 * order they were added.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// A 2D Point Object.
    /// </summary>
    public class ControlPoint2d
    {
        #region private fields

        /// <summary>
        /// Left as the type's default until SetPoint assigns it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d point;

        /// <summary>
        /// Stays at 0, the double default, until SetWeight runs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double weight;

        #endregion

        /// <summary>
        /// The constructor is internal, so only the assembly can create points. Callers outside it
        /// receive them already filled.
        /// </summary>
        internal ControlPoint2d()
        {
        }

        /// <summary>
        /// Gets the X,Y Coordinates of the point.
        /// </summary>
        public Point2d Point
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
        /// Setters are internal, which keeps Point and Weight read-only for public callers. Nothing
        /// checks the values, so whatever the builder passes is stored as given.
        /// </summary>
        internal void SetPoint(Point2d point)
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
    /// A collection of 2D point objects.
    /// </summary>
    public class ControlPoint2dList : IEntityPool<ControlPoint2d>, IObjectList<ControlPoint2d>, System.Collections.Generic.IEnumerable<ControlPoint2d>
    {
        #region private fields

        /// <summary>
        /// The list's only storage, shared by reference with every enumerator it hands out. Its
        /// order is the order of the AddFromPool calls.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Collections.Generic.List<ControlPoint2d> mList;

        #endregion

        #region internal constructors

        internal ControlPoint2dList()
        {
            this.mList = new System.Collections.Generic.List<ControlPoint2d>();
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
        public ControlPoint2d this[int index]
        {
            get
            {
                // The inner list throws ArgumentOutOfRangeException for an index below 0 or not
                // less than Count.
                return this.mList[index];
            }
        }

        /// <summary>
        /// Because this is an explicit implementation, adding needs a reference typed as
        /// IEntityPool, so public callers cannot add. Duplicates and null are appended without any
        /// check.
        /// </summary>
        void IEntityPool<ControlPoint2d>.AddFromPool(ControlPoint2d element)
        {
            this.mList.Add(element);
        }

        /// <summary>
        /// returns an object that can be used to enumerate this collection using a foreach loop.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ControlPoint2d> GetEnumerator()
        {
            return new ControlPoint2dEnumerator(this.mList);
        }

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new ControlPoint2dEnumerator(this.mList);
        }

        #endregion

        /// <summary>
        /// A thin wrapper that forwards every call to the inner List enumerator. Adding to the list
        /// while an enumeration is running makes the next MoveNext throw InvalidOperationException,
        /// as List enumerators do.
        /// </summary>
        private sealed class ControlPoint2dEnumerator : System.Collections.Generic.IEnumerator<ControlPoint2d>
        {
            private System.Collections.Generic.List<ControlPoint2d> list;

            private System.Collections.Generic.IEnumerator<ControlPoint2d> enumerator;

            public ControlPoint2dEnumerator(System.Collections.Generic.List<ControlPoint2d> list)
            {
                this.list = list;
                this.enumerator = this.list.GetEnumerator();
            }

            public ControlPoint2d Current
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
