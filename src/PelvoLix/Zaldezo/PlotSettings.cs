/*
 * Decodes one plot-settings object from its raw record bytes and exposes the decoded values
 * through read-only properties. ReadFromBytes picks one of five readers by file version. Each
 * reader walks a BitStream through the same sequence: object header, optional extended data, a
 * packed flag word, margins, paper and window geometry, scales, and finally the handle section.
 * ReadR15 and ReadR18 read their strings inline. ReadR21, ReadR24 and ReadR27 read the numeric
 * fields first, then open fresh streams: SeekRecordStart for the wide strings and SeekBitPosition
 * for the handles. All readers fill the same internal backing fields, and the getters return those
 * fields unchanged.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Print/plot settings.
	/// </summary>
	public class PlotSettings : DrawingObject
	{
		/// <summary>
		/// Internal, so only assembly code builds it; the drawing goes to the base constructor, and
		/// every property stays at its default until ReadFromBytes runs.
		/// </summary>
		internal PlotSettings(Drawing d)
			: base(d)
		{
			this.objectKind = ObjectType.PlotSettings;
		}

		/// <summary>
		/// Each backing field is internal and hidden from the debugger. The readers below assign it
		/// and the matching getter returns it as is, with no public setter.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string PageSetupNameValue;
		/// <summary>
		/// Page setup name.
		/// </summary>
		public string PageSetupName
		{
			get { return this.PageSetupNameValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string ConfigurationNameValue;
		/// <summary>
		/// Configuration name.
		/// </summary>
		public string ConfigurationName
		{
			get { return this.ConfigurationNameValue; }
		}

		/// <summary>
		/// The ten bool fields starting here are each taken from one bit of the flag word that
		/// every reader decodes; the masks are listed where that word is read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool CenterPlotValue;
		/// <summary>
		/// A value indicating whether to center the plot.
		/// </summary>
		public bool CenterPlot
		{
			get { return this.CenterPlotValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsModelSpaceValue;
		/// <summary>
		/// A value indicating whether the ModelSpace is to be plotted.
		/// </summary>
		public bool IsModelSpace
		{
			get { return this.IsModelSpaceValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool PlotHiddenValue;
		/// <summary>
		/// A value indicating whether to plot the drawing using hidden lines.
		/// </summary>
		public bool PlotHidden
		{
			get { return this.PlotHiddenValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool PlotViewportBordersValue;
		/// <summary>
		/// A value indicating whether to plot the drawing with the viewport borders.
		/// </summary>
		public bool PlotViewportBorders
		{
			get { return this.PlotViewportBordersValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool PlotViewportsFirstValue;
		/// <summary>
		/// A value indicating whether to plot the viewports first.
		/// </summary>
		public bool PlotViewportsFirst
		{
			get { return this.PlotViewportsFirstValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool PlotWithLineweightsValue;
		/// <summary>
		/// A value indicating whether to plot the drawing with lineweights.
		/// </summary>
		public bool PlotWithLineweights
		{
			get { return this.PlotWithLineweightsValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool PlotWithPlotStylesValue;
		/// <summary>
		/// A value indicating whether to plot the drawing with plot styles.
		/// </summary>
		public bool PlotWithPlotStyles
		{
			get { return this.PlotWithPlotStylesValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool ScaleLineweightsValue;
		/// <summary>
		/// A value indicating whether to scale lineweights.
		/// </summary>
		public bool ScaleLineweights
		{
			get { return this.ScaleLineweightsValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool ShowPlotStylesValue;
		/// <summary>
		/// A value indicating whether to show the plot styles.
		/// </summary>
		public bool ShowPlotStyles
		{
			get { return this.ShowPlotStylesValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool UseStandardScaleValue;
		/// <summary>
		/// A value indicating whether to scale the plot by a standard scale.
		/// </summary>
		public bool UseStandardScale
		{
			get { return this.UseStandardScaleValue; }
		}

		/// <summary>
		/// Every reader reads the six doubles from here on in the same order: left, bottom, right,
		/// top, paper width, paper height. No unit conversion is applied to them.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double LeftMarginValue;
		/// <summary>
		/// Left margin, in paper units.
		/// </summary>
		public double LeftMargin
		{
			get { return this.LeftMarginValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double BottomMarginValue;
		/// <summary>
		/// Bottom margin, in paper units.
		/// </summary>
		public double BottomMargin
		{
			get { return this.BottomMarginValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double RightMarginValue;
		/// <summary>
		/// Right margin, in paper units.
		/// </summary>
		public double RightMargin
		{
			get { return this.RightMarginValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double TopMarginValue;
		/// <summary>
		/// Top margin, in paper units.
		/// </summary>
		public double TopMargin
		{
			get { return this.TopMarginValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double PaperWidthValue;
		/// <summary>
		/// Paper width, in paper units.
		/// </summary>
		public double PaperWidth
		{
			get { return this.PaperWidthValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double PaperHeightValue;
		/// <summary>
		/// Paper height, in paper units.
		/// </summary>
		public double PaperHeight
		{
			get { return this.PaperHeightValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string PaperSizeValue;
		/// <summary>
		/// Paper size.
		/// </summary>
		public string PaperSize
		{
			get { return this.PaperSizeValue; }
		}

		/// <summary>
		/// Point2d is a class with public setters, and the getter returns this same instance, so
		/// changing X or Y on the returned object changes the stored origin.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Point2d PlotOriginValue;
		/// <summary>
		/// Plot origin, in paper units.
		/// </summary>
		public Point2d PlotOrigin
		{
			get { return this.PlotOriginValue; }
		}

		/// <summary>
		/// The three enum fields from here are plain casts of compact small ints with no range
		/// check, so a stored value with no named member is kept as that raw number.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal PlotPaperUnits PaperUnitsValue;
		/// <summary>
		/// Paper units.
		/// </summary>
		public PlotPaperUnits PaperUnits
		{
			get { return this.PaperUnitsValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal PlotRotation PlotRotationValue;
		/// <summary>
		/// Plot rotation.
		/// </summary>
		public PlotRotation PlotRotation
		{
			get { return this.PlotRotationValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal PlotType PlotTypeValue;
		/// <summary>
		/// Plot type.
		/// </summary>
		public PlotType PlotType
		{
			get { return this.PlotTypeValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Point2d WindowMinValue;
		/// <summary>
		/// Plot window minimum X, Y, in drawing units.
		/// </summary>
		public Point2d WindowMin
		{
			get { return this.WindowMinValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Point2d WindowMaxValue;
		/// <summary>
		/// Plot window maximum X, Y, in drawing units.
		/// </summary>
		public Point2d WindowMax
		{
			get { return this.WindowMaxValue; }
		}

		/// <summary>
		/// Only ReadR15 assigns this field; after any other reader it keeps whatever it already
		/// held.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string ViewToPlotValue;
		/// <summary>
		/// View to plot.
		/// </summary>
		public string ViewToPlot
		{
			get { return this.ViewToPlotValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double RealWorldUnitsValue;
		/// <summary>
		/// Real world units.
		/// </summary>
		public double RealWorldUnits
		{
			get { return this.RealWorldUnitsValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double DrawingUnitsValue;
		/// <summary>
		/// Drawing units.
		/// </summary>
		public double DrawingUnits
		{
			get { return this.DrawingUnitsValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string StyleSheetValue;
		/// <summary>
		/// Style sheet.
		/// </summary>
		public string StyleSheet
		{
			get { return this.StyleSheetValue; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal PlotScale StandardScaleValue;
		/// <summary>
		/// Standard scale.
		/// </summary>
		public PlotScale StandardScale
		{
			get { return this.StandardScaleValue; }
		}

		/// <summary>
		/// Receives the handle decoded from the first entry of the handle section in every reader;
		/// no public property in this class exposes it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ulong ObjectHandleValue;

		/// <summary>
		/// Dispatches on the file version. Any version other than R15, R18, R21, R24 or R27 returns
		/// without reading, so every field keeps its prior value.
		/// </summary>
		internal override void ReadFromBytes(byte[] bytes, FileVersion version)
		{
			if (version == FileVersion.R15)
			{
				this.ReadR15(bytes);
				return;
			}
			if (version == FileVersion.R18)
			{
				this.ReadR18(bytes);
				return;
			}
			if (version == FileVersion.R21)
			{
				this.ReadR21(bytes);
				return;
			}
			if (version == FileVersion.R24)
			{
				this.ReadR24(bytes);
				return;
			}
			if (version == FileVersion.R27)
			{
				this.ReadR27(bytes);
				return;
			}
		}

		/// <summary>
		/// Reads the whole record front to back from one BitStream. Strings and handles must
		/// therefore be consumed in exactly the stored order; one read too many or too few shifts
		/// every later value.
		/// </summary>
		void ReadR15(byte[] bytes)
		{
			int size, handleCount;
			CompactInteger handle;
			int flag, index;
			ulong ownerHandle;
			BitStream bitStream = new BitStream(bytes);

			// These three header values are read only to advance the stream, and their results are
			// dropped.
			bitStream.ReadCompactInt32();
			bitStream.ReadCompactSmallInt();
			bitStream.ReadInt32();

			// The first handle becomes this object's id. The same CompactInteger is then reused
			// for every later handle read, so its earlier value is overwritten each time.
			handle = new CompactInteger();
			handle.ReadValue(bitStream);

			this.uniqueId = handle.GetValue();
			// A size of zero means no extended data follows; otherwise ReadExtendedData must
			// consume exactly that block before the next field is read.
			size = bitStream.ReadCompactSmallInt();
			if (size == 0)
			{
				this.hasXData = false;
			}
			else
			{
				ReadExtendedData(size, bitStream);
				this.hasXData = true;
			}

			// handleCount is held until the handle section, where that many handles are skipped
			// after the owner handle.
			handleCount = bitStream.ReadSmallTagged();

			this.PageSetupNameValue = bitStream.ReadString();
			this.ConfigurationNameValue = bitStream.ReadString();

			// Each property tests one bit: 1 viewport borders, 2 show plot styles, 4 center, 8
			// hidden, 16 standard scale, 32 plot styles, 64 scale lineweights, 128 lineweights,
			// 512 viewports first, 1024 model space. For example, flag 1029 (1024 + 4 + 1) sets
			// only IsModelSpace, CenterPlot and PlotViewportBorders. Bit 256 is not tested by any
			// reader.
			flag = bitStream.ReadCompactSmallInt();

			if ((flag & 4) == 0)
			{
				this.CenterPlotValue = false;
			}
			else
			{
				this.CenterPlotValue = true;
			}

			if ((flag & 1024) == 0)
			{
				this.IsModelSpaceValue = false;
			}
			else
			{
				this.IsModelSpaceValue = true;
			}

			if ((flag & 8) == 0)
			{
				this.PlotHiddenValue = false;
			}
			else
			{
				this.PlotHiddenValue = true;
			}

			if ((flag & 1) == 0)
			{
				this.PlotViewportBordersValue = false;
			}
			else
			{
				this.PlotViewportBordersValue = true;
			}

			if ((flag & 512) == 0)
			{
				this.PlotViewportsFirstValue = false;
			}
			else
			{
				this.PlotViewportsFirstValue = true;
			}

			if ((flag & 128) == 0)
			{
				this.PlotWithLineweightsValue = false;
			}
			else
			{
				this.PlotWithLineweightsValue = true;
			}

			if ((flag & 32) == 0)
			{
				this.PlotWithPlotStylesValue = false;
			}
			else
			{
				this.PlotWithPlotStylesValue = true;
			}

			if ((flag & 64) == 0)
			{
				this.ScaleLineweightsValue = false;
			}
			else
			{
				this.ScaleLineweightsValue = true;
			}

			if ((flag & 2) == 0)
			{
				this.ShowPlotStylesValue = false;
			}
			else
			{
				this.ShowPlotStylesValue = true;
			}

			if ((flag & 16) == 0)
			{
				this.UseStandardScaleValue = false;
			}
			else
			{
				this.UseStandardScaleValue = true;
			}

			this.LeftMarginValue = bitStream.ReadDoubleTagged();
			this.BottomMarginValue = bitStream.ReadDoubleTagged();
			this.RightMarginValue = bitStream.ReadDoubleTagged();
			this.TopMarginValue = bitStream.ReadDoubleTagged();
			this.PaperWidthValue = bitStream.ReadDoubleTagged();
			this.PaperHeightValue = bitStream.ReadDoubleTagged();
			this.PaperSizeValue = bitStream.ReadString();
			this.PlotOriginValue = bitStream.ReadPoint2dDouble();
			// The casts accept any integer, so an out-of-range stored value reaches the property
			// unchanged.
			this.PaperUnitsValue = (PlotPaperUnits)bitStream.ReadCompactSmallInt();
			this.PlotRotationValue = (PlotRotation)bitStream.ReadCompactSmallInt();
			this.PlotTypeValue = (PlotType)bitStream.ReadCompactSmallInt();
			this.WindowMinValue = bitStream.ReadPoint2dDouble();
			this.WindowMaxValue = bitStream.ReadPoint2dDouble();
			this.ViewToPlotValue = bitStream.ReadString();

			this.RealWorldUnitsValue = bitStream.ReadDoubleTagged();
			this.DrawingUnitsValue = bitStream.ReadDoubleTagged();
			this.StyleSheetValue = bitStream.ReadString();
			this.StandardScaleValue = (PlotScale)bitStream.ReadCompactSmallInt();

			// A double and a 2D point follow the standard scale; they are read only to stay
			// aligned and are then discarded.
			bitStream.ReadDoubleTagged();
			bitStream.ReadPoint2dDouble();

			// The width chosen by ReadValue decides how the value combines with UniqueId. Width 6
			// gives UniqueId + 1 and width 8 gives UniqueId - 1. Width 10 adds the read value and
			// width 12 subtracts it. Any other width uses the value directly. For example,
			// UniqueId 0x20 with width 10 and value 3 gives 0x23.
			handle.ReadValue(bitStream);
			switch (handle.GetWidth())
			{
				case 6:
					ownerHandle = UniqueId + 1ul;
					break;
				case 8:
					ownerHandle = UniqueId - 1ul;
					break;
				case 10:
					ownerHandle = UniqueId + handle.GetValue();
					break;
				case 12:
					ownerHandle = UniqueId - handle.GetValue();
					break;
				default:
					ownerHandle = handle.GetValue();
					break;
			}
			this.ObjectHandleValue = ownerHandle;

			// Reads handleCount handles into the reused CompactInteger and discards each one, so
			// the next read lands on the extension dictionary handle.
			for (index = 0; index < handleCount; index++)
			{
				handle.ReadValue(bitStream);
			}

			// This layout always reads a dictionary handle. A value of zero means there is none,
			// and extensionDictionaryHandle is then left untouched.
			handle.ReadValue(bitStream);
			if (handle.GetValue() == 0ul)
			{
				this.hasExtensionDictionary = false;
				return;
			}

			this.extensionDictionaryHandle = handle.GetValue();
			this.hasExtensionDictionary = true;
		}

		/// <summary>
		/// Follows ReadR15 with three differences. A bit after handleCount announces the
		/// dictionary, no ViewToPlot string is read, and three extra compact small ints follow the
		/// discarded double and point.
		/// </summary>
		void ReadR18(byte[] bytes)
		{
			int size, handleCount;
			bool hasDictionary;
			CompactInteger handle;
			int flag, index;
			ulong ownerHandle;
			BitStream bitStream = new BitStream(bytes);

			bitStream.ReadCompactInt32();
			bitStream.ReadCompactSmallInt();
			bitStream.ReadInt32();

			handle = new CompactInteger();
			handle.ReadValue(bitStream);

			this.uniqueId = handle.GetValue();
			size = bitStream.ReadCompactSmallInt();
			if (size == 0)
			{
				this.hasXData = false;
			}
			else
			{
				ReadExtendedData(size, bitStream);
				this.hasXData = true;
			}

			handleCount = bitStream.ReadSmallTagged();
			// The bit is inverted: 0 means a dictionary handle is read at the end, and 1 means
			// none is.
			if (bitStream.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}

			this.PageSetupNameValue = bitStream.ReadString();
			this.ConfigurationNameValue = bitStream.ReadString();

			flag = bitStream.ReadCompactSmallInt();

			if ((flag & 4) == 0)
			{
				this.CenterPlotValue = false;
			}
			else
			{
				this.CenterPlotValue = true;
			}

			if ((flag & 1024) == 0)
			{
				this.IsModelSpaceValue = false;
			}
			else
			{
				this.IsModelSpaceValue = true;
			}

			if ((flag & 8) == 0)
			{
				this.PlotHiddenValue = false;
			}
			else
			{
				this.PlotHiddenValue = true;
			}

			if ((flag & 1) == 0)
			{
				this.PlotViewportBordersValue = false;
			}
			else
			{
				this.PlotViewportBordersValue = true;
			}

			if ((flag & 512) == 0)
			{
				this.PlotViewportsFirstValue = false;
			}
			else
			{
				this.PlotViewportsFirstValue = true;
			}

			if ((flag & 128) == 0)
			{
				this.PlotWithLineweightsValue = false;
			}
			else
			{
				this.PlotWithLineweightsValue = true;
			}

			if ((flag & 32) == 0)
			{
				this.PlotWithPlotStylesValue = false;
			}
			else
			{
				this.PlotWithPlotStylesValue = true;
			}

			if ((flag & 64) == 0)
			{
				this.ScaleLineweightsValue = false;
			}
			else
			{
				this.ScaleLineweightsValue = true;
			}

			if ((flag & 2) == 0)
			{
				this.ShowPlotStylesValue = false;
			}
			else
			{
				this.ShowPlotStylesValue = true;
			}

			if ((flag & 16) == 0)
			{
				this.UseStandardScaleValue = false;
			}
			else
			{
				this.UseStandardScaleValue = true;
			}

			this.LeftMarginValue = bitStream.ReadDoubleTagged();
			this.BottomMarginValue = bitStream.ReadDoubleTagged();
			this.RightMarginValue = bitStream.ReadDoubleTagged();
			this.TopMarginValue = bitStream.ReadDoubleTagged();
			this.PaperWidthValue = bitStream.ReadDoubleTagged();
			this.PaperHeightValue = bitStream.ReadDoubleTagged();
			this.PaperSizeValue = bitStream.ReadString();
			this.PlotOriginValue = bitStream.ReadPoint2dDouble();
			this.PaperUnitsValue = (PlotPaperUnits)bitStream.ReadCompactSmallInt();
			this.PlotRotationValue = (PlotRotation)bitStream.ReadCompactSmallInt();
			this.PlotTypeValue = (PlotType)bitStream.ReadCompactSmallInt();
			this.WindowMinValue = bitStream.ReadPoint2dDouble();
			this.WindowMaxValue = bitStream.ReadPoint2dDouble();

			this.RealWorldUnitsValue = bitStream.ReadDoubleTagged();
			this.DrawingUnitsValue = bitStream.ReadDoubleTagged();
			this.StyleSheetValue = bitStream.ReadString();
			this.StandardScaleValue = (PlotScale)bitStream.ReadCompactSmallInt();

			bitStream.ReadDoubleTagged();
			bitStream.ReadPoint2dDouble();
			// These three compact small ints are read only to keep the stream aligned before the
			// owner handle.
			bitStream.ReadCompactSmallInt();
			bitStream.ReadCompactSmallInt();
			bitStream.ReadCompactSmallInt();

			handle.ReadValue(bitStream);
			switch (handle.GetWidth())
			{
				case 6:
					ownerHandle = UniqueId + 1ul;
					break;
				case 8:
					ownerHandle = UniqueId - 1ul;
					break;
				case 10:
					ownerHandle = UniqueId + handle.GetValue();
					break;
				case 12:
					ownerHandle = UniqueId - handle.GetValue();
					break;
				default:
					ownerHandle = handle.GetValue();
					break;
			}
			this.ObjectHandleValue = ownerHandle;

			for (index = 0; index < handleCount; index++)
			{
				handle.ReadValue(bitStream);
			}

			// Unlike ReadR15, the dictionary handle is read only when the earlier bit announced
			// one, and its value is stored without a zero test.
			if (hasDictionary)
			{
				handle.ReadValue(bitStream);
				this.extensionDictionaryHandle = handle.GetValue();
				this.hasExtensionDictionary = true;
				return;
			}

			this.hasExtensionDictionary = false;
		}

		/// <summary>
		/// Numbers are read from the main stream. The four strings and the handles are then read
		/// from separate streams that SeekRecordStart and SeekBitPosition build from bitPosition
		/// and sizeLength.
		/// </summary>
		void ReadR21(byte[] bytes)
		{
			int bitPosition, size, handleCount;
			bool hasDictionary;
			CompactInteger handle;
			int flag, index;
			ulong ownerHandle;
			BitStream bitStream = new BitStream(bytes);

			int sizeLength;
			// sizeLength, reported alongside the size, is later passed to both seek helpers
			// together with bitPosition.
			bitStream.ReadCompactInt32WithLength(out sizeLength);
			bitStream.ReadCompactSmallInt();
			// Unlike ReadR15, this Int32 is kept as bitPosition, the value both seek helpers are
			// given.
			bitPosition = bitStream.ReadInt32();

			handle = new CompactInteger();
			handle.ReadValue(bitStream);

			this.uniqueId = handle.GetValue();
			size = bitStream.ReadCompactSmallInt();
			if (size == 0)
			{
				this.hasXData = false;
			}
			else
			{
				ReadExtendedData(size, bitStream);
				this.hasXData = true;
			}

			handleCount = bitStream.ReadSmallTagged();
			if (bitStream.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}

			// No strings come before the flag word here; they are read later from the string
			// stream.
			flag = bitStream.ReadCompactSmallInt();

			if ((flag & 4) == 0)
			{
				this.CenterPlotValue = false;
			}
			else
			{
				this.CenterPlotValue = true;
			}

			if ((flag & 1024) == 0)
			{
				this.IsModelSpaceValue = false;
			}
			else
			{
				this.IsModelSpaceValue = true;
			}

			if ((flag & 8) == 0)
			{
				this.PlotHiddenValue = false;
			}
			else
			{
				this.PlotHiddenValue = true;
			}

			if ((flag & 1) == 0)
			{
				this.PlotViewportBordersValue = false;
			}
			else
			{
				this.PlotViewportBordersValue = true;
			}

			if ((flag & 512) == 0)
			{
				this.PlotViewportsFirstValue = false;
			}
			else
			{
				this.PlotViewportsFirstValue = true;
			}

			if ((flag & 128) == 0)
			{
				this.PlotWithLineweightsValue = false;
			}
			else
			{
				this.PlotWithLineweightsValue = true;
			}

			if ((flag & 32) == 0)
			{
				this.PlotWithPlotStylesValue = false;
			}
			else
			{
				this.PlotWithPlotStylesValue = true;
			}

			if ((flag & 64) == 0)
			{
				this.ScaleLineweightsValue = false;
			}
			else
			{
				this.ScaleLineweightsValue = true;
			}

			if ((flag & 2) == 0)
			{
				this.ShowPlotStylesValue = false;
			}
			else
			{
				this.ShowPlotStylesValue = true;
			}

			if ((flag & 16) == 0)
			{
				this.UseStandardScaleValue = false;
			}
			else
			{
				this.UseStandardScaleValue = true;
			}

			this.LeftMarginValue = bitStream.ReadDoubleTagged();
			this.BottomMarginValue = bitStream.ReadDoubleTagged();
			this.RightMarginValue = bitStream.ReadDoubleTagged();
			this.TopMarginValue = bitStream.ReadDoubleTagged();
			this.PaperWidthValue = bitStream.ReadDoubleTagged();
			this.PaperHeightValue = bitStream.ReadDoubleTagged();
			this.PlotOriginValue = bitStream.ReadPoint2dDouble();
			this.PaperUnitsValue = (PlotPaperUnits)bitStream.ReadCompactSmallInt();
			this.PlotRotationValue = (PlotRotation)bitStream.ReadCompactSmallInt();
			this.PlotTypeValue = (PlotType)bitStream.ReadCompactSmallInt();
			this.WindowMinValue = bitStream.ReadPoint2dDouble();
			this.WindowMaxValue = bitStream.ReadPoint2dDouble();

			this.RealWorldUnitsValue = bitStream.ReadDoubleTagged();
			this.DrawingUnitsValue = bitStream.ReadDoubleTagged();
			// The style sheet string that ReadR15 reads before the standard scale is read here
			// from the string stream instead.
			this.StandardScaleValue = (PlotScale)bitStream.ReadCompactSmallInt();

			bitStream.ReadDoubleTagged();
			bitStream.ReadPoint2dDouble();
			bitStream.ReadCompactSmallInt();
			bitStream.ReadCompactSmallInt();
			bitStream.ReadCompactSmallInt();

			// Replaces the stream. The four strings must be read in this order as wide strings:
			// page setup, configuration, paper size, style sheet.
			bitStream = SeekRecordStart(bitPosition, sizeLength, bytes);
			this.PageSetupNameValue = bitStream.ReadStringWide();
			this.ConfigurationNameValue = bitStream.ReadStringWide();
			this.PaperSizeValue = bitStream.ReadStringWide();
			this.StyleSheetValue = bitStream.ReadStringWide();

			// Replaces the stream again for the handle section, where the owner handle is decoded
			// exactly as in ReadR15.
			bitStream = SeekBitPosition(bitPosition, sizeLength, bytes);
			handle.ReadValue(bitStream);
			switch (handle.GetWidth())
			{
				case 6:
					ownerHandle = UniqueId + 1ul;
					break;
				case 8:
					ownerHandle = UniqueId - 1ul;
					break;
				case 10:
					ownerHandle = UniqueId + handle.GetValue();
					break;
				case 12:
					ownerHandle = UniqueId - handle.GetValue();
					break;
				default:
					ownerHandle = handle.GetValue();
					break;
			}
			this.ObjectHandleValue = ownerHandle;

			for (index = 0; index < handleCount; index++)
			{
				handle.ReadValue(bitStream);
			}

			if (hasDictionary)
			{
				handle.ReadValue(bitStream);
				this.extensionDictionaryHandle = handle.GetValue();
				this.hasExtensionDictionary = true;
				return;
			}

			this.hasExtensionDictionary = false;
		}

		/// <summary>
		/// Uses the same field order as ReadR21. The header instead holds the record size and the
		/// handle-section size, and bitPosition is computed from them rather than read.
		/// </summary>
		void ReadR24(byte[] bytes)
		{
			int bitPosition, size, handleCount;
			bool hasDictionary;
			CompactInteger handle;
			int flag, index;
			ulong ownerHandle;
			BitStream bitStream = new BitStream(bytes);

			int recordSize, sizeLength;
			recordSize = bitStream.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			// handleSize is read as a 64-bit variable-length value and narrowed to int before use.
			int handleSize = (int)bitStream.ReadVarUInt64WithLength(out handleSizeLength);
			// headerLength adds both prefix lengths, for example 2 + 1 = 3. It is passed to the
			// seek helpers where ReadR21 passes sizeLength.
			int headerLength = sizeLength + handleSizeLength;
			// For a record size of 100 and a handle size of 40, bitPosition is 100 * 8 - 40 = 760.
			bitPosition = recordSize * 8 - handleSize;
			// This tagged int is read only to advance the stream, and its value is not kept.
			bitStream.ReadTaggedInt();

			handle = new CompactInteger();
			handle.ReadValue(bitStream);

			this.uniqueId = handle.GetValue();
			size = bitStream.ReadCompactSmallInt();
			if (size == 0)
			{
				this.hasXData = false;
			}
			else
			{
				ReadExtendedData(size, bitStream);
				this.hasXData = true;
			}

			handleCount = bitStream.ReadSmallTagged();
			if (bitStream.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}

			flag = bitStream.ReadCompactSmallInt();

			if ((flag & 4) == 0)
			{
				this.CenterPlotValue = false;
			}
			else
			{
				this.CenterPlotValue = true;
			}

			if ((flag & 1024) == 0)
			{
				this.IsModelSpaceValue = false;
			}
			else
			{
				this.IsModelSpaceValue = true;
			}

			if ((flag & 8) == 0)
			{
				this.PlotHiddenValue = false;
			}
			else
			{
				this.PlotHiddenValue = true;
			}

			if ((flag & 1) == 0)
			{
				this.PlotViewportBordersValue = false;
			}
			else
			{
				this.PlotViewportBordersValue = true;
			}

			if ((flag & 512) == 0)
			{
				this.PlotViewportsFirstValue = false;
			}
			else
			{
				this.PlotViewportsFirstValue = true;
			}

			if ((flag & 128) == 0)
			{
				this.PlotWithLineweightsValue = false;
			}
			else
			{
				this.PlotWithLineweightsValue = true;
			}

			if ((flag & 32) == 0)
			{
				this.PlotWithPlotStylesValue = false;
			}
			else
			{
				this.PlotWithPlotStylesValue = true;
			}

			if ((flag & 64) == 0)
			{
				this.ScaleLineweightsValue = false;
			}
			else
			{
				this.ScaleLineweightsValue = true;
			}

			if ((flag & 2) == 0)
			{
				this.ShowPlotStylesValue = false;
			}
			else
			{
				this.ShowPlotStylesValue = true;
			}

			if ((flag & 16) == 0)
			{
				this.UseStandardScaleValue = false;
			}
			else
			{
				this.UseStandardScaleValue = true;
			}

			this.LeftMarginValue = bitStream.ReadDoubleTagged();
			this.BottomMarginValue = bitStream.ReadDoubleTagged();
			this.RightMarginValue = bitStream.ReadDoubleTagged();
			this.TopMarginValue = bitStream.ReadDoubleTagged();
			this.PaperWidthValue = bitStream.ReadDoubleTagged();
			this.PaperHeightValue = bitStream.ReadDoubleTagged();
			this.PlotOriginValue = bitStream.ReadPoint2dDouble();
			this.PaperUnitsValue = (PlotPaperUnits)bitStream.ReadCompactSmallInt();
			this.PlotRotationValue = (PlotRotation)bitStream.ReadCompactSmallInt();
			this.PlotTypeValue = (PlotType)bitStream.ReadCompactSmallInt();
			this.WindowMinValue = bitStream.ReadPoint2dDouble();
			this.WindowMaxValue = bitStream.ReadPoint2dDouble();

			this.RealWorldUnitsValue = bitStream.ReadDoubleTagged();
			this.DrawingUnitsValue = bitStream.ReadDoubleTagged();
			this.StandardScaleValue = (PlotScale)bitStream.ReadCompactSmallInt();

			bitStream.ReadDoubleTagged();
			bitStream.ReadPoint2dDouble();
			bitStream.ReadCompactSmallInt();
			bitStream.ReadCompactSmallInt();
			bitStream.ReadCompactSmallInt();

			// Opens the string stream with headerLength rather than sizeLength; the strings follow
			// the same order as in ReadR21.
			bitStream = SeekRecordStart(bitPosition, headerLength, bytes);
			this.PageSetupNameValue = bitStream.ReadStringWide();
			this.ConfigurationNameValue = bitStream.ReadStringWide();
			this.PaperSizeValue = bitStream.ReadStringWide();
			this.StyleSheetValue = bitStream.ReadStringWide();

			// Opens the handle stream at the computed bitPosition; owner, skipped handles and
			// dictionary follow as in ReadR21.
			bitStream = SeekBitPosition(bitPosition, headerLength, bytes);
			handle.ReadValue(bitStream);
			switch (handle.GetWidth())
			{
				case 6:
					ownerHandle = UniqueId + 1ul;
					break;
				case 8:
					ownerHandle = UniqueId - 1ul;
					break;
				case 10:
					ownerHandle = UniqueId + handle.GetValue();
					break;
				case 12:
					ownerHandle = UniqueId - handle.GetValue();
					break;
				default:
					ownerHandle = handle.GetValue();
					break;
			}
			this.ObjectHandleValue = ownerHandle;

			for (index = 0; index < handleCount; index++)
			{
				handle.ReadValue(bitStream);
			}

			if (hasDictionary)
			{
				handle.ReadValue(bitStream);
				this.extensionDictionaryHandle = handle.GetValue();
				this.hasExtensionDictionary = true;
				return;
			}

			this.hasExtensionDictionary = false;
		}

		/// <summary>
		/// Identical to ReadR24 except that one extra bit is read and discarded right after the
		/// dictionary bit.
		/// </summary>
		void ReadR27(byte[] bytes)
		{
			int bitPosition, size, handleCount;
			bool hasDictionary;
			CompactInteger handle;
			int flag, index;
			ulong ownerHandle;
			BitStream bitStream = new BitStream(bytes);

			int recordSize, sizeLength;
			recordSize = bitStream.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			int handleSize = (int)bitStream.ReadVarUInt64WithLength(out handleSizeLength);
			int headerLength = sizeLength + handleSizeLength;
			bitPosition = recordSize * 8 - handleSize;
			bitStream.ReadTaggedInt();

			handle = new CompactInteger();
			handle.ReadValue(bitStream);

			this.uniqueId = handle.GetValue();
			size = bitStream.ReadCompactSmallInt();
			if (size == 0)
			{
				this.hasXData = false;
			}
			else
			{
				ReadExtendedData(size, bitStream);
				this.hasXData = true;
			}

			handleCount = bitStream.ReadSmallTagged();
			if (bitStream.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}

			// This extra bit is read only so that the flag word starts at the right position.
			bitStream.ReadOneBit();

			flag = bitStream.ReadCompactSmallInt();

			if ((flag & 4) == 0)
			{
				this.CenterPlotValue = false;
			}
			else
			{
				this.CenterPlotValue = true;
			}

			if ((flag & 1024) == 0)
			{
				this.IsModelSpaceValue = false;
			}
			else
			{
				this.IsModelSpaceValue = true;
			}

			if ((flag & 8) == 0)
			{
				this.PlotHiddenValue = false;
			}
			else
			{
				this.PlotHiddenValue = true;
			}

			if ((flag & 1) == 0)
			{
				this.PlotViewportBordersValue = false;
			}
			else
			{
				this.PlotViewportBordersValue = true;
			}

			if ((flag & 512) == 0)
			{
				this.PlotViewportsFirstValue = false;
			}
			else
			{
				this.PlotViewportsFirstValue = true;
			}

			if ((flag & 128) == 0)
			{
				this.PlotWithLineweightsValue = false;
			}
			else
			{
				this.PlotWithLineweightsValue = true;
			}

			if ((flag & 32) == 0)
			{
				this.PlotWithPlotStylesValue = false;
			}
			else
			{
				this.PlotWithPlotStylesValue = true;
			}

			if ((flag & 64) == 0)
			{
				this.ScaleLineweightsValue = false;
			}
			else
			{
				this.ScaleLineweightsValue = true;
			}

			if ((flag & 2) == 0)
			{
				this.ShowPlotStylesValue = false;
			}
			else
			{
				this.ShowPlotStylesValue = true;
			}

			if ((flag & 16) == 0)
			{
				this.UseStandardScaleValue = false;
			}
			else
			{
				this.UseStandardScaleValue = true;
			}

			this.LeftMarginValue = bitStream.ReadDoubleTagged();
			this.BottomMarginValue = bitStream.ReadDoubleTagged();
			this.RightMarginValue = bitStream.ReadDoubleTagged();
			this.TopMarginValue = bitStream.ReadDoubleTagged();
			this.PaperWidthValue = bitStream.ReadDoubleTagged();
			this.PaperHeightValue = bitStream.ReadDoubleTagged();
			this.PlotOriginValue = bitStream.ReadPoint2dDouble();
			this.PaperUnitsValue = (PlotPaperUnits)bitStream.ReadCompactSmallInt();
			this.PlotRotationValue = (PlotRotation)bitStream.ReadCompactSmallInt();
			this.PlotTypeValue = (PlotType)bitStream.ReadCompactSmallInt();
			this.WindowMinValue = bitStream.ReadPoint2dDouble();
			this.WindowMaxValue = bitStream.ReadPoint2dDouble();

			this.RealWorldUnitsValue = bitStream.ReadDoubleTagged();
			this.DrawingUnitsValue = bitStream.ReadDoubleTagged();
			this.StandardScaleValue = (PlotScale)bitStream.ReadCompactSmallInt();

			bitStream.ReadDoubleTagged();
			bitStream.ReadPoint2dDouble();
			bitStream.ReadCompactSmallInt();
			bitStream.ReadCompactSmallInt();
			bitStream.ReadCompactSmallInt();

			bitStream = SeekRecordStart(bitPosition, headerLength, bytes);
			this.PageSetupNameValue = bitStream.ReadStringWide();
			this.ConfigurationNameValue = bitStream.ReadStringWide();
			this.PaperSizeValue = bitStream.ReadStringWide();
			this.StyleSheetValue = bitStream.ReadStringWide();

			bitStream = SeekBitPosition(bitPosition, headerLength, bytes);
			handle.ReadValue(bitStream);
			switch (handle.GetWidth())
			{
				case 6:
					ownerHandle = UniqueId + 1ul;
					break;
				case 8:
					ownerHandle = UniqueId - 1ul;
					break;
				case 10:
					ownerHandle = UniqueId + handle.GetValue();
					break;
				case 12:
					ownerHandle = UniqueId - handle.GetValue();
					break;
				default:
					ownerHandle = handle.GetValue();
					break;
			}
			this.ObjectHandleValue = ownerHandle;

			for (index = 0; index < handleCount; index++)
			{
				handle.ReadValue(bitStream);
			}

			// If no dictionary was announced, nothing more is read and hasExtensionDictionary is
			// set to false.
			if (hasDictionary)
			{
				handle.ReadValue(bitStream);
				this.extensionDictionaryHandle = handle.GetValue();
				this.hasExtensionDictionary = true;
				return;
			}

			this.hasExtensionDictionary = false;
		}

	}
}
