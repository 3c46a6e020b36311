/*
 * Holds a spline edge of a hatch boundary: a degree, rational and periodic flags, knot values,
 * control points, fit points, and start and end tangents. Each of the three sequences has a public
 * list and a private pool field that refer to the same object. The Add methods append through the
 * pool, so items appear in the public lists in call order. Scalars and tangents are overwritten by
 * their setters. Tangents start at (0, 0), the degree at 0 and both flags at false. Each list
 * holds exactly what was added, and nothing here compares list lengths with the degree.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class HatchSplineSegment : HatchPathSegment
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int degree;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isRational;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isPeriodic;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DoubleList knots;
        /// <summary>
        /// Same object as knots, typed as a pool so the class can append to it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEntityPool<double> knotPool;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ControlPoint2dList controlPoints;
        /// <summary>
        /// Same object as controlPoints, used only for appending.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEntityPool<ControlPoint2d> controlPointPool;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2dList fitPoints;
        /// <summary>
        /// Same object as fitPoints, used only for appending.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEntityPool<Point2d> fitPointPool;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d startTangent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d endTangent;

        /// <summary>
        /// Each pool field is assigned the list created just before it, which is what ties the pool
        /// view to the public property. Tangents get an explicit (0, 0), so reading them before
        /// their setters run gives a zero vector.
        /// </summary>
        internal HatchSplineSegment()
        {
            this.segmentType = SegmentType.HatchSplineSegment;
            this.knots = new DoubleList();
            this.knotPool = this.knots;
            this.controlPoints = new ControlPoint2dList();
            this.controlPointPool = this.controlPoints;
            this.fitPoints = new Point2dList();
            this.fitPointPool = this.fitPoints;
            this.startTangent = new Point2d(0.0, 0.0);
            this.endTangent = new Point2d(0.0, 0.0);
        }

        #region Properties

        public Point2dList FitPoints
        {
            get
            {
                return this.fitPoints;
            }
        }
        public Point2d StartTangent
        {
            get
            {
                return this.startTangent;
            }
        }
        public Point2d EndTangent
        {
            get
            {
                return this.endTangent;
            }
        }
        public int Degree
        {
            get
            {
                return this.degree;
            }
        }
        public bool IsRational
        {
            get
            {
                return this.isRational;
            }
        }
        public bool IsPeriodic
        {
            get
            {
                return this.isPeriodic;
            }
        }
        public DoubleList Knots
        {
            get
            {
                return this.knots;
            }
        }
        public ControlPoint2dList ControlPoints
        {
            get
            {
                return this.controlPoints;
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Appended in call order, so the knot sequence matches the order of the calls. Repeated
        /// knot values are kept as separate entries.
        /// </summary>
        internal void AddKnot(double value)
        {
            this.knotPool.AddFromPool(value);
        }

        /// <summary>
        /// Appends one control point at the end of ControlPoints.
        /// </summary>
        internal void AddControlPoint(ControlPoint2d point)
        {
            this.controlPointPool.AddFromPool(point);
        }

        /// <summary>
        /// Appends one fit point. Fit points are stored separately from control points, so adding
        /// one does not change the other list.
        /// </summary>
        internal void AddFitPoint(Point2d point)
        {
            this.fitPointPool.AddFromPool(point);
        }

        /// <summary>
        /// Stored without checking it against the knot or control point counts.
        /// </summary>
        internal void SetDegree(int value)
        {
            this.degree = value;
        }

        /// <summary>
        /// Replaces the (0, 0) default.
        /// </summary>
        internal void SetStartTangent(Point2d value)
        {
            this.startTangent = value;
        }

        internal void SetEndTangent(Point2d value)
        {
            this.endTangent = value;
        }

        /// <summary>
        /// Zero gives false and any other integer gives true. For example, 1 marks the spline
        /// rational.
        /// </summary>
        internal void SetRational(int value)
        {
            if (value == 0)
            {
                this.isRational = false;
                return;
            }
            this.isRational = true;
        }

        /// <summary>
        /// Same rule as SetRational: for example, 0 leaves the spline non-periodic and -1 makes it
        /// periodic.
        /// </summary>
        internal void SetPeriodic(int value)
        {
            if (value == 0)
            {
                this.isPeriodic = false;
                return;
            }
            this.isPeriodic = true;
        }

        #endregion

    }
}
