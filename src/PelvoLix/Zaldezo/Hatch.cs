/*
 * Decodes a hatch entity from a bit-packed binary record and exposes the decoded values through
 * read-only properties. ReadFromBytes picks a reader by file version. Each reader walks the record
 * in a fixed order: common entity data, a gradient block from R18 on, boundary paths and their
 * segments, pattern data and definition lines, pixel size, and seed points. It then opens a fresh
 * reader at the handle section for entity handles and per-path boundary handles; the R21 and R24
 * readers also seek to a separate section for color names, the gradient name and the pattern name.
 * Lists are filled through pool fields that refer to the same list objects, and only the
 * constructor and these readers assign the fields.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Represents a 2d hatch.
	/// </summary>
	public class Hatch : DrawingEntity
	{
		#region Fields
		#region Basic
		//basic
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double elevation;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private Point3d normal;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string patternName;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isSolid;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isAssociative;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double pixelSize;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private HatchPathList paths;
		/// <summary>
		/// Refers to the same object as paths; readers add each decoded path through this pool
		/// interface while the Paths property hands out the list itself.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private IEntityPool<HatchPath> pathPool;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private HatchStyle style;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private PatternType patternType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private HatchDefinitionLineList definitionLines;
		/// <summary>
		/// Same aliasing as pathPool: definition lines added here appear in DefinitionLines.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private IEntityPool<HatchDefinitionLine> definitionLinePool;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double patternAngle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double patternScale;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double patternSpacing;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isDoubleHatched;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private Point2dList seedPoints;
		/// <summary>
		/// Same aliasing as pathPool: seed points added here appear in SeedPoints.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private IEntityPool<Point2d> seedPointPool;
		#endregion
		#region Gradient
		//gradient
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isGradient;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double gradientAngle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double gradientShift;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isSingleColor;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double gradientTint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string gradientName;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private ColorList gradientColors;
		/// <summary>
		/// Same aliasing as pathPool: colors added here appear in GradientColors, which the R21 and
		/// R24 readers later index to attach names.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private IEntityPool<Color> gradientColorPool;
		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Creates an empty hatch whose lists are ready for a reader to fill, with each pool field
		/// pointing at its list. Gradient state starts off, with an empty name and no colors. R15
		/// records have no gradient block, so these values are what remains after an R15 read.
		/// </summary>
		internal Hatch(Drawing drawing) : base(drawing)
		{
			this.paths = new HatchPathList();
			this.pathPool = this.paths;
			this.definitionLines = new HatchDefinitionLineList();
			this.definitionLinePool = this.definitionLines;
			this.seedPoints = new Point2dList();
			this.seedPointPool = this.seedPoints;
			this.objectKind = ObjectType.Hatch;
			this.isGradient = false;
			this.isSingleColor = false;
			this.gradientName = string.Empty;
			this.gradientColors = new ColorList();
			this.gradientColorPool = this.gradientColors;
		}
		#endregion

		#region Methods
		#region Gradient
		/// <summary>
		/// Gets a value indicating whether the hatch is associated with a gradient.
		/// </summary>
		public bool IsGradient
		{
			// Set only by the R18 and later readers, where any non-zero tagged value in the
			// gradient block makes it true; stays false after an R15 read.
			get
			{
				return this.isGradient;
			}
		}

		/// <summary>
		/// Gets a value representing the angle in radians.
		/// </summary>
		public double GradientAngle
		{
			get
			{
				return this.gradientAngle;
			}
		}

		/// <summary>
		/// Gets a value.
		/// </summary>
		public double GradientShift
		{
			get
			{
				return this.gradientShift;
			}
		}

		/// <summary>
		/// Gets a value indicating whether to use the first gradient color only.
		/// </summary>
		public bool IsSingleColor
		{
			get
			{
				// Like IsGradient, any non-zero tagged value read from the gradient block makes
				// this true.
				return this.isSingleColor;
			}
		}

		/// <summary>
		/// Gets a value ranging from 0.0 to 1.0 representing the tint.
		/// </summary>
		public double GradientTint
		{
			get
			{
				return this.gradientTint;
			}
		}

		/// <summary>
		/// Gets the name of the gradient.
		/// </summary>
		public string GradientName
		{
			get
			{
				// Empty after an R15 read; R18 reads it inside the gradient block, while R21 and
				// R24 read it as a wide string from the section reached by SeekRecordStart.
				return this.gradientName;
			}
		}

		/// <summary>
		/// Gets the collection of gradient colors.
		/// </summary>
		public ColorList GradientColors
		{
			get
			{
				// Holds one entry per color record, in stream order; for R21 and R24 the names of
				// named colors are attached only near the end of the read.
				return this.gradientColors;
			}
		}
		#endregion

		#region Basic
		/// <summary>
		/// Gets the elevation in the WCS.
		/// </summary>
		public double Elevation
		{
			get
			{
				// Read before the paths in every reader and passed along with each boundary point,
				// so segments built during the read already carry it.
				return this.elevation;
			}
		}

		/// <summary>
		/// Gets the normal in the WCS.
		/// </summary>
		public Point3d Normal
		{
			get
			{
				return this.normal;
			}
		}

		/// <summary>
		/// Gets the pattern name.
		/// </summary>
		public string PatternName
		{
			get
			{
				// Read from the main stream for R15 and R18, but from the string section after the
				// seed points for R21 and R24.
				return this.patternName;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the pattern is solid filled.
		/// </summary>
		public bool IsSolid
		{
			get
			{
				return this.isSolid;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the hatch is associative.
		/// </summary>
		public bool IsAssociative
		{
			get
			{
				return this.isAssociative;
			}
		}

		/// <summary>
		/// Gets a value setting pixel size used to determine when to adjust hatches during 
		/// Zoom and Pan.
		/// </summary>
		public double PixelSize
		{
			get
			{
				// Zero unless at least one boundary path had bit 4 set in its leading flags; when
				// present, it is one value for the whole hatch.
				return this.pixelSize;
			}
		}

		/// <summary>
		/// Gets the paths of the hatch. The WCS is used to describe the boundary paths.
		/// </summary>
		public HatchPathList Paths
		{
			get
			{
				// One path per path record, in stream order; boundary handles are appended to
				// these same path objects at the end of each reader.
				return this.paths;
			}
		}

		/// <summary>
		/// Gets the hatch style.
		/// </summary>
		public HatchStyle Style
		{
			get
			{
				return this.style;
			}
		}

		/// <summary>
		/// Gets the pattern type.
		/// </summary>
		public PatternType PatternType
		{
			get
			{
				// Decides which of PatternSpacing and PatternScale was read; the other is set to 0
				// when the hatch is not solid.
				return this.patternType;
			}
		}

		/// <summary>
		/// Gets the lines that define a user-specified pattern.
		/// </summary>
		public HatchDefinitionLineList DefinitionLines
		{
			get
			{
				// Empty for solid hatches, because the readers skip the whole pattern block when
				// IsSolid is true.
				return this.definitionLines;
			}
		}

		/// <summary>
		/// Gets the angle, in radians, of the pattern.
		/// </summary>
		public double PatternAngle
		{
			get
			{
				// Keeps its default for solid hatches, as do scale, spacing and IsDoubleHatched.
				return this.patternAngle;
			}
		}

		/// <summary>
		/// Gets the scale for the pattern.
		/// </summary>
		public double PatternScale
		{
			get
			{
				return this.patternScale;
			}
		}

		/// <summary>
		/// Gets the spacing for the pattern.
		/// </summary>
		public double PatternSpacing
		{
			get
			{
				return this.patternSpacing;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the pattern is double hatched.
		/// </summary>
		public bool IsDoubleHatched
		{
			get
			{
				return this.isDoubleHatched;
			}
		}

		/// <summary>
		/// Gets a collection that defines hatching by seed points instead of hatch boundaries.
		/// </summary>
		public Point2dList SeedPoints
		{
			get
			{
				// Filled from the last item of the main data stream, after pixel size.
				return this.seedPoints;
			}
		}
		#endregion

		/// <summary>
		/// Dispatches on the file version; R27 records are decoded with the R24 layout, and any
		/// other version reads nothing and leaves the constructor defaults in place.
		/// </summary>
		internal override void ReadFromBytes(byte[] data, FileVersion version)
		{
			if (version == FileVersion.R15)
			{
				this.ReadR15(data);
				return;
			}
			else if (version == FileVersion.R18)
			{
				this.ReadR18(data);
				return;
			}
			else if (version == FileVersion.R21)
			{
				this.ReadR21(data);
				return;
			}
			else if (version == FileVersion.R24)
			{
				this.ReadR24(data);
				return;
			}
			else if (version == FileVersion.R27)
			{
				this.ReadR24(data);
			}
		}

		/// <summary>
		/// Decodes the R15 layout, which has no gradient block: entity data, hatch basics, paths,
		/// pattern, pixel size and seed points in one pass, then a second reader at the handle
		/// section for entity handles and per-path boundary handles.
		/// </summary>
		private void ReadR15(byte[] data)
		{
			int pathCount;
			int index;
			int innerIndex;
			int itemIndex;
			int pathFlags;
			int segmentCount;
			int segmentType;
			int isRational;
			int knotCount;
			int controlPointCount;
			int hasBulges;
			int definitionLineCount;
			int dashCount;

			bool hasPixelSize;
			int seedPointCount;
			int vertexCount;

			HatchPath path;
			HatchPathSegment segment;
			ControlPoint2d controlPoint;
			LightweightVertex vertex;
			HatchDefinitionLine definitionLine;
			CompactInteger handle;


			BitStream reader = new BitStream(data);

			int dataBitSize;
			int headerLength;
			// The record starts with its size; only the encoded length of that size is kept, in
			// headerLength, because the handle-section seek needs it.
			reader.ReadCompactInt32WithLength(out headerLength);
			// Read only to advance past it; the value is not used.
			reader.ReadCompactSmallInt();
			// Kept for the seek to the handle section after the main data.
			dataBitSize = reader.ReadInt32();

			// The common entity fields come first and must be consumed before any hatch-specific
			// value.
			this.ReadEntity(reader);

			// Elevation has to be known before the paths, because each line, arc, ellipse and
			// polyline point below is set together with it.
			this.elevation = reader.ReadDoubleTagged();
			this.normal = reader.ReadPoint3dDouble();
			this.patternName = reader.ReadString();
			this.isSolid = reader.ReadOneBit() != 0;
			this.isAssociative = reader.ReadOneBit() != 0;

			pathCount = reader.ReadSmallTagged();

			// Accumulated over all paths: once any path has bit 4, a single pixel size is read
			// after the pattern block rather than per path.
			hasPixelSize = false;

			segment = null;

			for (index = 0; index < pathCount; index++)
			{
				path = new HatchPath(this);

				// Example: flags 6 has bit 4, so a pixel size is read later, and bit 2, so this
				// path takes the polyline form.
				pathFlags = reader.ReadSmallTagged();

				if ((pathFlags & 4) != 0)
				{
					hasPixelSize = true;
				}

				// With bit 2 clear the path is a counted list of typed edge segments; with it set
				// the path is one polyline segment.
				if ((pathFlags & 2) == 0)
				{
					segmentCount = reader.ReadSmallTagged();

					for (innerIndex = 0; innerIndex < segmentCount; innerIndex++)
					{
						// A one-byte code picks the segment class: 1 line, 2 circular arc, 3
						// elliptical arc, 4 spline.
						segmentType = reader.ReadByte();

						if (segmentType == 1)
						{
							segment = new HatchLineSegment();
							((HatchLineSegment)segment).SetStartPoint(reader.ReadPoint2dRaw(), this.elevation);
							((HatchLineSegment)segment).SetEndPoint(reader.ReadPoint2dRaw(), this.elevation);
						}
						else if (segmentType == 2)
						{
							segment = new HatchCircularArcSegment();
							((HatchCircularArcSegment)segment).SetCenter(reader.ReadPoint2dRaw(), this.elevation);
							((HatchCircularArcSegment)segment).SetRadius(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetStartAngle(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetEndAngle(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetCounterClockwise(reader.ReadOneBit());
						}
						else if (segmentType == 3)
						{
							segment = new HatchEllipticalArcSegment();
							((HatchEllipticalArcSegment)segment).SetCenter(reader.ReadPoint2dRaw(), this.elevation);
							((HatchEllipticalArcSegment)segment).SetEndPoint(reader.ReadPoint2dRaw(), this.elevation);
							((HatchEllipticalArcSegment)segment).SetRadiusRatio(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetStartAngle(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetEndAngle(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetCounterClockwise(reader.ReadOneBit());
						}
						else if (segmentType == 4)
						{
							segment = new HatchSplineSegment();
							((HatchSplineSegment)segment).SetDegree(reader.ReadSmallTagged());

							// Kept in a local because it also decides whether each control point
							// below carries a weight.
							isRational = reader.ReadOneBit();

							((HatchSplineSegment)segment).SetRational(isRational);
							((HatchSplineSegment)segment).SetPeriodic(reader.ReadOneBit());

							// Both counts precede both lists, so all knots are read before any
							// control point.
							knotCount = reader.ReadSmallTagged();
							controlPointCount = reader.ReadSmallTagged();

							for (itemIndex = 0; itemIndex < knotCount; itemIndex++)
							{
								((HatchSplineSegment)segment).AddKnot(reader.ReadDoubleTagged());
							}

							for (itemIndex = 0; itemIndex < controlPointCount; itemIndex++)
							{
								controlPoint = new ControlPoint2d();
								controlPoint.SetPoint(reader.ReadPoint2dRaw());

								// Rational splines store a weight after each control point;
								// non-rational ones store none and each point is given -1 instead.
								if (isRational == 1)
								{
									controlPoint.SetWeight(reader.ReadDoubleTagged());
								}
								else
								{
									controlPoint.SetWeight(-1);
								}

								((HatchSplineSegment)segment).AddControlPoint(controlPoint);
							}
						}

						// Appended after the type branch, so segments join the path in stream
						// order.
						path.AddSegment(segment);
					}
				}
				else
				{
					segment = new HatchPolylineSegment();
					// The bulge flag comes before the closed flag and applies to every vertex of
					// this polyline.
					hasBulges = reader.ReadOneBit();

					((HatchPolylineSegment)segment).SetClosed(reader.ReadOneBit());

					vertexCount = reader.ReadSmallTagged();

					for (innerIndex = 0; innerIndex < vertexCount; innerIndex++)
					{
						vertex = new LightweightVertex();
						vertex.SetPoint(reader.ReadPoint2dRaw(), this.elevation);

						// Without stored bulges each vertex is given 0, so every vertex ends up
						// with a bulge value.
						if (hasBulges == 1)
						{
							vertex.SetBulge(reader.ReadDoubleTagged());
						}
						else
						{
							vertex.SetBulge(0);
						}

						((HatchPolylineSegment)segment).AddVertex(vertex);
					}

					path.AddSegment(segment);
				}

				// This trailing value, stored with SetFlags, later sets how many boundary handles
				// this path receives.
				path.SetFlags(reader.ReadSmallTagged());

				this.pathPool.AddFromPool(path);
			}

			// Style and pattern type follow all paths, whatever the path count.
			this.style = (HatchStyle)reader.ReadCompactSmallInt();
			this.patternType = (PatternType)reader.ReadCompactSmallInt();

			// Solid hatches carry no angle, scale, spacing, double flag or definition lines, so
			// the stream goes straight to the pixel size.
			if (!this.isSolid)
			{
				this.patternAngle = reader.ReadDoubleTagged();

				// Only one of spacing and scale is stored: UserDefined stores spacing, every other
				// type stores scale, and the absent one is set to 0.
				if (this.patternType == PatternType.UserDefined)
				{
					this.patternSpacing = reader.ReadDoubleTagged();
					this.patternScale = 0;
				}
				else
				{
					this.patternSpacing = 0;
					this.patternScale = reader.ReadDoubleTagged();
				}



				this.isDoubleHatched = reader.ReadOneBit() != 0;

				definitionLineCount = reader.ReadCompactSmallInt();

				// Each definition line is an angle, an origin, an offset, then a counted list of
				// dash lengths.
				for (index = 0; index < definitionLineCount; index++)
				{
					definitionLine = new HatchDefinitionLine();
					definitionLine.SetAngle(reader.ReadDoubleTagged());
					definitionLine.SetOriginPoint(reader.ReadPoint2dDouble());
					definitionLine.SetOffset(reader.ReadPoint2dDouble());

					dashCount = reader.ReadCompactSmallInt();

					for (innerIndex = 0; innerIndex < dashCount; innerIndex++)
					{
						definitionLine.AddDash(reader.ReadDoubleTagged());
					}

					this.definitionLinePool.AddFromPool(definitionLine);
				}
			}

			// Reads the single pixel size only if some path had bit 4; otherwise no value is
			// consumed and it is 0.
			if (hasPixelSize)
			{
				this.pixelSize = reader.ReadDoubleTagged();
			}
			else
			{
				this.pixelSize = 0;
			}


			seedPointCount = reader.ReadSmallTagged();

			for (index = 0; index < seedPointCount; index++)
			{
				this.seedPointPool.AddFromPool(reader.ReadPoint2dRaw());
			}

			// Replaces the reader with one positioned by SeekBitPosition from dataBitSize and
			// headerLength; everything below reads from this new reader.
			reader = this.SeekBitPosition(dataBitSize, headerLength, data);

			// Entity handles come first, then boundary handles for each path in path order.
			this.ReadHandles(reader);

			// One CompactInteger is reused for every handle; only its value is passed to the path.
			handle = new CompactInteger();

			for (index = 0; index < this.Paths.Count; index++)
			{
				// The per-path count is the value stored by SetFlags; a path with 0 gets no
				// handles. Example: values 2 and 1 on two paths consume three handles, two for the
				// first path and one for the second.
				for (innerIndex = 0; innerIndex < this.paths[index].GetFlags(); innerIndex++)
				{
					handle.ReadValue(reader);
					this.paths[index].AddBoundaryHandle(handle.GetValue());
				}
			}
		}

		/// <summary>
		/// Decodes the R18 layout: the R15 order with a gradient block between the entity data and
		/// the hatch basics, where color names and the gradient name are read inline in the main
		/// stream.
		/// </summary>
		private void ReadR18(byte[] data)
		{
			int pathCount;
			int index;
			int innerIndex;
			int itemIndex;
			int pathFlags;
			int segmentCount;
			int segmentType;
			int isRational;
			int knotCount;
			int controlPointCount;
			int hasBulges;
			int definitionLineCount;
			int dashCount;

			bool hasPixelSize;
			int seedPointCount;
			int vertexCount;

			HatchPath path;
			HatchPathSegment segment;
			ControlPoint2d controlPoint;
			LightweightVertex vertex;
			HatchDefinitionLine definitionLine;
			CompactInteger handle;


			int colorCount;
			Color color;


			BitStream reader = new BitStream(data);

			int dataBitSize;
			int headerLength;
			// Same header as R15: size with its encoded length, a discarded value, then the data
			// bit size used for the later seek.
			reader.ReadCompactInt32WithLength(out headerLength);
			reader.ReadCompactSmallInt();
			dataBitSize = reader.ReadInt32();

			this.ReadEntity(reader);


			// Any non-zero tagged value marks a gradient hatch.
			this.isGradient = reader.ReadSmallTagged() != 0;

			// Read and discarded so that the stream lines up with the gradient angle.
			reader.ReadSmallTagged();


			this.gradientAngle = reader.ReadDoubleTagged();
			//gradient shift
			this.gradientShift = reader.ReadDoubleTagged();

			this.isSingleColor = reader.ReadSmallTagged() != 0;
			this.gradientTint = reader.ReadDoubleTagged();

			// The color count drives the loop below; each iteration adds exactly one color.
			colorCount = reader.ReadSmallTagged();

			for (index = 0; index < colorCount; index++)
			{
				// Each color record begins with a double that is read and dropped before the color
				// itself.
				reader.ReadDoubleTagged();

				color = new Color();
				color.ReadFrom(reader);

				// In R18 the names of a named color follow that color directly in the main stream.
				if (color.IsNamedColor)
				{
					color.ReadNames(reader, FileVersion.R18);
				}

				this.gradientColorPool.AddFromPool(color);
			}

			// The gradient name closes the gradient block, just before elevation.
			this.gradientName = reader.ReadString();




			// As in R15, elevation precedes the paths so each boundary point can be set with it.
			this.elevation = reader.ReadDoubleTagged();
			this.normal = reader.ReadPoint3dDouble();
			this.patternName = reader.ReadString();
			this.isSolid = reader.ReadOneBit() != 0;
			this.isAssociative = reader.ReadOneBit() != 0;

			pathCount = reader.ReadSmallTagged();

			hasPixelSize = false;

			segment = null;

			for (index = 0; index < pathCount; index++)
			{
				path = new HatchPath(this);

				// Same meaning as in R15: bit 4 marks a pixel size to read later, bit 2 selects
				// the polyline form.
				pathFlags = reader.ReadSmallTagged();

				if ((pathFlags & 4) != 0)
				{
					hasPixelSize = true;
				}

				if ((pathFlags & 2) == 0)
				{
					segmentCount = reader.ReadSmallTagged();

					for (innerIndex = 0; innerIndex < segmentCount; innerIndex++)
					{
						// Same codes as R15; R18 splines end after their control points, with no
						// fit points.
						segmentType = reader.ReadByte();

						if (segmentType == 1)
						{
							segment = new HatchLineSegment();
							((HatchLineSegment)segment).SetStartPoint(reader.ReadPoint2dRaw(), this.elevation);
							((HatchLineSegment)segment).SetEndPoint(reader.ReadPoint2dRaw(), this.elevation);
						}
						else if (segmentType == 2)
						{
							segment = new HatchCircularArcSegment();
							((HatchCircularArcSegment)segment).SetCenter(reader.ReadPoint2dRaw(), this.elevation);
							((HatchCircularArcSegment)segment).SetRadius(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetStartAngle(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetEndAngle(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetCounterClockwise(reader.ReadOneBit());
						}
						else if (segmentType == 3)
						{
							segment = new HatchEllipticalArcSegment();
							((HatchEllipticalArcSegment)segment).SetCenter(reader.ReadPoint2dRaw(), this.elevation);
							((HatchEllipticalArcSegment)segment).SetEndPoint(reader.ReadPoint2dRaw(), this.elevation);
							((HatchEllipticalArcSegment)segment).SetRadiusRatio(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetStartAngle(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetEndAngle(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetCounterClockwise(reader.ReadOneBit());
						}
						else if (segmentType == 4)
						{
							segment = new HatchSplineSegment();
							((HatchSplineSegment)segment).SetDegree(reader.ReadSmallTagged());

							isRational = reader.ReadOneBit();

							((HatchSplineSegment)segment).SetRational(isRational);
							((HatchSplineSegment)segment).SetPeriodic(reader.ReadOneBit());

							knotCount = reader.ReadSmallTagged();
							controlPointCount = reader.ReadSmallTagged();

							for (itemIndex = 0; itemIndex < knotCount; itemIndex++)
							{
								((HatchSplineSegment)segment).AddKnot(reader.ReadDoubleTagged());
							}

							for (itemIndex = 0; itemIndex < controlPointCount; itemIndex++)
							{
								controlPoint = new ControlPoint2d();
								controlPoint.SetPoint(reader.ReadPoint2dRaw());

								// A weight is read only for rational splines; otherwise the point
								// gets -1.
								if (isRational == 1)
								{
									controlPoint.SetWeight(reader.ReadDoubleTagged());
								}
								else
								{
									controlPoint.SetWeight(-1);
								}

								((HatchSplineSegment)segment).AddControlPoint(controlPoint);
							}
						}

						path.AddSegment(segment);
					}
				}
				else
				{
					segment = new HatchPolylineSegment();
					// Read before the closed flag; it decides whether each vertex below has a
					// stored bulge.
					hasBulges = reader.ReadOneBit();

					((HatchPolylineSegment)segment).SetClosed(reader.ReadOneBit());

					vertexCount = reader.ReadSmallTagged();

					for (innerIndex = 0; innerIndex < vertexCount; innerIndex++)
					{
						vertex = new LightweightVertex();
						vertex.SetPoint(reader.ReadPoint2dRaw(), this.elevation);

						if (hasBulges == 1)
						{
							vertex.SetBulge(reader.ReadDoubleTagged());
						}
						else
						{
							vertex.SetBulge(0);
						}

						((HatchPolylineSegment)segment).AddVertex(vertex);
					}

					path.AddSegment(segment);
				}

				// Stored on the path and reused as its boundary handle count at the end of the
				// method.
				path.SetFlags(reader.ReadSmallTagged());

				this.pathPool.AddFromPool(path);
			}

			this.style = (HatchStyle)reader.ReadCompactSmallInt();
			this.patternType = (PatternType)reader.ReadCompactSmallInt();

			// A solid hatch skips angle, spacing or scale, double flag and definition lines
			// entirely.
			if (!this.isSolid)
			{
				this.patternAngle = reader.ReadDoubleTagged();

				// UserDefined reads spacing and zeroes scale; any other type reads scale and
				// zeroes spacing.
				if (this.patternType == PatternType.UserDefined)
				{
					this.patternSpacing = reader.ReadDoubleTagged();
					this.patternScale = 0;
				}
				else
				{
					this.patternSpacing = 0;
					this.patternScale = reader.ReadDoubleTagged();
				}



				this.isDoubleHatched = reader.ReadOneBit() != 0;

				definitionLineCount = reader.ReadCompactSmallInt();

				for (index = 0; index < definitionLineCount; index++)
				{
					definitionLine = new HatchDefinitionLine();
					definitionLine.SetAngle(reader.ReadDoubleTagged());
					definitionLine.SetOriginPoint(reader.ReadPoint2dDouble());
					definitionLine.SetOffset(reader.ReadPoint2dDouble());

					dashCount = reader.ReadCompactSmallInt();

					for (innerIndex = 0; innerIndex < dashCount; innerIndex++)
					{
						definitionLine.AddDash(reader.ReadDoubleTagged());
					}

					this.definitionLinePool.AddFromPool(definitionLine);
				}
			}

			// One pixel size for the whole hatch, present only if some path flagged it.
			if (hasPixelSize)
			{
				this.pixelSize = reader.ReadDoubleTagged();
			}
			else
			{
				this.pixelSize = 0;
			}


			seedPointCount = reader.ReadSmallTagged();

			for (index = 0; index < seedPointCount; index++)
			{
				this.seedPointPool.AddFromPool(reader.ReadPoint2dRaw());
			}

			// The handle section is reached by a fresh reader from SeekBitPosition, not by reading
			// on from the current position.
			reader = this.SeekBitPosition(dataBitSize, headerLength, data);

			this.ReadHandles(reader);


			handle = new CompactInteger();

			// Reads as many handles per path as that path's stored value, in path order.
			for (index = 0; index < this.Paths.Count; index++)
			{
				for (innerIndex = 0; innerIndex < this.paths[index].GetFlags(); innerIndex++)
				{
					handle.ReadValue(reader);
					this.paths[index].AddBoundaryHandle(handle.GetValue());
				}
			}
		}

		/// <summary>
		/// Decodes the R21 layout: the R18 order, but color names, the gradient name and the
		/// pattern name are taken out of the main stream and read as wide strings from a section
		/// reached through SeekRecordStart after the seed points.
		/// </summary>
		private void ReadR21(byte[] data)
		{
			int pathCount;
			int index;
			int innerIndex;
			int itemIndex;
			int pathFlags;
			int segmentCount;
			int segmentType;
			int isRational;
			int knotCount;
			int controlPointCount;
			int hasBulges;
			int definitionLineCount;
			int dashCount;

			bool hasPixelSize;
			int seedPointCount;
			int vertexCount;

			HatchPath path;
			HatchPathSegment segment;
			ControlPoint2d controlPoint;
			LightweightVertex vertex;
			HatchDefinitionLine definitionLine;
			CompactInteger handle;


			int colorCount;
			Color color;


			BitStream reader = new BitStream(data);

			int dataBitSize;
			int headerLength;
			// Same header as R15 and R18, giving headerLength and dataBitSize for both later
			// seeks.
			reader.ReadCompactInt32WithLength(out headerLength);
			reader.ReadCompactSmallInt();
			dataBitSize = reader.ReadInt32();

			this.ReadEntity(reader);


			// Any non-zero tagged value marks a gradient hatch, as in R18.
			this.isGradient = reader.ReadSmallTagged() != 0;

			// Read and discarded to keep the stream aligned for the gradient angle.
			reader.ReadSmallTagged();


			this.gradientAngle = reader.ReadDoubleTagged();
			//gradient shift
			this.gradientShift = reader.ReadDoubleTagged();

			this.isSingleColor = reader.ReadSmallTagged() != 0;
			this.gradientTint = reader.ReadDoubleTagged();

			colorCount = reader.ReadSmallTagged();

			// Colors are read without their names here; names are attached later by index once the
			// string section is reached.
			for (index = 0; index < colorCount; index++)
			{
				// The leading double of each color record is read and dropped.
				reader.ReadDoubleTagged();

				color = new Color();
				color.ReadFrom(reader);

				this.gradientColorPool.AddFromPool(color);
			}


			// Unlike R18, no gradient name precedes elevation and no pattern name follows the
			// normal.
			this.elevation = reader.ReadDoubleTagged();
			this.normal = reader.ReadPoint3dDouble();
			this.isSolid = reader.ReadOneBit() != 0;
			this.isAssociative = reader.ReadOneBit() != 0;

			pathCount = reader.ReadSmallTagged();

			hasPixelSize = false;

			segment = null;

			for (index = 0; index < pathCount; index++)
			{
				path = new HatchPath(this);

				// Bit 4 defers one pixel size read; bit 2 selects the polyline form.
				pathFlags = reader.ReadSmallTagged();

				if ((pathFlags & 4) != 0)
				{
					hasPixelSize = true;
				}

				if ((pathFlags & 2) == 0)
				{
					segmentCount = reader.ReadSmallTagged();

					for (innerIndex = 0; innerIndex < segmentCount; innerIndex++)
					{
						// Same segment codes as earlier versions; splines here have no fit points.
						segmentType = reader.ReadByte();

						if (segmentType == 1)
						{
							segment = new HatchLineSegment();
							((HatchLineSegment)segment).SetStartPoint(reader.ReadPoint2dRaw(), this.elevation);
							((HatchLineSegment)segment).SetEndPoint(reader.ReadPoint2dRaw(), this.elevation);
						}
						else if (segmentType == 2)
						{
							segment = new HatchCircularArcSegment();
							((HatchCircularArcSegment)segment).SetCenter(reader.ReadPoint2dRaw(), this.elevation);
							((HatchCircularArcSegment)segment).SetRadius(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetStartAngle(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetEndAngle(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetCounterClockwise(reader.ReadOneBit());
						}
						else if (segmentType == 3)
						{
							segment = new HatchEllipticalArcSegment();
							((HatchEllipticalArcSegment)segment).SetCenter(reader.ReadPoint2dRaw(), this.elevation);
							((HatchEllipticalArcSegment)segment).SetEndPoint(reader.ReadPoint2dRaw(), this.elevation);
							((HatchEllipticalArcSegment)segment).SetRadiusRatio(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetStartAngle(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetEndAngle(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetCounterClockwise(reader.ReadOneBit());
						}
						else if (segmentType == 4)
						{
							segment = new HatchSplineSegment();
							((HatchSplineSegment)segment).SetDegree(reader.ReadSmallTagged());

							isRational = reader.ReadOneBit();

							((HatchSplineSegment)segment).SetRational(isRational);
							((HatchSplineSegment)segment).SetPeriodic(reader.ReadOneBit());

							knotCount = reader.ReadSmallTagged();
							controlPointCount = reader.ReadSmallTagged();

							for (itemIndex = 0; itemIndex < knotCount; itemIndex++)
							{
								((HatchSplineSegment)segment).AddKnot(reader.ReadDoubleTagged());
							}

							for (itemIndex = 0; itemIndex < controlPointCount; itemIndex++)
							{
								controlPoint = new ControlPoint2d();
								controlPoint.SetPoint(reader.ReadPoint2dRaw());

								if (isRational == 1)
								{
									controlPoint.SetWeight(reader.ReadDoubleTagged());
								}
								else
								{
									controlPoint.SetWeight(-1);
								}

								((HatchSplineSegment)segment).AddControlPoint(controlPoint);
							}
						}

						path.AddSegment(segment);
					}
				}
				else
				{
					segment = new HatchPolylineSegment();
					// The bulge flag is read before the closed flag and applies to every vertex.
					hasBulges = reader.ReadOneBit();

					((HatchPolylineSegment)segment).SetClosed(reader.ReadOneBit());

					vertexCount = reader.ReadSmallTagged();

					for (innerIndex = 0; innerIndex < vertexCount; innerIndex++)
					{
						vertex = new LightweightVertex();
						vertex.SetPoint(reader.ReadPoint2dRaw(), this.elevation);

						if (hasBulges == 1)
						{
							vertex.SetBulge(reader.ReadDoubleTagged());
						}
						else
						{
							vertex.SetBulge(0);
						}

						((HatchPolylineSegment)segment).AddVertex(vertex);
					}

					path.AddSegment(segment);
				}

				// Later used as the number of boundary handles for this path.
				path.SetFlags(reader.ReadSmallTagged());

				this.pathPool.AddFromPool(path);
			}

			this.style = (HatchStyle)reader.ReadCompactSmallInt();
			this.patternType = (PatternType)reader.ReadCompactSmallInt();

			// Solid hatches skip the whole pattern block.
			if (!this.isSolid)
			{
				this.patternAngle = reader.ReadDoubleTagged();

				// UserDefined stores spacing; every other type stores scale, and the other value
				// is zeroed.
				if (this.patternType == PatternType.UserDefined)
				{
					this.patternSpacing = reader.ReadDoubleTagged();
					this.patternScale = 0;
				}
				else
				{
					this.patternSpacing = 0;
					this.patternScale = reader.ReadDoubleTagged();
				}



				this.isDoubleHatched = reader.ReadOneBit() != 0;

				definitionLineCount = reader.ReadCompactSmallInt();

				for (index = 0; index < definitionLineCount; index++)
				{
					definitionLine = new HatchDefinitionLine();
					definitionLine.SetAngle(reader.ReadDoubleTagged());
					definitionLine.SetOriginPoint(reader.ReadPoint2dDouble());
					definitionLine.SetOffset(reader.ReadPoint2dDouble());

					dashCount = reader.ReadCompactSmallInt();

					for (innerIndex = 0; innerIndex < dashCount; innerIndex++)
					{
						definitionLine.AddDash(reader.ReadDoubleTagged());
					}

					this.definitionLinePool.AddFromPool(definitionLine);
				}
			}

			// The pixel size is read once, only if some path flagged it.
			if (hasPixelSize)
			{
				this.pixelSize = reader.ReadDoubleTagged();
			}
			else
			{
				this.pixelSize = 0;
			}


			// Seed points still end the main data stream in this version.
			seedPointCount = reader.ReadSmallTagged();

			for (index = 0; index < seedPointCount; index++)
			{
				this.seedPointPool.AddFromPool(reader.ReadPoint2dRaw());
			}

			// Opens a second reader via SeekRecordStart for the string data; the first reader is
			// not used after this.
			reader = this.SeekRecordStart(dataBitSize, headerLength, data);

			// Indexes gradientColors with the same colorCount, relying on the list having been
			// filled with exactly those colors, in order, earlier in this method.
			for (index = 0; index < colorCount; index++)
			{
				if (this.gradientColors[index].IsNamedColor)
				{
					this.gradientColors[index].ReadNames(reader, FileVersion.R21);
				}
			}


			// The gradient name comes before the pattern name in this section, both as wide
			// strings.
			this.gradientName = reader.ReadStringWide();
			this.patternName = reader.ReadStringWide();





			// A third reader is positioned at the handle section, independent of where the string
			// reads stopped.
			reader = this.SeekBitPosition(dataBitSize, headerLength, data);

			this.ReadHandles(reader);


			handle = new CompactInteger();

			// Boundary handle counts come from each path's stored value, as in the other readers.
			for (index = 0; index < this.Paths.Count; index++)
			{
				for (innerIndex = 0; innerIndex < this.paths[index].GetFlags(); innerIndex++)
				{
					handle.ReadValue(reader);
					this.paths[index].AddBoundaryHandle(handle.GetValue());
				}
			}
		}

		/// <summary>
		/// Decodes the R24 layout, which ReadFromBytes also uses for R27: the R21 order with a
		/// different record header and optional fit points and tangents at the end of each spline
		/// segment.
		/// </summary>
		private void ReadR24(byte[] data)
		{
			int pathCount;
			int index;
			int innerIndex;
			int itemIndex;
			int pathFlags;
			int segmentCount;
			int segmentType;
			int isRational;
			int knotCount;
			int controlPointCount;
			int hasBulges;
			int definitionLineCount;
			int dashCount;

			bool hasPixelSize;
			int seedPointCount;
			int vertexCount;

			HatchPath path;
			HatchPathSegment segment;
			ControlPoint2d controlPoint;
			LightweightVertex vertex;
			HatchDefinitionLine definitionLine;
			CompactInteger handle;


			int colorCount;
			Color color;
			int fitPointCount;

			BitStream reader = new BitStream(data);

			int objectSize;
			int sizeLength;
			// Here the size is kept as objectSize in bytes, and its encoded length goes into
			// sizeLength.
			objectSize = reader.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			// The handle section size in bits follows, with its own encoded length.
			int handleBitSize = (int)reader.ReadVarUInt64WithLength(out handleSizeLength);
			// Both encoded lengths together form the header length passed to the two seek helpers.
			int headerLength = sizeLength + handleSizeLength;
			// Bits of data before the handle section: total bytes times 8 minus the handle bits.
			// Example: objectSize 100 and handleBitSize 64 give 800 - 64 = 736.
			int dataBitSize = objectSize * 8 - handleBitSize;
			// Read only to advance the stream; the value is not used.
			reader.ReadTaggedInt();

			this.ReadEntity(reader);
			// The gradient block follows the entity data directly, laid out as in R21.
			this.isGradient = reader.ReadSmallTagged() != 0;
			// Read and discarded to keep the stream aligned for the gradient angle.
			reader.ReadSmallTagged();
			this.gradientAngle = reader.ReadDoubleTagged();
			//gradient shift
			this.gradientShift = reader.ReadDoubleTagged();
			this.isSingleColor = reader.ReadSmallTagged() != 0;
			this.gradientTint = reader.ReadDoubleTagged();
			colorCount = reader.ReadSmallTagged();
			// Each color record is a dropped double plus a color; names come later from the string
			// section.
			for (index = 0; index < colorCount; index++)
			{
				reader.ReadDoubleTagged();
				color = new Color();
				color.ReadFrom(reader);
				this.gradientColorPool.AddFromPool(color);
			}
			// No gradient name precedes elevation and no pattern name follows the normal, matching
			// R21.
			this.elevation = reader.ReadDoubleTagged();
			this.normal = reader.ReadPoint3dDouble();
			this.isSolid = reader.ReadOneBit() != 0;
			this.isAssociative = reader.ReadOneBit() != 0;
			pathCount = reader.ReadSmallTagged();
			hasPixelSize = false;
			segment = null;
			for (index = 0; index < pathCount; index++)
			{
				path = new HatchPath(this);
				// Bit 4 defers one pixel size read; bit 2 selects the polyline form.
				pathFlags = reader.ReadSmallTagged();
				if ((pathFlags & 4) != 0)
				{
					hasPixelSize = true;
				}
				if ((pathFlags & 2) == 0)
				{
					segmentCount = reader.ReadSmallTagged();
					for (innerIndex = 0; innerIndex < segmentCount; innerIndex++)
					{
						// Segment codes 1 to 4 map to line, circular arc, elliptical arc and
						// spline.
						segmentType = reader.ReadByte();
						if (segmentType == 1)
						{
							segment = new HatchLineSegment();
							((HatchLineSegment)segment).SetStartPoint(reader.ReadPoint2dRaw(), this.elevation);
							((HatchLineSegment)segment).SetEndPoint(reader.ReadPoint2dRaw(), this.elevation);
						}
						else if (segmentType == 2)
						{
							segment = new HatchCircularArcSegment();
							((HatchCircularArcSegment)segment).SetCenter(reader.ReadPoint2dRaw(), this.elevation);
							((HatchCircularArcSegment)segment).SetRadius(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetStartAngle(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetEndAngle(reader.ReadDoubleTagged());
							((HatchCircularArcSegment)segment).SetCounterClockwise(reader.ReadOneBit());
						}
						else if (segmentType == 3)
						{
							segment = new HatchEllipticalArcSegment();
							((HatchEllipticalArcSegment)segment).SetCenter(reader.ReadPoint2dRaw(), this.elevation);
							((HatchEllipticalArcSegment)segment).SetEndPoint(reader.ReadPoint2dRaw(), this.elevation);
							((HatchEllipticalArcSegment)segment).SetRadiusRatio(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetStartAngle(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetEndAngle(reader.ReadDoubleTagged());
							((HatchEllipticalArcSegment)segment).SetCounterClockwise(reader.ReadOneBit());
						}
						else if (segmentType == 4)
						{
							segment = new HatchSplineSegment();
							((HatchSplineSegment)segment).SetDegree(reader.ReadSmallTagged());
							// Kept because it decides whether each control point carries a weight.
							isRational = reader.ReadOneBit();
							((HatchSplineSegment)segment).SetRational(isRational);
							((HatchSplineSegment)segment).SetPeriodic(reader.ReadOneBit());
							knotCount = reader.ReadSmallTagged();
							controlPointCount = reader.ReadSmallTagged();
							for (itemIndex = 0; itemIndex < knotCount; itemIndex++)
							{
								((HatchSplineSegment)segment).AddKnot(reader.ReadDoubleTagged());
							}
							for (itemIndex = 0; itemIndex < controlPointCount; itemIndex++)
							{
								controlPoint = new ControlPoint2d();
								controlPoint.SetPoint(reader.ReadPoint2dRaw());
								// Rational splines read a weight per control point; non-rational
								// ones get -1.
								if (isRational == 1)
								{
									controlPoint.SetWeight(reader.ReadDoubleTagged());
								}
								else
								{
									controlPoint.SetWeight(-1);
								}
								((HatchSplineSegment)segment).AddControlPoint(controlPoint);
							}
							// R24 splines end with a fit point count; a positive count is followed
							// by that many fit points and then a start and an end tangent, while
							// zero means neither is read.
							fitPointCount = reader.ReadSmallTagged();
							if (fitPointCount > 0)
							{
								for (itemIndex = 0; itemIndex < fitPointCount; itemIndex++)
								{
									((HatchSplineSegment)segment).AddFitPoint(reader.ReadPoint2dRaw());
								}
								((HatchSplineSegment)segment).SetStartTangent(reader.ReadPoint2dRaw());
								((HatchSplineSegment)segment).SetEndTangent(reader.ReadPoint2dRaw());
							}
						}
						path.AddSegment(segment);
					}
				}
				else
				{
					segment = new HatchPolylineSegment();
					// The bulge flag is read before the closed flag and applies to every vertex.
					hasBulges = reader.ReadOneBit();
					((HatchPolylineSegment)segment).SetClosed(reader.ReadOneBit());
					vertexCount = reader.ReadSmallTagged();
					for (innerIndex = 0; innerIndex < vertexCount; innerIndex++)
					{
						vertex = new LightweightVertex();
						vertex.SetPoint(reader.ReadPoint2dRaw(), this.elevation);
						if (hasBulges == 1)
						{
							vertex.SetBulge(reader.ReadDoubleTagged());
						}
						else
						{
							vertex.SetBulge(0);
						}
						((HatchPolylineSegment)segment).AddVertex(vertex);
					}
					path.AddSegment(segment);
				}
				// Later used as the number of boundary handles for this path.
				path.SetFlags(reader.ReadSmallTagged());
				this.pathPool.AddFromPool(path);
			}
			this.style = (HatchStyle)reader.ReadCompactSmallInt();
			this.patternType = (PatternType)reader.ReadCompactSmallInt();
			// Solid hatches skip the whole pattern block.
			if (!this.isSolid)
			{
				this.patternAngle = reader.ReadDoubleTagged();
				if (this.patternType == PatternType.UserDefined)
				{
					this.patternSpacing = reader.ReadDoubleTagged();
					this.patternScale = 0;
				}
				else
				{
					this.patternSpacing = 0;
					this.patternScale = reader.ReadDoubleTagged();
				}
				this.isDoubleHatched = reader.ReadOneBit() != 0;
				definitionLineCount = reader.ReadCompactSmallInt();
				for (index = 0; index < definitionLineCount; index++)
				{
					definitionLine = new HatchDefinitionLine();
					definitionLine.SetAngle(reader.ReadDoubleTagged());
					definitionLine.SetOriginPoint(reader.ReadPoint2dDouble());
					definitionLine.SetOffset(reader.ReadPoint2dDouble());
					dashCount = reader.ReadCompactSmallInt();
					for (innerIndex = 0; innerIndex < dashCount; innerIndex++)
					{
						definitionLine.AddDash(reader.ReadDoubleTagged());
					}
					this.definitionLinePool.AddFromPool(definitionLine);
				}
			}
			// The pixel size is read once, only if some path flagged it.
			if (hasPixelSize)
			{
				this.pixelSize = reader.ReadDoubleTagged();
			}
			else
			{
				this.pixelSize = 0;
			}
			seedPointCount = reader.ReadSmallTagged();
			for (index = 0; index < seedPointCount; index++)
			{
				this.seedPointPool.AddFromPool(reader.ReadPoint2dRaw());
			}
			// Switches to the string section with a fresh reader.
			reader = this.SeekRecordStart(dataBitSize, headerLength, data);
			// Names are attached by index, so this loop depends on gradientColors holding exactly
			// colorCount entries in stream order.
			for (index = 0; index < colorCount; index++)
			{
				if (this.gradientColors[index].IsNamedColor)
				{
					this.gradientColors[index].ReadNames(reader, FileVersion.R24);
				}
			}
			// Gradient name, then pattern name, both wide strings.
			this.gradientName = reader.ReadStringWide();
			this.patternName = reader.ReadStringWide();
			// Repositions at the handle section regardless of where the string reads ended.
			reader = this.SeekBitPosition(dataBitSize, headerLength, data);
			this.ReadHandles(reader);
			handle = new CompactInteger();
			// Each path receives as many boundary handles as its stored value, in path order.
			for (index = 0; index < this.Paths.Count; index++)
			{
				for (innerIndex = 0; innerIndex < this.paths[index].GetFlags(); innerIndex++)
				{
					handle.ReadValue(reader);
					this.paths[index].AddBoundaryHandle(handle.GetValue());
				}
			}
		}
		#endregion
	}
}
