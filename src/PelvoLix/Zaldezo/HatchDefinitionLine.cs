/*
 * Describes one line of a hatch pattern definition: an angle, an origin point, an offset between
 * repeats and a list of dash values. Dash values are appended one at a time through AddDash. The
 * public Dashes property returns the same list object, so added values appear there in call order.
 * The other setters only overwrite their field.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class HatchDefinitionLine
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DoubleList dashes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEntityPool<double> dashPool;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double angle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d originPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d offset;

        internal HatchDefinitionLine()
        {
            this.dashes = new DoubleList();
            // Both fields point to one list instance. The pool view is kept only for appending, so
            // anything added through it is visible through Dashes.
            this.dashPool = this.dashes;
        }

        #region Properties

        public DoubleList Dashes
        {
            get
            {
                return this.dashes;
            }
        }
        public double Angle
        {
            get
            {
                return this.angle;
            }
        }
        public Point2d OriginPoint
        {
            get
            {
                return this.originPoint;
            }
        }
        public Point2d Offset
        {
            get
            {
                return this.offset;
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Appends through the pool view of the shared list. Repeated values are kept as separate
        /// entries in the order the calls arrive.
        /// </summary>
        internal void AddDash(double value)
        {
            this.dashPool.AddFromPool(value);
        }

        /// <summary>
        /// Overwrites any earlier angle. No normalising is done, so the value reads back exactly as
        /// it was passed.
        /// </summary>
        internal void SetAngle(double value)
        {
            this.angle = value;
        }

        internal void SetOriginPoint(Point2d value)
        {
            this.originPoint = value;
        }

        internal void SetOffset(Point2d value)
        {
            this.offset = value;
        }

        #endregion

    }
}
