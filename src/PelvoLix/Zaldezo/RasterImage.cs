/*
 * Decodes a raster image entity: its placement, size, display flags, clip boundary and a reference
 * to its image definition. One parser covers R15 to R21 and another covers R24 and R27. Both read
 * the common entity data, then the image-specific fields, then seek to the handle section for the
 * common handles and the image definition handle. Width, height and rotation are derived from the
 * U and V direction vectors while parsing. The definition object itself is only looked up in the
 * drawing's object table when ImageDef is first read.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class RasterImage : DrawingEntity
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point2dList field_Vertices;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		IEntityPool<Point2d> field_VertexPool;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ImageBoundryType field_BoundryType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong field_ImageDefHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		RasterImageDef field_ImageDef;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double field_Height;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double field_Width;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double field_Rotation;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool field_ShowImage;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int field_Brightness;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool field_ShowClipped;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int field_Contrast;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int field_Fade;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool field_ShowRotation;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool field_TransparencyOn;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int field_ClassVersion;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d field_InsertionPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d field_UDirection;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d field_VDirection;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool field_IsClipped;

		internal RasterImage(Drawing drawingParent) : base(drawingParent)
		{
			field_Vertices = new Point2dList();
			field_VertexPool = field_Vertices;
			base.objectKind = ObjectType.RasterImage;
		}

		/// <summary>
		/// 栅格图剪裁边界类型
		/// </summary>
		public ImageBoundryType BoundryType { get { return field_BoundryType; } }
		/// <summary>
		/// 栅格图剪裁边界端点
		/// </summary>
		public Point2dList Vertices { get { return field_Vertices; } }
		/// <summary>
		/// 栅格图定义数据
		/// </summary>
		public RasterImageDef ImageDef
		{
			get
			{
				// The lookup result is cached, so later reads skip the object table; a null result
				// is not cached and the lookup runs again on the next read.
				if (field_ImageDef == null)
				{
					// The explicit cast throws if the object found under this handle is not a
					// RasterImageDef.
					field_ImageDef = (RasterImageDef)drawing.GetObjectTable().GetObjectOfType(field_ImageDefHandle, ObjectType.RasterImageDef);
				}
				return field_ImageDef;
			}
		}
		/// <summary>
		/// 栅格图高度
		/// </summary>
		public double Height { get { return field_Height; } }
		/// <summary>
		/// 栅格图宽度
		/// </summary>
		public double Width { get { return field_Width; } }
		/// <summary>
		/// 栅格图旋转角度
		/// </summary>
		public double Rotation { get { return field_Rotation; } }
		/// <summary>
		/// 表示是否显示图像
		/// </summary>
		public bool ShowImage { get { return field_ShowImage; } }
		/// <summary>
		/// 表示栅格图亮度
		/// </summary>
		public int Brightness { get { return field_Brightness; } }
		/// <summary>
		/// 剪裁显示标志
		/// </summary>
		public bool ShowClipped { get { return field_ShowClipped; } }
		/// <summary>
		/// 表示栅格图对比度
		/// </summary>
		public int Contrast { get { return field_Contrast; } }
		/// <summary>
		/// 表示栅格图淡入设置
		/// </summary>
		public int Fade { get { return field_Fade; } }
		/// <summary>
		/// 表示旋转时是否显示图像
		/// </summary>
		public bool ShowRotation { get { return field_ShowRotation; } }
		/// <summary>
		/// 表示是否开启对象的透明度
		/// </summary>
		public bool TransparencyOn { get { return field_TransparencyOn; } }
		/// <summary>
		/// 栅格图类的版本号
		/// </summary>
		public int ClassVersion { get { return field_ClassVersion; } }
		/// <summary>
		/// 插入点坐标
		/// </summary>
		public Point3d InsertionPoint { get { return field_InsertionPoint; } }
		/// <summary>
		/// 栅格图U方向向量
		/// </summary>
		public Point3d UDirection { get { return field_UDirection; } }
		/// <summary>
		/// 栅格图V方向向量
		/// </summary>
		public Point3d VDirection { get { return field_VDirection; } }
		/// <summary>
		/// 栅格图是否已被剪裁
		/// </summary>
		public bool IsClipped { get { return field_IsClipped; } }

		internal override void ReadFromBytes(byte[] dataPointer, FileVersion version)
		{
			// R15, R18 and R21 use the same layout; any version not listed leaves every field at
			// its default.
			switch (version)
			{
				case FileVersion.R15:
					Parse_R15(dataPointer);
					break;
				case FileVersion.R18:
					Parse_R15(dataPointer);
					break;
				case FileVersion.R21:
					Parse_R15(dataPointer);
					break;
				case FileVersion.R24:
					Parse_R24(dataPointer);
					break;
				case FileVersion.R27:
					Parse_R24(dataPointer);
					break;
			}
		}

		void Parse_R15(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			int mainHandlePosition, mainHandleSize;
			strmObj.ReadCompactInt32WithLength(out mainHandleSize);
			strmObj.ReadCompactSmallInt();
			mainHandlePosition = strmObj.ReadInt32();
			// No versioned dimension data is read here, unlike the dimension entities; image
			// fields follow the entity data directly.
			ReadEntity(strmObj);

			// specific deal
			field_ClassVersion = strmObj.ReadSmallTagged();
			field_InsertionPoint = strmObj.ReadPoint3dDouble();
			GeometryCalculator ucs = new GeometryCalculator();
			field_UDirection = strmObj.ReadPoint3dDouble();
			// The length of the U vector in the XY plane, with Z set to zero, serves as the
			// drawing size of one pixel along U.
			double angleU = ucs.Distance3D(0.0, 0.0, 0.0, field_UDirection.X, field_UDirection.Y, 0.0);
			field_VDirection = strmObj.ReadPoint3dDouble();
			double angleV = ucs.Distance3D(0.0, 0.0, 0.0, field_VDirection.X, field_VDirection.Y, 0.0);
			// Rotation is the bearing of the U vector from the origin, so it depends only on U's X
			// and Y.
			field_Rotation = ucs.BearingAngle(0.0, 0.0, field_UDirection.X, field_UDirection.Y);
			ucs = null;
			Point2d image_size_InPixels = strmObj.ReadPoint2dRaw();
			field_Width = image_size_InPixels.X * angleU;
			// For example a U vector of (0.5, 0, 0) and an image 200 pixels wide give a width of
			// 200 * 0.5 = 100.
			field_Height = image_size_InPixels.Y * angleV;
			// Bit 1 sets ShowImage, bit 2 ShowRotation, bit 4 ShowClipped and bit 8
			// TransparencyOn; the checks are not in bit order.
			int b_dis_of_flag1 = strmObj.ReadCompactSmallInt();
			if ((b_dis_of_flag1 & 1) == 0) field_ShowImage = false;
			else field_ShowImage = true;
			if ((b_dis_of_flag1 & 4) == 0) field_ShowClipped = false;
			else field_ShowClipped = true;
			if ((b_dis_of_flag1 & 2) == 0) field_ShowRotation = false;
			else field_ShowRotation = true;
			if ((b_dis_of_flag1 & 8) == 0) field_TransparencyOn = false;
			else field_TransparencyOn = true;
			int is_there_clip_boundary = strmObj.ReadOneBit();
			if (is_there_clip_boundary == 1) field_IsClipped = true;
			else field_IsClipped = false;
			field_Brightness = strmObj.ReadByte();
			field_Contrast = strmObj.ReadByte();
			field_Fade = strmObj.ReadByte();
			int num_clip_boundary_vertices = strmObj.ReadCompactSmallInt();
			// The same value is kept both as the boundary type and as the branch selector below.
			field_BoundryType = (ImageBoundryType)num_clip_boundary_vertices;
			// A value of 1 means exactly two points follow with no count; any other value means an
			// explicit vertex count precedes the points.
			if (num_clip_boundary_vertices == 1)
			{
				field_VertexPool.AddFromPool(strmObj.ReadPoint2dRaw());
				field_VertexPool.AddFromPool(strmObj.ReadPoint2dRaw());
			}
			else
			{
				int num_of_vertices = strmObj.ReadSmallTagged();
				for (int i = 0; i < num_of_vertices; i++)
				{
					// A count of zero or less reads no points and leaves the list as it was.
					field_VertexPool.AddFromPool(strmObj.ReadPoint2dRaw());
				}
			}

			strmObj = SeekBitPosition(mainHandlePosition, mainHandleSize, dataPointer);
			ReadHandles(strmObj);
			// The image definition handle comes directly after the common handles, so ReadHandles
			// must be called first.
			CompactInteger imagedef_handle = new CompactInteger();
			imagedef_handle.ReadValue(strmObj);
			field_ImageDefHandle = imagedef_handle.GetValue();
			// Advances past the next handle; its value is not kept because nothing reads it before
			// the method returns.
			imagedef_handle.ReadValue(strmObj);
		}

		void Parse_R24(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			int dataPosition;
			int mainHandlePosition = (int)strmObj.ReadCompactInt32WithLength(out dataPosition);
			int mainHandleSize, mainHandlePositionBit;
			// The out value is the size added to dataPosition to get the handle end position
			// below.
			mainHandlePositionBit = (int)strmObj.ReadVarUInt64WithLength(out mainHandleSize);
			int handlePosition = dataPosition + mainHandleSize;
			int handleBitPosition = mainHandlePosition * 8 - mainHandlePositionBit;

			// main of entity
			strmObj.ReadTaggedInt();
			ReadEntity(strmObj);

			// specific deal
			field_ClassVersion = strmObj.ReadSmallTagged();
			field_InsertionPoint = strmObj.ReadPoint3dDouble();
			GeometryCalculator ucs = new GeometryCalculator();
			field_UDirection = strmObj.ReadPoint3dDouble();
			double angleU = ucs.Distance3D(0.0, 0.0, 0.0, field_UDirection.X, field_UDirection.Y, 0.0);
			field_VDirection = strmObj.ReadPoint3dDouble();
			double angleV = ucs.Distance3D(0.0, 0.0, 0.0, field_VDirection.X, field_VDirection.Y, 0.0);
			field_Rotation = ucs.BearingAngle(0.0, 0.0, field_UDirection.X, field_UDirection.Y);
			ucs = null;
			Point2d image_size_InPixels = strmObj.ReadPoint2dRaw();
			field_Width = image_size_InPixels.X * angleU;
			field_Height = image_size_InPixels.Y * angleV;
			int b_dis_of_flag1 = strmObj.ReadCompactSmallInt();
			if ((b_dis_of_flag1 & 1) == 0) field_ShowImage = false;
			else field_ShowImage = true;
			if ((b_dis_of_flag1 & 4) == 0) field_ShowClipped = false;
			else field_ShowClipped = true;
			if ((b_dis_of_flag1 & 2) == 0) field_ShowRotation = false;
			else field_ShowRotation = true;
			if ((b_dis_of_flag1 & 8) == 0) field_TransparencyOn = false;
			else field_TransparencyOn = true;
			int is_there_clip_boundary = strmObj.ReadOneBit();
			if (is_there_clip_boundary == 1) field_IsClipped = true;
			else field_IsClipped = false;
			field_Brightness = strmObj.ReadByte();
			field_Contrast = strmObj.ReadByte();
			field_Fade = strmObj.ReadByte();
			// An extra bit present only in this layout, read and dropped so the boundary fields
			// line up.
			strmObj.ReadOneBit();
			int num_clip_boundary_vertices = strmObj.ReadCompactSmallInt();
			field_BoundryType = (ImageBoundryType)num_clip_boundary_vertices;
			if (num_clip_boundary_vertices == 1)
			{
				field_VertexPool.AddFromPool(strmObj.ReadPoint2dRaw());
				field_VertexPool.AddFromPool(strmObj.ReadPoint2dRaw());
			}
			else
			{
				int num_of_vertices = strmObj.ReadSmallTagged();
				for (int i = 0; i < num_of_vertices; i++)
				{
					field_VertexPool.AddFromPool(strmObj.ReadPoint2dRaw());
				}
			}

			// Seeks with the derived bit position, unlike Parse_R15, which uses the raw header
			// values.
			strmObj = SeekBitPosition(handleBitPosition, handlePosition, dataPointer);
			ReadHandles(strmObj);
			CompactInteger imagedef_handle = new CompactInteger();
			imagedef_handle.ReadValue(strmObj);
			field_ImageDefHandle = imagedef_handle.GetValue();
			imagedef_handle.ReadValue(strmObj);
		}

	}
}
