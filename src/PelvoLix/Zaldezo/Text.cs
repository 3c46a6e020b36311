/*
 * Holds a single-line text entity decoded from a drawing object's binary data. ReadFromBytes picks
 * a reader by file version. Each reader walks a bit stream through the common entity header, then
 * a flag byte that says which optional fields are present, then the geometry and text settings. It
 * finishes in the handle section, where the style handle is taken. The getters expose the decoded
 * fields: the style is resolved from its handle on first access, and the combined alignment is
 * computed from the horizontal and vertical parts.
 */
using System;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Uses drawing, objectKind, ReadEntity, ReadHandles and the seek helpers from DrawingEntity,
	/// none of which are declared here.
	/// </summary>
	public class Text : DrawingEntity
	{
		private Point3d insertionPoint;
		private Alignment alignment;
		private HorizontalAlignment horizontalAlignment;
		private VerticalAlignment verticalAlignment;
		private bool isBackward;
		private bool isUpsideDown;
		private double height;
		private Point3d normal;
		private double obliqueAngle;
		private double rotation;
		private double scaleFactor;
		private string textString;
		private TextStyle style;
		/// <summary>
		/// Raw style handle taken from the handle section. It is 0 until a reader runs, and Style
		/// looks it up lazily.
		/// </summary>
		private UInt64 styleHandle;
		private double thickness;
		/// <summary>
		/// Stays at (0,0,0) when the data flags mark it as absent.
		/// </summary>
		private Point3d alignmentPoint; // Second alignment point

		/// <summary>
		/// These defaults survive for any field a reader skips; for example, alignment stays Left
		/// and Baseline when flag bits 64 and 128 are set. Scale factor starts at 0 here, but each
		/// reader sets it to 1 before checking its flag.
		/// </summary>
		internal Text(Drawing parent)
			: base(parent)
		{
			alignment = Alignment.Left;
			horizontalAlignment = HorizontalAlignment.Left;
			verticalAlignment = VerticalAlignment.Baseline;
			obliqueAngle = 0; // Oblique angle
			rotation = 0; // Rotation
			scaleFactor = 0; // Scale factor
			styleHandle = 0;
			this.objectKind = ObjectType.Text;
		}

		public Point3d InsertionPoint
		{
			get
			{
				return insertionPoint;
			}
		}

		/// <summary>
		/// Recomputed and stored on every read by offsetting the horizontal value by 0, 6, 9 or 12
		/// for Baseline, Top, Middle or Bottom. For example, a horizontal value of 2 with Middle
		/// gives Alignment 11. Any other vertical value returns the last stored alignment, which is
		/// initially Left.
		/// </summary>
		public Alignment Alignment
		{
			get
			{
				if (verticalAlignment == VerticalAlignment.Baseline)
				{
					alignment = (Alignment)horizontalAlignment;
				}
				else if (verticalAlignment == VerticalAlignment.Top)
				{
					alignment = (Alignment)((int)horizontalAlignment + 6);
				}
				else if (verticalAlignment == VerticalAlignment.Middle)
				{
					alignment = (Alignment)((int)horizontalAlignment + 9);
				}
				else if (verticalAlignment == VerticalAlignment.Bottom)
				{
					alignment = (Alignment)((int)horizontalAlignment + 12);
				}
				return alignment;
			}
		}

		public HorizontalAlignment HorizontalAlignment
		{
			get
			{
				return horizontalAlignment;
			}
		}

		public VerticalAlignment VerticalAlignment
		{
			get
			{
				return verticalAlignment;
			}
		}

		public bool IsBackward
		{
			get
			{
				return isBackward;
			}
		}

		public bool IsUpsideDown
		{
			get
			{
				return isUpsideDown;
			}
		}

		public double Height
		{
			get
			{
				return height;
			}
		}

		public Point3d Normal
		{
			get
			{
				return normal;
			}
		}

		public double ObliqueAngle
		{
			get
			{
				return obliqueAngle;
			}
		}

		public double Rotation
		{
			get
			{
				return rotation;
			}
		}

		public double ScaleFactor
		{
			get
			{
				return scaleFactor;
			}
		}

		public string TextString
		{
			get
			{
				return textString;
			}
		}

		/// <summary>
		/// Looked up only while the cache is null. styleHandle is passed as it is, even when it is
		/// still 0.
		/// </summary>
		public TextStyle Style
		{
			get
			{
				if (style == null)
				{
					style = (TextStyle)this.drawing.GetObjectTable().GetObjectOfType(styleHandle, ObjectType.TextStyle);
				}
				return style;
			}
		}

		public double Thickness
		{
			get
			{
				return thickness;
			}
		}

		public Point3d TextAlignmentPoint
		{
			get
			{
				return alignmentPoint;
			}
		}

		/// <summary>
		/// R15 and R18 share ReadR15, and R24 and R27 share ReadR24. Any other version reads
		/// nothing and leaves the constructor defaults in place.
		/// </summary>
		internal override void ReadFromBytes(Byte[] data, FileVersion version)
		{
			if (version == FileVersion.R15)
			{
				ReadR15(data);
			}
			else if (version == FileVersion.R18)
			{
				ReadR15(data);
			}
			else if (version == FileVersion.R21)
			{
				ReadR21(data);
			}
			else if (version == FileVersion.R24)
			{
				ReadR24(data);
			}
			else if (version == FileVersion.R27)
			{
				ReadR24(data);
			}
		}

		/// <summary>
		/// Reads fields strictly in stream order, so each read relies on every earlier one
		/// consuming exactly its bits. In this layout the text string sits inline, right after the
		/// scale factor.
		/// </summary>
		private void ReadR15(Byte[] data)
		{
			double elevation;
			int dataFlags;
			int generationFlags;
			CompactInteger handle;
			Point2d point;
			double alignX;
			double alignY;
			BitStream reader = new BitStream(data);
			int objectSize;
			int sizeLength;
			// The size prefix's bit length goes into sizeLength, and together with objectSize it
			// later lets SeekBitPosition find the handle section. The next compact value is read
			// only to advance the stream.
			reader.ReadCompactInt32WithLength(out sizeLength);
			reader.ReadCompactSmallInt();
			objectSize = reader.ReadInt32();
			this.ReadEntity(reader);
			// Each set bit in dataFlags means the matching field is absent: 1 elevation, 2
			// alignment point, 4 oblique angle, 8 rotation, 16 scale, 32 generation flags, 64
			// horizontal and 128 vertical alignment. For example, a value of 3 skips elevation and
			// the alignment point, leaving Z at 0 and the alignment point at (0,0,0).
			dataFlags = reader.ReadByte();
			elevation = 0.0;
			if ((1 & dataFlags) == 0)
			{
				elevation = reader.ReadDouble();
			}
			point = reader.ReadPoint2dRaw();
			this.insertionPoint = new Point3d();
			this.insertionPoint.X = point.X;
			this.insertionPoint.Y = point.Y;
			this.insertionPoint.Z = elevation;
			this.alignmentPoint = new Point3d();
			this.alignmentPoint.X = 0;
			this.alignmentPoint.Y = 0;
			this.alignmentPoint.Z = 0;
			if ((2 & dataFlags) == 0)
			{
				// The insertion X and Y are the reference values for these reads, so the insertion
				// point must be filled first.
				alignX = reader.ReadDoubleDelta(this.insertionPoint.X);
				alignY = reader.ReadDoubleDelta(this.insertionPoint.Y);
				this.alignmentPoint.X = alignX;
				this.alignmentPoint.Y = alignY;
				this.alignmentPoint.Z = elevation;
			}
			this.normal = reader.ReadOptionalUnitZ();
			this.thickness = reader.ReadOptionalDouble();
			if ((4 & dataFlags) == 0)
			{
				this.obliqueAngle = reader.ReadDouble();
			}
			if ((8 & dataFlags) == 0)
			{
				this.rotation = reader.ReadDouble();
			}
			// Height has no flag bit and is read unconditionally.
			this.height = reader.ReadDouble();
			this.scaleFactor = 1;
			if ((16 & dataFlags) == 0)
			{
				this.scaleFactor = reader.ReadDouble();
			}
			this.textString = reader.ReadString();
			generationFlags = 0;
			if ((32 & dataFlags) == 0)
			{
				generationFlags = reader.ReadCompactSmallInt();
			}
			// Bit 2 of generationFlags sets backward and bit 4 sets upside down, so a value of 6
			// sets both. When bit 32 of dataFlags is set, both stay false.
			if ((2 & generationFlags) == 0)
			{
				this.isBackward = false;
			}
			else
			{
				this.isBackward = true;
			}
			if ((4 & generationFlags) == 0)
			{
				this.isUpsideDown = false;
			}
			else
			{
				this.isUpsideDown = true;
			}
			if ((64 & dataFlags) == 0)
			{
				this.horizontalAlignment = (HorizontalAlignment)reader.ReadCompactSmallInt();
			}
			if ((128 & dataFlags) == 0)
			{
				this.verticalAlignment = (VerticalAlignment)reader.ReadCompactSmallInt();
			}
			// Repositions to the handle section using the sizes read at the start, so the handle
			// reads do not depend on where the field reads above stopped.
			reader = this.SeekBitPosition(objectSize, sizeLength, data);
			this.ReadHandles(reader);
			handle = new CompactInteger();
			// The style handle is whatever comes next after ReadHandles has consumed the common
			// handles.
			handle.ReadValue(reader);
			this.styleHandle = handle.GetValue();
		}

		/// <summary>
		/// Same field layout as ReadR15, except that the text string is not in the main stream.
		/// </summary>
		private void ReadR21(Byte[] data)
		{
			double elevation;
			int dataFlags;
			int generationFlags;
			CompactInteger handle;
			Point2d point;
			double alignX;
			double alignY;
			BitStream reader = new BitStream(data);
			int objectSize;
			int sizeLength;
			reader.ReadCompactInt32WithLength(out sizeLength);
			reader.ReadCompactSmallInt();
			objectSize = reader.ReadInt32();
			this.ReadEntity(reader);
			dataFlags = reader.ReadByte();
			elevation = 0.0;
			if ((1 & dataFlags) == 0)
			{
				elevation = reader.ReadDouble();
			}
			point = reader.ReadPoint2dRaw();
			this.insertionPoint = new Point3d();
			this.insertionPoint.X = point.X;
			this.insertionPoint.Y = point.Y;
			this.insertionPoint.Z = elevation;
			this.alignmentPoint = new Point3d();
			this.alignmentPoint.X = 0.0;
			this.alignmentPoint.Y = 0.0;
			this.alignmentPoint.Z = 0.0;
			if ((2 & dataFlags) == 0)
			{
				alignX = reader.ReadDoubleDelta(this.insertionPoint.X);
				alignY = reader.ReadDoubleDelta(this.insertionPoint.Y);
				this.alignmentPoint.X = alignX;
				this.alignmentPoint.Y = alignY;
				this.alignmentPoint.Z = elevation;
			}
			this.normal = reader.ReadOptionalUnitZ();
			this.thickness = reader.ReadOptionalDouble();
			if ((4 & dataFlags) == 0)
			{
				this.obliqueAngle = reader.ReadDouble();
			}
			if ((8 & dataFlags) == 0)
			{
				this.rotation = reader.ReadDouble();
			}
			this.height = reader.ReadDouble();
			this.scaleFactor = 1.0;
			if ((16 & dataFlags) == 0)
			{
				this.scaleFactor = reader.ReadDouble();
			}
			generationFlags = 0;
			if ((32 & dataFlags) == 0)
			{
				generationFlags = reader.ReadCompactSmallInt();
			}
			if ((2 & generationFlags) == 0)
			{
				this.isBackward = false;
			}
			else
			{
				this.isBackward = true;
			}
			if ((4 & generationFlags) == 0)
			{
				this.isUpsideDown = false;
			}
			else
			{
				this.isUpsideDown = true;
			}
			if ((64 & dataFlags) == 0)
			{
				this.horizontalAlignment = (HorizontalAlignment)reader.ReadCompactSmallInt();
			}
			if ((128 & dataFlags) == 0)
			{
				this.verticalAlignment = (VerticalAlignment)reader.ReadCompactSmallInt();
			}
			// After the alignments, the reader seeks to a separate string position derived from
			// objectSize and sizeLength and reads a wide string there. It then seeks again to
			// reach the handles.
			reader = this.SeekRecordStart(objectSize, sizeLength, data);
			this.textString = reader.ReadStringWide();
			reader = this.SeekBitPosition(objectSize, sizeLength, data);
			this.ReadHandles(reader);
			handle = new CompactInteger();
			handle.ReadValue(reader);
			this.styleHandle = handle.GetValue();
		}

		/// <summary>
		/// Same fields as ReadR21, but the header carries both the object size and the handle
		/// stream size, and derived positions are passed to the seek helpers.
		/// </summary>
		private void ReadR24(Byte[] data)
		{
			double elevation;
			int dataFlags;
			int generationFlags;
			CompactInteger handle;
			Point2d point;
			double alignX;
			double alignY;
			BitStream reader = new BitStream(data);
			int objectSize;
			int sizeLength;
			objectSize = reader.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			// The handle stream size and the bit length of its own prefix are both needed to place
			// the later seeks.
			int handleStreamSize = (int)reader.ReadVarUInt64WithLength(out handleSizeLength);
			int headerLength = (sizeLength + handleSizeLength);
			// objectSize is multiplied by 8 and the handle stream size is subtracted. For example,
			// 40 and 56 give a handle start of 320 - 56 = 264, and prefix lengths of 2 and 1 give
			// a headerLength of 3.
			int handleStreamStart = ((objectSize * 8) - handleStreamSize);
			// Read only to advance past this value before the entity header.
			reader.ReadTaggedInt();
			this.ReadEntity(reader);
			dataFlags = reader.ReadByte();
			elevation = 0.0;
			if ((1 & dataFlags) == 0)
			{
				elevation = reader.ReadDouble();
			}
			point = reader.ReadPoint2dRaw();
			this.insertionPoint = new Point3d();
			this.insertionPoint.X = point.X;
			this.insertionPoint.Y = point.Y;
			this.insertionPoint.Z = elevation;
			this.alignmentPoint = new Point3d();
			this.alignmentPoint.X = 0;
			this.alignmentPoint.Y = 0;
			this.alignmentPoint.Z = 0;
			if ((2 & dataFlags) == 0)
			{
				alignX = reader.ReadDoubleDelta(this.insertionPoint.X);
				alignY = reader.ReadDoubleDelta(this.insertionPoint.Y);
				this.alignmentPoint.X = alignX;
				this.alignmentPoint.Y = alignY;
				this.alignmentPoint.Z = elevation;
			}
			this.normal = reader.ReadOptionalUnitZ();
			this.thickness = reader.ReadOptionalDouble();
			if ((4 & dataFlags) == 0)
			{
				this.obliqueAngle = reader.ReadDouble();
			}
			if ((8 & dataFlags) == 0)
			{
				this.rotation = reader.ReadDouble();
			}
			this.height = reader.ReadDouble();
			this.scaleFactor = 1;
			if ((16 & dataFlags) == 0)
			{
				this.scaleFactor = reader.ReadDouble();
			}
			generationFlags = 0;
			if ((32 & dataFlags) == 0)
			{
				generationFlags = reader.ReadCompactSmallInt();
			}
			if ((2 & generationFlags) == 0)
			{
				this.isBackward = false;
			}
			else
			{
				this.isBackward = true;
			}
			if ((4 & generationFlags) == 0)
			{
				this.isUpsideDown = false;
			}
			else
			{
				this.isUpsideDown = true;
			}
			if ((64 & dataFlags) == 0)
			{
				this.horizontalAlignment = (HorizontalAlignment)reader.ReadCompactSmallInt();
			}
			if ((128 & dataFlags) == 0)
			{
				this.verticalAlignment = (VerticalAlignment)reader.ReadCompactSmallInt();
			}
			// Passes handleStreamStart and headerLength where the other readers pass objectSize
			// and sizeLength.
			reader = this.SeekRecordStart(handleStreamStart, headerLength, data);
			this.textString = reader.ReadStringWide();
			reader = this.SeekBitPosition(handleStreamStart, headerLength, data);
			this.ReadHandles(reader);
			handle = new CompactInteger();
			handle.ReadValue(reader);
			this.styleHandle = handle.GetValue();
		}
	}
}
