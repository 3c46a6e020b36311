/*
 * Decodes a raster image definition object: its pixel size, file path, load state, resolution
 * units and pixel scale. Each file version from R15 to R27 has its own parser. All of them read a
 * header, the object's own handle, extended data and a reactor count, then the image fields, then
 * a handle to the image, the reactor handles and an optional extension dictionary handle. The
 * image handle may be stored relative to the object's own handle and is turned into an absolute
 * value using the same width rules in every parser. From R21 the file path comes from a separate
 * string area read as a wide string.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class RasterImageDef : DrawingObject
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong field_ImageHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string field_FilePath;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double field_Height;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double field_Width;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool field_IsLoaded;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ImageResolutionUnits field_ResolutionUnits;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double field_PixelHeight;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double field_PixelWidth;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int field_ClassVersion;

		internal RasterImageDef(Drawing drawingParent) : base(drawingParent)
		{
			base.objectKind = ObjectType.RasterImageDef;
		}

		/// <summary>
		/// 栅格图文件路径
		/// </summary>
		public string FilePath { get { return field_FilePath; } }
		/// <summary>
		/// 栅格图高度
		/// </summary>
		public double Height { get { return field_Height; } }
		/// <summary>
		/// 栅格图宽度
		/// </summary>
		public double Width { get { return field_Width; } }
		/// <summary>
		/// 栅格图是否已加载
		/// </summary>
		public bool IsLoaded { get { return field_IsLoaded; } }
		/// <summary>
		/// 栅格图分辨率单位
		/// </summary>
		public ImageResolutionUnits ResolutionUnits { get { return field_ResolutionUnits; } }
		/// <summary>
		/// 像素高度
		/// </summary>
		public double PixelHeight { get { return field_PixelHeight; } }
		/// <summary>
		/// 像素宽度
		/// </summary>
		public double PixelWidth { get { return field_PixelWidth; } }
		/// <summary>
		/// 栅格图类的版本号
		/// </summary>
		public int ClassVersion { get { return field_ClassVersion; } }

		internal override void ReadFromBytes(byte[] dataPointer, FileVersion version)
		{
			// Every supported version has its own parser; an unlisted version reads nothing and
			// leaves the defaults.
			switch (version)
			{
				case FileVersion.R15:
					Parse_R15(dataPointer);
					break;
				case FileVersion.R18:
					Parse_R18(dataPointer);
					break;
				case FileVersion.R21:
					Parse_R21(dataPointer);
					break;
				case FileVersion.R24:
					Parse_R24(dataPointer);
					break;
				case FileVersion.R27:
					Parse_R27(dataPointer);
					break;
			}
		}

		void Parse_R15(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			// Header values are read only to advance the stream; in R15 and R18 the handles follow
			// inline in the same stream, with no seek.
			strmObj.ReadCompactInt32();
			strmObj.ReadCompactSmallInt();
			strmObj.ReadInt32();
			CompactInteger handleReader = new CompactInteger();
			handleReader.ReadValue(strmObj);
			// The object's own handle; the relative image handle below is resolved against it.
			uniqueId = handleReader.GetValue();
			int xdata_size = strmObj.ReadCompactSmallInt();
			if (xdata_size == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xdata_size, strmObj);
				hasXData = true;
			}
			// Kept only to know how many reactor handles to skip after the image handle.
			int num_reactors = strmObj.ReadSmallTagged();

			// specific deal
			field_ClassVersion = strmObj.ReadSmallTagged();
			Point2d image_size_InPixels = strmObj.ReadPoint2dRaw();
			// Unlike RasterImage, the size is stored as read, in pixels, with no scaling.
			field_Width = image_size_InPixels.X;
			field_Height = image_size_InPixels.Y;
			field_FilePath = strmObj.ReadString();
			int is_loaded = strmObj.ReadOneBit();
			if (is_loaded == 1) field_IsLoaded = true;
			else field_IsLoaded = false;
			field_ResolutionUnits = (ImageResolutionUnits)strmObj.ReadByte();
			Point2d pixelsize = strmObj.ReadPoint2dRaw();
			field_PixelWidth = pixelsize.X;
			field_PixelHeight = pixelsize.Y;

			handleReader.ReadValue(strmObj);
			ulong image_absolut_handle;
			// The width selects how the value is applied: 6 means uniqueId + 1, 8 means uniqueId -
			// 1, 10 adds the read value, 12 subtracts it, and any other width takes the value as
			// absolute. For example with uniqueId 64 and a read value 3, width 10 gives 67 and
			// width 12 gives 61.
			switch (handleReader.GetWidth())
			{
				case 6:
					image_absolut_handle = uniqueId + 1;
					break;
				case 8:
					image_absolut_handle = uniqueId - 1;
					break;
				case 10:
					image_absolut_handle = uniqueId + handleReader.GetValue();
					break;
				case 12:
					image_absolut_handle = uniqueId - handleReader.GetValue();
					break;
				default:
					image_absolut_handle = handleReader.GetValue();
					break;
			}
			field_ImageHandle = image_absolut_handle;
			// Reactor handles are read only to move past them; their values are not kept.
			for (int i = 0; i < num_reactors; i++)
			{
				handleReader.ReadValue(strmObj);
			}
			// In this layout an extension dictionary handle is always present, and a value of zero
			// means there is none.
			handleReader.ReadValue(strmObj);
			if (handleReader.GetValue() == 0)
			{
				hasExtensionDictionary = false;
				return;
			}
			extensionDictionaryHandle = handleReader.GetValue();
			hasExtensionDictionary = true;
		}

		void Parse_R18(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			strmObj.ReadCompactInt32();
			strmObj.ReadCompactSmallInt();
			strmObj.ReadInt32();
			CompactInteger handleReader = new CompactInteger();
			handleReader.ReadValue(strmObj);
			uniqueId = handleReader.GetValue();
			int xdata_size = strmObj.ReadCompactSmallInt();
			if (xdata_size == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xdata_size, strmObj);
				hasXData = true;
			}
			int num_reactors = strmObj.ReadSmallTagged();
			bool has_xdictionary;
			// From R18 the presence is signalled by a bit, where 0 means a dictionary handle
			// follows; the bit must be read here, before the image fields.
			if (strmObj.ReadOneBit() == 0) has_xdictionary = true;
			else has_xdictionary = false;

			// specific deal
			field_ClassVersion = strmObj.ReadSmallTagged();
			Point2d image_size_InPixels = strmObj.ReadPoint2dRaw();
			field_Width = image_size_InPixels.X;
			field_Height = image_size_InPixels.Y;
			field_FilePath = strmObj.ReadString();
			int is_loaded = strmObj.ReadOneBit();
			if (is_loaded == 1) field_IsLoaded = true;
			else field_IsLoaded = false;
			field_ResolutionUnits = (ImageResolutionUnits)strmObj.ReadByte();
			Point2d pixelsize = strmObj.ReadPoint2dRaw();
			field_PixelWidth = pixelsize.X;
			field_PixelHeight = pixelsize.Y;

			handleReader.ReadValue(strmObj);
			ulong image_absolut_handle;
			switch (handleReader.GetWidth())
			{
				case 6:
					image_absolut_handle = uniqueId + 1;
					break;
				case 8:
					image_absolut_handle = uniqueId - 1;
					break;
				case 10:
					image_absolut_handle = uniqueId + handleReader.GetValue();
					break;
				case 12:
					image_absolut_handle = uniqueId - handleReader.GetValue();
					break;
				default:
					image_absolut_handle = handleReader.GetValue();
					break;
			}
			field_ImageHandle = image_absolut_handle;
			for (int i = 0; i < num_reactors; i++)
			{
				handleReader.ReadValue(strmObj);
			}
			// When the bit said no dictionary, no handle is read and the stream ends at the
			// reactors.
			if (has_xdictionary)
			{
				handleReader.ReadValue(strmObj);
				extensionDictionaryHandle = handleReader.GetValue();
				hasExtensionDictionary = true;
				return;
			}
			hasExtensionDictionary = false;
		}

		void Parse_R21(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			int mainHandlePosition, mainHandleSize;
			strmObj.ReadCompactInt32WithLength(out mainHandleSize);
			strmObj.ReadCompactSmallInt();
			mainHandlePosition = strmObj.ReadInt32();
			CompactInteger handleReader = new CompactInteger();
			handleReader.ReadValue(strmObj);
			uniqueId = handleReader.GetValue();
			int xdata_size = strmObj.ReadCompactSmallInt();
			if (xdata_size == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xdata_size, strmObj);
				hasXData = true;
			}
			int num_reactors = strmObj.ReadSmallTagged();
			bool has_xdictionary;
			if (strmObj.ReadOneBit() == 0) has_xdictionary = true;
			else has_xdictionary = false;

			// specific deal
			field_ClassVersion = strmObj.ReadSmallTagged();
			Point2d image_size_InPixels = strmObj.ReadPoint2dRaw();
			field_Width = image_size_InPixels.X;
			field_Height = image_size_InPixels.Y;
			// The file path no longer sits between the size and the load flag as it does in R15
			// and R18.
			int is_loaded = strmObj.ReadOneBit();
			if (is_loaded == 1) field_IsLoaded = true;
			else field_IsLoaded = false;
			field_ResolutionUnits = (ImageResolutionUnits)strmObj.ReadByte();
			Point2d pixelsize = strmObj.ReadPoint2dRaw();
			field_PixelWidth = pixelsize.X;
			field_PixelHeight = pixelsize.Y;

			// The path lives in a string area reached through the record start and is read as a
			// wide string.
			strmObj = SeekRecordStart(mainHandlePosition, mainHandleSize, dataPointer);
			field_FilePath = strmObj.ReadStringWide();
			// Moves to the handle section only after the path is read, because each seek replaces
			// the stream.
			strmObj = SeekBitPosition(mainHandlePosition, mainHandleSize, dataPointer);
			handleReader.ReadValue(strmObj);
			ulong image_absolut_handle;
			switch (handleReader.GetWidth())
			{
				case 6:
					image_absolut_handle = uniqueId + 1;
					break;
				case 8:
					image_absolut_handle = uniqueId - 1;
					break;
				case 10:
					image_absolut_handle = uniqueId + handleReader.GetValue();
					break;
				case 12:
					image_absolut_handle = uniqueId - handleReader.GetValue();
					break;
				default:
					image_absolut_handle = handleReader.GetValue();
					break;
			}
			field_ImageHandle = image_absolut_handle;
			for (int i = 0; i < num_reactors; i++)
			{
				handleReader.ReadValue(strmObj);
			}
			if (has_xdictionary)
			{
				handleReader.ReadValue(strmObj);
				extensionDictionaryHandle = handleReader.GetValue();
				hasExtensionDictionary = true;
				return;
			}
			hasExtensionDictionary = false;
		}

		void Parse_R24(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			int dataPosition;
			int mainHandlePosition = (int)strmObj.ReadCompactInt32WithLength(out dataPosition);
			int mainHandleSize, mainHandlePositionBit;
			mainHandlePositionBit = (int)strmObj.ReadVarUInt64WithLength(out mainHandleSize);
			int handlePosition = dataPosition + mainHandleSize;
			// For example a returned 100 and a bit value 3 give a handle bit position of 797.
			int handleBitPosition = mainHandlePosition * 8 - mainHandlePositionBit;

			strmObj.ReadTaggedInt();
			CompactInteger handleReader = new CompactInteger();
			handleReader.ReadValue(strmObj);
			uniqueId = handleReader.GetValue();
			int xdata_size = strmObj.ReadCompactSmallInt();
			if (xdata_size == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xdata_size, strmObj);
				hasXData = true;
			}
			int num_reactors = strmObj.ReadSmallTagged();
			bool has_xdictionary;
			if (strmObj.ReadOneBit() == 0) has_xdictionary = true;
			else has_xdictionary = false;

			// specific deal
			field_ClassVersion = strmObj.ReadSmallTagged();
			Point2d image_size_InPixels = strmObj.ReadPoint2dRaw();
			field_Width = image_size_InPixels.X;
			field_Height = image_size_InPixels.Y;
			int is_loaded = strmObj.ReadOneBit();
			if (is_loaded == 1) field_IsLoaded = true;
			else field_IsLoaded = false;
			field_ResolutionUnits = (ImageResolutionUnits)strmObj.ReadByte();
			Point2d pixelsize = strmObj.ReadPoint2dRaw();
			field_PixelWidth = pixelsize.X;
			field_PixelHeight = pixelsize.Y;

			// The seeks take the derived positions rather than the raw header values used in
			// Parse_R21.
			strmObj = SeekRecordStart(handleBitPosition, handlePosition, dataPointer);
			field_FilePath = strmObj.ReadStringWide();
			strmObj = SeekBitPosition(handleBitPosition, handlePosition, dataPointer);
			handleReader.ReadValue(strmObj);
			ulong image_absolut_handle;
			switch (handleReader.GetWidth())
			{
				case 6:
					image_absolut_handle = uniqueId + 1;
					break;
				case 8:
					image_absolut_handle = uniqueId - 1;
					break;
				case 10:
					image_absolut_handle = uniqueId + handleReader.GetValue();
					break;
				case 12:
					image_absolut_handle = uniqueId - handleReader.GetValue();
					break;
				default:
					image_absolut_handle = handleReader.GetValue();
					break;
			}
			field_ImageHandle = image_absolut_handle;
			for (int i = 0; i < num_reactors; i++)
			{
				handleReader.ReadValue(strmObj);
			}
			if (has_xdictionary)
			{
				handleReader.ReadValue(strmObj);
				extensionDictionaryHandle = handleReader.GetValue();
				hasExtensionDictionary = true;
				return;
			}
			hasExtensionDictionary = false;
		}

		void Parse_R27(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			int dataPosition;
			int mainHandlePosition = (int)strmObj.ReadCompactInt32WithLength(out dataPosition);
			int mainHandleSize, mainHandlePositionBit;
			mainHandlePositionBit = (int)strmObj.ReadVarUInt64WithLength(out mainHandleSize);
			int handlePosition = dataPosition + mainHandleSize;
			int handleBitPosition = mainHandlePosition * 8 - mainHandlePositionBit;

			strmObj.ReadTaggedInt();
			CompactInteger handleReader = new CompactInteger();
			handleReader.ReadValue(strmObj);
			uniqueId = handleReader.GetValue();
			int xdata_size = strmObj.ReadCompactSmallInt();
			if (xdata_size == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xdata_size, strmObj);
				hasXData = true;
			}
			int num_reactors = strmObj.ReadSmallTagged();
			bool has_xdictionary;
			if (strmObj.ReadOneBit() == 0) has_xdictionary = true;
			else has_xdictionary = false;
			// An extra bit found only in the R27 layout, read and dropped so the image fields line
			// up.
			strmObj.ReadOneBit();

			// specific deal
			field_ClassVersion = strmObj.ReadSmallTagged();
			Point2d image_size_InPixels = strmObj.ReadPoint2dRaw();
			field_Width = image_size_InPixels.X;
			field_Height = image_size_InPixels.Y;
			int is_loaded = strmObj.ReadOneBit();
			if (is_loaded == 1) field_IsLoaded = true;
			else field_IsLoaded = false;
			field_ResolutionUnits = (ImageResolutionUnits)strmObj.ReadByte();
			Point2d pixelsize = strmObj.ReadPoint2dRaw();
			field_PixelWidth = pixelsize.X;
			field_PixelHeight = pixelsize.Y;

			strmObj = SeekRecordStart(handleBitPosition, handlePosition, dataPointer);
			field_FilePath = strmObj.ReadStringWide();
			strmObj = SeekBitPosition(handleBitPosition, handlePosition, dataPointer);
			handleReader.ReadValue(strmObj);
			ulong image_absolut_handle;
			switch (handleReader.GetWidth())
			{
				case 6:
					image_absolut_handle = uniqueId + 1;
					break;
				case 8:
					image_absolut_handle = uniqueId - 1;
					break;
				case 10:
					image_absolut_handle = uniqueId + handleReader.GetValue();
					break;
				case 12:
					image_absolut_handle = uniqueId - handleReader.GetValue();
					break;
				default:
					image_absolut_handle = handleReader.GetValue();
					break;
			}
			field_ImageHandle = image_absolut_handle;
			for (int i = 0; i < num_reactors; i++)
			{
				handleReader.ReadValue(strmObj);
			}
			if (has_xdictionary)
			{
				handleReader.ReadValue(strmObj);
				extensionDictionaryHandle = handleReader.GetValue();
				hasExtensionDictionary = true;
				return;
			}
			hasExtensionDictionary = false;
		}
	}
}
