/*
 * Holds one circular arc of a hatch boundary path: a center, a radius, start and end angles and a
 * winding direction. The internal setters fill each field on its own, and the public properties
 * only read the fields back. A field keeps its default (zero, false or a default Point3d) until
 * its setter runs. The constructor writes the inherited type tag, so code holding a
 * HatchPathSegment can see which subclass it has before casting.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class HatchCircularArcSegment : HatchPathSegment
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d center;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double radius;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double startAngle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double endAngle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isCounterClockwise;

        /// <summary>
        /// The base constructor leaves the type tag unset, so each subclass must write its own tag
        /// here.
        /// </summary>
        internal HatchCircularArcSegment()
        {
            this.segmentType = SegmentType.HatchCircularArcSegment;
        }

        #region Properties

        public Point3d Center
        {
            get
            {
                return this.center;
            }
        }
        public double Radius
        {
            get
            {
                return this.radius;
            }
        }
        public double StartAngle
        {
            get
            {
                return this.startAngle;
            }
        }
        public double EndAngle
        {
            get
            {
                return this.endAngle;
            }
        }
        public bool IsCounterClockwise
        {
            get
            {
                return this.isCounterClockwise;
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Z comes from the separate elevation argument, not from the 2D point. For example, point
        /// (2, 3) with elevation 5 gives a center of (2, 3, 5).
        /// </summary>
        internal void SetCenter(Point2d point, double elevation)
        {
            this.center = new Point3d();
            this.center.X = point.X;
            this.center.Y = point.Y;
            this.center.Z = elevation;
        }

        /// <summary>
        /// Stored as given, with no range check, so zero or negative radii pass through unchanged.
        /// </summary>
        internal void SetRadius(double value)
        {
            this.radius = value;
        }

        internal void SetStartAngle(double value)
        {
            this.startAngle = value;
        }

        internal void SetEndAngle(double value)
        {
            this.endAngle = value;
        }

        /// <summary>
        /// Any non-zero value counts as counter-clockwise. For example, 0 gives false, while 1 or
        /// -1 both give true.
        /// </summary>
        internal void SetCounterClockwise(int value)
        {
            if (value == 0)
            {
                this.isCounterClockwise = false;
                return;
            }
            this.isCounterClockwise = true;
        }

        #endregion

    }
}
