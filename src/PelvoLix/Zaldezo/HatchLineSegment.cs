/*
 * Holds one straight edge of a hatch boundary as a start point and an end point. Each setter
 * builds a fresh 3D point from a 2D point plus an elevation. The two ends therefore get different
 * Z values if callers pass different elevations.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class HatchLineSegment : HatchPathSegment
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d startPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d endPoint;

        /// <summary>
        /// Tags the instance so a holder of the base type can identify it as a line.
        /// </summary>
        internal HatchLineSegment()
        {
            this.segmentType = SegmentType.HatchLineSegment;
        }

        #region Properties

        public Point3d StartPoint
        {
            get
            {
                return this.startPoint;
            }
        }
        public Point3d EndPoint
        {
            get
            {
                return this.endPoint;
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// For example, point (0, 0) with elevation 2 gives a start point of (0, 0, 2). Both ends
        /// stay at their default until they are set.
        /// </summary>
        internal void SetStartPoint(Point2d point, double elevation)
        {
            this.startPoint = new Point3d();
            this.startPoint.X = point.X;
            this.startPoint.Y = point.Y;
            this.startPoint.Z = elevation;
        }

        internal void SetEndPoint(Point2d point, double elevation)
        {
            this.endPoint = new Point3d();
            this.endPoint.X = point.X;
            this.endPoint.Y = point.Y;
            this.endPoint.Z = elevation;
        }

        #endregion

    }
}
