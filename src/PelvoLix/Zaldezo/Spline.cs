using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// A curve defined by control points. The nature of the curve (B-spline, Bezier or NURBS)
    /// is determined from the control data.
    /// </summary>
    /// <remarks>
    /// A curve is a three dimensional entity.
    /// The OCS is the same as the WCS.
    /// 
    /// A spline may be created from fit points, from control points or from knots. If it is created from fit points
    /// it contains fit points, a starting and an ending tangent.
    /// 
    /// A spline may be closed. In this case it defines n closed area.
    /// 
    /// A spline curve is defined by its degree, its control points and its knot vector.
    /// The number of control points and knots is determined by the degree.
    /// 
    /// The simplest and most common curve is that of degree 3, also known as cubic. The curve is defined by four control
    /// points and eight knots. The first four knots are usually the same value, as are the last four knots.
    /// 
    /// The values ranges of knots are between 0 and m-2*p, m is the count of knots and p is the spline orders or degree plus one. For a cubic spline, the
    /// knot vector is 0, 0, 0, 0, 1, 1, 1, 1
    /// 
    /// When the knots for a curve of degree p are equally spaced we have a uniform spline.
    /// Knots vector for a uniform cubic spline = {0, 1, 2, 3, 4, 5, 6, 7}.
    /// Knots vector for a uniform cubic spline with 5 control points = {0, 1, 2, 3, 4, 5, 6, 7, 8}.
    /// It can be seen that with a uniform spline performs repeated operations simply using a different offset.
    /// 
    /// </remarks>
    public class Spline : DrawingEntity
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ControlPoint3dList controlPoints;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEntityPool<ControlPoint3d> addControlPoints;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DoubleList knots;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEntityPool<double> addKnot;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3dList fitPoints;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEntityPool<Point3d> addFit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool closed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool periodic;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool rational;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double knotTolerance;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double controlTolerance;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double fitTolerance;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool haveWeights;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int degree;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d startTangent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d endTangent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SplineType type;

        /// <summary>
        /// The public lists are exposed read-only, while each pool field points at the same list so
        /// the decoders can append to it. All three tolerances start at 1e-10 and keep that value
        /// unless the stored data replaces them.
        /// </summary>
        internal Spline(Drawing drawing)
            : base(drawing)
        {
            this.controlPoints = new ControlPoint3dList();
            this.addControlPoints = this.controlPoints;
            this.knots = new DoubleList();
            this.addKnot = this.knots;
            this.fitPoints = new Point3dList();
            this.addFit = this.fitPoints;
            this.knotTolerance = 0.0000000001;
            this.controlTolerance = 0.0000000001;
            this.fitTolerance = 0.0000000001;
            this.objectKind = ObjectType.Spline;
        }

        #region public properties
        /// <summary>
        /// Declares the type of spline (from control points or fit points)
        /// </summary>
        public SplineType SplineType
        {
            get { return this.type; }
        }

        /// <summary>
        /// The control points of the curve
        /// </summary>
        public ControlPoint3dList ControlPoints
        {
            get { return this.controlPoints; }
        }

        /// <summary>
        /// The fit points of the curve
        /// </summary>
        public Point3dList FitPoints
        {
            get { return this.fitPoints; }
        }

        /// <summary>
        /// Is the curve is closed.
        /// </summary>
        public bool IsClosed
        {
            get { return this.closed; }
        }

        /// <summary>
        /// Flag for periodic splines
        /// </summary>
        /// <remarks>
        /// For periodic splines the control points and knots at the end must be repeated.
        /// The first two knots must be 0 and 1, knot 2 is 0 + 1 / n knots, the last but two is 1 - 1 / n knots,
        /// the next two are 1. Control point 1 equals the control points at n - 1, control point 2 equals n, point 3 equals n + 1.
        /// 
        /// See also the flag 'closed'.
        /// </remarks>
        public bool IsPeriodic
        {
            get { return this.periodic; }
        }

        /// <summary>
        /// Gets whether the curve is rational, this is, that the weight flag is set
        /// </summary>
        /// <remarks>
        /// In order to utilize the advantages of NURBS technology, the control points must have a fourth dimension or weight, which represents
        /// the probability to influence the curve by the control point. This means that the control points not only have coordinates on X, Y and Z
        /// directions to construct the curve but also a relative weight representing how strong is that point in the construction of the curve.
        /// </remarks>
        public bool IsRational
        {
            get { return this.rational; }
        }

        /// <summary>
        /// Gets the tolerance to compare knots
        /// </summary>
        public double KnotTolerance
        {
            get { return this.knotTolerance; }
        }

        /// <summary>
        /// Gets the tolerance to compare control point coordinates
        /// </summary>
        public double ControlTolerance
        {
            get { return this.controlTolerance; }
        }

        /// <summary>
        /// Gets the fit tolerance
        /// </summary>
        public double FitTolerance
        {
            get { return this.fitTolerance; }
        }

        /// <summary>
        /// Gets teh knots of the spline
        /// </summary>
        public DoubleList Knots
        {
            get { return this.knots; }
        }

        /// <summary>
        /// Gets the degree of the spline
        /// </summary>
        public int Degree
        {
            get { return this.degree; }
        }

        /// <summary>
        /// Gets the tangent at the start point of the spline
        /// </summary>
        public Point3d StartTangent
        {
            get { return this.startTangent; }
        }

        /// <summary>
        /// Gets the tangent at the end point of the spline
        /// </summary>
        public Point3d EndTangent
        {
            get { return this.endTangent; }
        }
        #endregion public properties
        /// <summary>
        /// Only R15, R18, R21, R24 and R27 are decoded; for any other version the method returns
        /// with the entity unchanged. R18 and R21 share the R15 layout.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion version)
        {
            if (version == FileVersion.R15)
            {
                decodeSplineR15(data);
                return;
            }

            if (version == FileVersion.R18)
            {
                decodeSplineR15(data);
                return;
            }

            if (version == FileVersion.R21)
            {
                decodeSplineR15(data);
                return;
            }

            if (version == FileVersion.R24)
            {
                decodeSplineR24(data);
                return;
            }

            if (version == FileVersion.R27)
            {
                decodeSplineR27(data);
                return;
            }
        }

        /// <summary>
        /// Reads a spline stored in the R15, R18 or R21 layout: header, common entity data, the
        /// degree, then either fit data or control data, and finally the handles.
        /// </summary>
        private void decodeSplineR15(byte[] data)
        {
            int fitPointCount, i, controlPointCount, knotCount, isRatio;
            Point3d cPoint;
            double weight;
            int flag;


            BitStream r = new BitStream(data);
            //Pass the common header sections:
            int size, startPos;
            r.ReadCompactInt32WithLength(out startPos);
            r.ReadCompactSmallInt();
            size = r.ReadInt32();
            this.ReadEntity(r);
            flag = r.ReadSmallTagged();
            this.degree = r.ReadSmallTagged();
            fitPointCount = 0;
            controlPointCount = 0;
            knotCount = 0;
            isRatio = 0;
            // Flag 2 means the curve is stored by fit points and flag 1 by control points. Any
            // other value reads no curve data, leaving the type, tangents and lists as they were,
            // and moves on to the handles.
            if (flag == 2)
            {
                this.type = SplineType.FitPoints;
                this.fitTolerance = r.ReadDoubleTagged();
                this.startTangent = r.ReadPoint3dDouble();
                this.endTangent = r.ReadPoint3dDouble();
                fitPointCount = r.ReadSmallTagged();
                for (i = 0; i < fitPointCount; i++)
                {
                    this.addFit.AddFromPool(r.ReadPoint3dDouble());
                }

                //check if the spline is closed:
                this.closed = false;
                // Closure is derived, not read: the curve counts as closed only when the first and
                // last fit points match exactly in all three coordinates, with no tolerance. An
                // empty fit point list leaves it open.
                if (fitPointCount > 0
                    && this.fitPoints[0].X == this.fitPoints[fitPointCount - 1].X
                    && this.fitPoints[0].Y == this.fitPoints[fitPointCount - 1].Y
                    && this.fitPoints[0].Z == this.fitPoints[fitPointCount - 1].Z)
                {
                    this.closed = true;
                }
            }
            else if (flag == 1)
            {
                // Splines stored by control points carry no tangents, so both are set to zero.
                this.startTangent = new Point3d(0, 0, 0);
                this.endTangent = new Point3d(0, 0, 0);
                this.type = SplineType.ControlPoints;
                this.rational = r.ReadOneBit() == 0 ? false : true;
                this.closed = r.ReadOneBit() == 0 ? false : true;
                this.periodic = r.ReadOneBit() == 0 ? false : true;
                this.knotTolerance = r.ReadDoubleTagged();
                this.controlTolerance = r.ReadDoubleTagged();
                knotCount = r.ReadSmallTagged();
                controlPointCount = r.ReadSmallTagged();
                // This bit, not the rational flag above, decides whether a weight follows each
                // control point, so the two are read and kept separately.
                isRatio = r.ReadOneBit();
                // Knots come before all control points in the stream; reading them in the other
                // order would misalign every later field.
                for (i = 0; i < knotCount; i++)
                {
                    this.addKnot.AddFromPool(r.ReadDoubleTagged());
                }

                for (i = 0; i < controlPointCount; i++)
                {
                    cPoint = r.ReadPoint3dDouble();
                    if (isRatio == 1)
                    {
                        weight = r.ReadDoubleTagged();
                    }
                    else
                    {
                        // Without stored weights every control point gets -1.0, so a negative
                        // weight marks a point whose weight was absent rather than a weight read
                        // from the file.
                        weight = -1.0;
                    }

                    ControlPoint3d c = new ControlPoint3d();
                    c.SetPoint(cPoint);
                    c.SetWeight(weight);
                    this.addControlPoints.AddFromPool(c);
                }
            }

            // In R15 to R21 the stored size gives the end of the entity data, and the handles
            // follow it; the reader must be repositioned because the fields read above need not
            // end exactly there.
            r = this.SeekBitPosition(size, startPos, data);
            this.ReadHandles(r);
        }

        /// <summary>
        /// Reads a spline stored in the R24 layout, which places the handle stream from a separate
        /// size value at the end of the object.
        /// </summary>
        private void decodeSplineR24(byte[] data)
        {
            int fitPointCount, i, controlPointCount, knotCount, isRatio;
            Point3d cPoint;
            double weight;
            int flag;


            BitStream r = new BitStream(data);
            //Pass the common header sections:
            int size, startPos;
            size = r.ReadCompactInt32WithLength(out startPos);
            int lengthSize;
            // R24 and later store the size of the handle stream after the object size; the handle
            // stream sits at the end of the object, so its bit offset is the object size in bits
            // minus this size. For example, a 40 byte object with 72 handle bits puts the handles
            // at bit 320 - 72 = 248.
            int handleBitSize = (int)r.ReadVarUInt64WithLength(out lengthSize);
            // Bit offsets for the handle stream are counted from the first byte after both length
            // prefixes, so the width of the second prefix is added to the start of the first.
            int dataStart = startPos + lengthSize;
            int handleBitOffset = size * 8 - handleBitSize;
            r.ReadTaggedInt();
            this.ReadEntity(r);
            flag = r.ReadSmallTagged();
            this.degree = r.ReadSmallTagged();
            fitPointCount = 0;
            controlPointCount = 0;
            knotCount = 0;
            isRatio = 0;
            if (flag == 2)
            {
                this.type = SplineType.FitPoints;
                this.fitTolerance = r.ReadDoubleTagged();
                this.startTangent = r.ReadPoint3dDouble();
                this.endTangent = r.ReadPoint3dDouble();
                fitPointCount = r.ReadSmallTagged();
                for (i = 0; i < fitPointCount; i++)
                {
                    this.addFit.AddFromPool(r.ReadPoint3dDouble());
                }

                //check if the spline is closed:
                this.closed = false;
                if (fitPointCount > 0
                    && this.fitPoints[0].X == this.fitPoints[fitPointCount - 1].X
                    && this.fitPoints[0].Y == this.fitPoints[fitPointCount - 1].Y
                    && this.fitPoints[0].Z == this.fitPoints[fitPointCount - 1].Z)
                {
                    this.closed = true;
                }
            }
            else if (flag == 1)
            {
                this.startTangent = new Point3d(0, 0, 0);
                this.endTangent = new Point3d(0, 0, 0);
                this.type = SplineType.ControlPoints;
                this.rational = r.ReadOneBit() == 0 ? false : true;
                this.closed = r.ReadOneBit() == 0 ? false : true;
                this.periodic = r.ReadOneBit() == 0 ? false : true;
                this.knotTolerance = r.ReadDoubleTagged();
                this.controlTolerance = r.ReadDoubleTagged();
                knotCount = r.ReadSmallTagged();
                controlPointCount = r.ReadSmallTagged();
                isRatio = r.ReadOneBit();
                for (i = 0; i < knotCount; i++)
                {
                    this.addKnot.AddFromPool(r.ReadDoubleTagged());
                }

                for (i = 0; i < controlPointCount; i++)
                {
                    cPoint = r.ReadPoint3dDouble();
                    if (isRatio == 1)
                    {
                        weight = r.ReadDoubleTagged();
                    }
                    else
                    {
                        weight = -1.0;
                    }

                    ControlPoint3d c = new ControlPoint3d();
                    c.SetPoint(cPoint);
                    c.SetWeight(weight);
                    this.addControlPoints.AddFromPool(c);
                }
            }

            // Seeking by the computed handle offset skips any trailing data not read above, so the
            // handles are read from the right place even if the entity body was only partly
            // decoded.
            r = this.SeekBitPosition(handleBitOffset, dataStart, data);
            this.ReadHandles(r);
        }

        /// <summary>
        /// Reads a spline stored in the R27 layout, which holds two extra fields after the flag and
        /// before the degree.
        /// </summary>
        private void decodeSplineR27(byte[] data)
        {
            int fitPointCount, i, controlPointCount, knotCount, isRatio;
            Point3d cPoint;
            double weight;
            int flag;


            BitStream r = new BitStream(data);
            //Pass the common header sections:
            int size, startPos;
            size = r.ReadCompactInt32WithLength(out startPos);
            int lengthSize;
            int handleBitSize = (int)r.ReadVarUInt64WithLength(out lengthSize);
            int dataStart = startPos + lengthSize;
            int handleBitOffset = size * 8 - handleBitSize;
            r.ReadTaggedInt();
            this.ReadEntity(r);
            flag = r.ReadSmallTagged();
            // This value is read only to advance the reader past it.
            r.ReadSmallTagged(); //this one is not mentioned in the documentaiton
            int unknownField2 = r.ReadSmallTagged(); //this one is not mentioned in the documentaiton
            this.degree = r.ReadSmallTagged();
            fitPointCount = 0;
            controlPointCount = 0;
            knotCount = 0;
            isRatio = 0;
            // In R27 the fit or control choice is taken from the second extra field instead of the
            // flag read first: 15 means control points, and every other value is read as fit
            // points. The original flag value is overwritten and never used.
            if (unknownField2 == 15)
            {
                flag = 1;
            }
            else
            {
                flag = 2;
            }

            if (flag == 2)
            {
                this.type = SplineType.FitPoints;
                this.fitTolerance = r.ReadDoubleTagged();
                this.startTangent = r.ReadPoint3dDouble();
                this.endTangent = r.ReadPoint3dDouble();
                fitPointCount = r.ReadSmallTagged();
                for (i = 0; i < fitPointCount; i++)
                {
                    this.addFit.AddFromPool(r.ReadPoint3dDouble());
                }

                //check if the spline is closed:
                this.closed = false;
                if (fitPointCount > 0
                    && this.fitPoints[0].X == this.fitPoints[fitPointCount - 1].X
                    && this.fitPoints[0].Y == this.fitPoints[fitPointCount - 1].Y
                    && this.fitPoints[0].Z == this.fitPoints[fitPointCount - 1].Z)
                {
                    this.closed = true;
                }
            }
            else if (flag == 1)
            {
                this.startTangent = new Point3d(0, 0, 0);
                this.endTangent = new Point3d(0, 0, 0);
                this.type = SplineType.ControlPoints;
                this.rational = r.ReadOneBit() == 0 ? false : true;
                this.closed = r.ReadOneBit() == 0 ? false : true;
                this.periodic = r.ReadOneBit() == 0 ? false : true;
                this.knotTolerance = r.ReadDoubleTagged();
                this.controlTolerance = r.ReadDoubleTagged();
                knotCount = r.ReadSmallTagged();
                controlPointCount = r.ReadSmallTagged();
                isRatio = r.ReadOneBit();
                for (i = 0; i < knotCount; i++)
                {
                    this.addKnot.AddFromPool(r.ReadDoubleTagged());
                }

                for (i = 0; i < controlPointCount; i++)
                {
                    cPoint = r.ReadPoint3dDouble();
                    if (isRatio == 1)
                    {
                        weight = r.ReadDoubleTagged();
                    }
                    else
                    {
                        weight = -1.0;
                    }

                    ControlPoint3d c = new ControlPoint3d();
                    c.SetPoint(cPoint);
                    c.SetWeight(weight);
                    this.addControlPoints.AddFromPool(c);
                }
            }

            r = this.SeekBitPosition(handleBitOffset, dataStart, data);
            this.ReadHandles(r);
        }
    }
}
