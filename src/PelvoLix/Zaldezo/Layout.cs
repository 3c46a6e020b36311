/*
 * Parses layout records from a binary drawing file into plot settings and layout geometry, and
 * keeps a drawing's layouts in a list that can be looked up by name or by unique id. ReadFromBytes
 * picks one of five parsers by FileVersion. Each parser reads a shared header (unique id, extended
 * data, reactor count), then the plot settings inherited from PlotSettings, then the layout's own
 * fields, and finally a run of handles. From those handles it keeps the owning block's id, which
 * the Block property resolves on first use. LayoutList stores layouts in a key list that must be
 * sorted before name lookups, because they use binary search, plus a dictionary keyed by unique
 * id.
 */
using System;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Adds one layout's own geometry and naming on top of the plot settings in PlotSettings. The
	/// private fields below are set only by the parsers in this class and are exposed read-only.
	/// </summary>
	public class Layout: PlotSettings
	{
	//--------Variables---------//
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong ulBlockUniqueId=0;

		/// <summary>
		/// Cache for the owning block. It is filled from ulBlockUniqueId, the id the parsers take
		/// from the handle section, and stays null until Block is first read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Block dbBlock=null;

		/// <summary>
		/// Position of the layout among the drawing's tabs, as read from the record.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int iTabOrder=0;

		/// <summary>
		/// The limits are read with ReadPoint2dRaw, unlike the other points, which use
		/// ReadPoint3dDouble or ReadPoint2dDouble.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point2d pntLimMin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point2d pntLimMax;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d pntInsBase;

		/// <summary>
		/// The UCS origin and its two axis points are read in sequence just before the elevation,
		/// and none of them has a public getter here.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d pntUcsOrigin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d pntUcsXAxis;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d pntUcsYAxis;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dblElevation;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d pntExtMin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d pntExtMax;

		/// <summary>
		/// Versions R15 and R18 read the name from the main stream. Versions R21 and later read it
		/// as a wide string from the string section, after the page setup, configuration, paper
		/// size and style sheet strings.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string nstrName;

		/// <summary>
		/// Read as a small int and cast straight to OrthographicViewType, so a value with no
		/// matching enum member is kept as it is.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private OrthographicViewType ovtAmiDeKell;
	//------------------------//


		/// <summary>
		/// Layout constructor.
		/// </summary>
		/// <param name="drawing"></param>
			internal Layout(Drawing drawing)
				: base(drawing)
			{
				//ObjectType
					this.objectKind=ObjectType.Layout;
			}
	//---------------------//


	//--------Proprerties------//
		public string Name
			{get {return this.nstrName;}}

        /// <summary>
        /// Resolves the owning block lazily through the drawing's object table, using the id saved
        /// by the parser. Reading this before ReadFromBytes has run looks up id 0.
        /// </summary>
        public Block Block
		{
			get
			{
				// The lookup is retried on every read while it yields null, so a missing block is
				// never cached.
				if(this.dbBlock==null)
				{
                    // The explicit cast throws InvalidCastException if the table returns a
                    // non-null object that is not a Block.
                    this.dbBlock = (Block)this.drawing.GetObjectTable().GetObjectOfType(this.ulBlockUniqueId, ObjectType.Block);
				}

				return this.dbBlock;
			}
		}

		public int TabOrder
			{get {return this.iTabOrder;}}

		public Point2d LimitMin
			{get {return this.pntLimMin;}}

		public Point2d LimitMax
			{get {return this.pntLimMax;}}

		public Point3d InsertionBasePoint
			{get {return this.pntInsBase;}}

		public Point3d ExtentMin
			{get {return this.pntExtMin;}}

		public Point3d ExtentMax
			{get {return this.pntExtMax;}}
	//-----------------------//


	//-----Methods----//
		/// <summary>
		/// Parse the FileBuffer of a Layout.
		/// </summary>
		/// <param name="fileBuffer"></param>
		/// <param name="fileVersion"></param>
		internal override void ReadFromBytes(byte[] fileBuffer, FileVersion fileVersion)
		{
			// A FileVersion not listed here falls through every branch, and all fields keep their
			// defaults.
			if(fileVersion==FileVersion.R15)	//DXF15
			{
				ParseFileBuffer_R15(fileBuffer);
			}
			else if(fileVersion==FileVersion.R18)	//DXF18
			{
				ParseFileBuffer_R18(fileBuffer);
			}
			else if(fileVersion==FileVersion.R21)	//DXF21
			{
				ParseFileBuffer_R21(fileBuffer);
			}
			else if(fileVersion==FileVersion.R24)	//DXF24
			{
				ParseFileBuffer_R24(fileBuffer);
			}
			else if(fileVersion==FileVersion.R27)	//DXF27
			{
				ParseFileBuffer_R27(fileBuffer);
			}
		} // ReadFromBytes

		/// <summary>
		/// Sets the plot layout flag values from the flag word.
		/// </summary>
		/// <param name="flags"></param>
		private void ParsePlotLayoutFlags(int flags)
		{
			// Each flag is one bit of the word. For example, flags 1029 (1024+4+1) sets
			// PlotViewportBorders, CenterPlot and IsModelSpace to true and every other flag to
			// false. Bit 256 is not read.
			this.PlotViewportBordersValue=(flags & 1) != 0;
			this.ShowPlotStylesValue=(flags & 2) != 0;
			this.CenterPlotValue=(flags & 4) != 0;
			this.PlotHiddenValue=(flags & 8) != 0;
			this.UseStandardScaleValue=(flags & 16) != 0;
			this.PlotWithPlotStylesValue=(flags & 32) != 0;
			this.ScaleLineweightsValue=(flags & 64) != 0;
			this.PlotWithLineweightsValue=(flags & 128) != 0;
			this.PlotViewportsFirstValue=(flags & 512) != 0;
			this.IsModelSpaceValue=(flags & 1024) != 0;
		}

		/// <summary>
		/// Resolves a handle that may be relative to the UniqueId of this object.
		/// </summary>
		/// <param name="handle"></param>
		/// <returns></returns>
		private ulong ResolveRelativeHandle(CompactInteger handle)
		{
			// The width code picks how the stored value relates to this object's UniqueId, so
			// UniqueId must already be set before the call. Every parser sets uniqueId in its
			// header step before reaching the handle section.
			switch(handle.GetWidth())
			{
				// Codes 6 and 8 ignore the stored value and step one up or down. With UniqueId
				// 0x40, code 6 gives 0x41.
				case 6:
					return this.UniqueId + 1ul;

				case 8:
					return this.UniqueId - 1ul;

				// Codes 10 and 12 add or subtract the stored value. With UniqueId 0x40 and value
				// 3, code 10 gives 0x43 and code 12 gives 0x3D. Subtraction wraps around as a
				// ulong if the value exceeds UniqueId.
				case 10:
					return this.UniqueId + handle.GetValue();

				case 12:
					return this.UniqueId - handle.GetValue();

				// Any other code is treated as an absolute handle and returned unchanged.
				default:
					return handle.GetValue();
			}
		}
	//--------------//


	//-----Methods R2000------//
		private void ParseFileBuffer_R15(byte[] fileBuffer)
		{
			//VARIABLES
				BitStream cbr=
					new BitStream(fileBuffer);

				// The R15 parser reads everything, strings and handles included, from one forward
				// pass over a single BitStream, so each read must match the record's field order
				// exactly. A skipped or extra read shifts every later field.
				CompactInteger hanTemp;
				int iXDataSize;
				int iReactorCount;
				int iFlags;

				//1
					cbr.ReadCompactInt32();	//skip
					// These header values are consumed only to advance the stream to the handle
					// that holds the unique id.
					cbr.ReadCompactSmallInt();	//skip
					cbr.ReadInt32();	//skip

				//2
					hanTemp = new CompactInteger();
					// The same CompactInteger is reused for every handle read below. Each
					// ReadValue overwrites the value the previous read left.
					hanTemp.ReadValue(cbr);

					this.uniqueId=hanTemp.GetValue();

					iXDataSize=cbr.ReadCompactSmallInt();

					// A zero size means no extended data follows. Any other size is handed to
					// ReadExtendedData, which consumes that data from the same stream.
					if(iXDataSize == 0)
					{
						this.hasXData = false;
					}
					else
					{
						this.ReadExtendedData(iXDataSize, cbr);

						this.hasXData = true;
					}

				//3
					iReactorCount=cbr.ReadSmallTagged();

					// At this version the page setup and configuration names sit in the main
					// stream ahead of the flags. Later versions move them to the string section.
					this.PageSetupNameValue=cbr.ReadString();
					this.ConfigurationNameValue=cbr.ReadString();

					iFlags=cbr.ReadCompactSmallInt();
					this.ParsePlotLayoutFlags(iFlags);

					this.LeftMarginValue=cbr.ReadDoubleTagged();
					this.BottomMarginValue=cbr.ReadDoubleTagged();
					this.RightMarginValue=cbr.ReadDoubleTagged();
					this.TopMarginValue=cbr.ReadDoubleTagged();

					this.PaperWidthValue=cbr.ReadDoubleTagged();
					this.PaperHeightValue=cbr.ReadDoubleTagged();

					this.PaperSizeValue=cbr.ReadString();

					this.PlotOriginValue=cbr.ReadPoint2dDouble();

					this.PaperUnitsValue=(PlotPaperUnits)cbr.ReadCompactSmallInt();
					this.PlotRotationValue=(PlotRotation)cbr.ReadCompactSmallInt();
					this.PlotTypeValue=(PlotType)cbr.ReadCompactSmallInt();

					this.WindowMinValue=cbr.ReadPoint2dDouble();
					this.WindowMaxValue=cbr.ReadPoint2dDouble();

					// ViewToPlot is read only by this R15 parser. The other parsers have no read
					// at this position.
					this.ViewToPlotValue=cbr.ReadString();

					this.RealWorldUnitsValue=cbr.ReadDoubleTagged();
					this.DrawingUnitsValue=cbr.ReadDoubleTagged();

					this.StyleSheetValue=cbr.ReadString();

					this.StandardScaleValue=(PlotScale)cbr.ReadCompactSmallInt();

					// The skipped double and point must still be consumed to reach the layout
					// name.
					cbr.ReadDoubleTagged();	//skip
					cbr.ReadPoint2dDouble();	//skip

				//4
					this.nstrName = cbr.ReadString();

					// The small int after the tab order is read and discarded.
					this.iTabOrder = cbr.ReadCompactSmallInt();
					cbr.ReadCompactSmallInt();	//skip

					this.pntInsBase = cbr.ReadPoint3dDouble();
					this.pntLimMin = cbr.ReadPoint2dRaw();
					this.pntLimMax = cbr.ReadPoint2dRaw();

					this.pntUcsOrigin = cbr.ReadPoint3dDouble();
					this.pntUcsXAxis = cbr.ReadPoint3dDouble();
					this.pntUcsYAxis = cbr.ReadPoint3dDouble();

					this.dblElevation=cbr.ReadDoubleTagged();

					this.ovtAmiDeKell=(OrthographicViewType)cbr.ReadCompactSmallInt();

					this.pntExtMin = cbr.ReadPoint3dDouble();
					this.pntExtMax = cbr.ReadPoint3dDouble();

				//5
					hanTemp.ReadValue(cbr);
					// The first handle is this object's own handle, resolved relative to the
					// unique id read in step 2.
					this.ObjectHandleValue=this.ResolveRelativeHandle(hanTemp);

				//6
					for(int i=0; i<iReactorCount; i++)
					{
						// Reactor handles are read only to move past them. Their values are
						// discarded, but the count read earlier must be honoured exactly.
						hanTemp.ReadValue(cbr);
					}

				//7
					hanTemp.ReadValue(cbr);

					// In R15 a zero handle value means there is no extension dictionary. Later
					// versions decide this from a separate bit instead.
					if(hanTemp.GetValue() == 0ul)
					{
						this.hasExtensionDictionary=false;
					}
					else
					{
						this.extensionDictionaryHandle=hanTemp.GetValue();
						this.hasExtensionDictionary=true;
					}

				//8
					hanTemp.ReadValue(cbr);
					// The handle right after the extension dictionary is the one kept as the
					// owning block's id.
					this.ulBlockUniqueId=hanTemp.GetValue();

				//9
					hanTemp.ReadValue(cbr);
					// The trailing handles are consumed, and their values are not kept.
					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
		}
		/// <summary>
		/// The R18 parser follows the R15 order with these differences: the extension dictionary
		/// presence comes from a bit, ViewToPlot is absent, three small ints follow the plot
		/// settings, one tagged value follows the extents, and two handles precede the block id.
		/// </summary>
		private void ParseFileBuffer_R18(byte[] fileBuffer)
		{
			//VARIABLES
				BitStream cbr=
					new BitStream(fileBuffer);

				CompactInteger hanTemp;
				int iXDataSize;
				int iReactorCount;
				bool boolXDicObjData;
				int iFlags;

				//1
					cbr.ReadCompactInt32();	//skip
					cbr.ReadCompactSmallInt();	//skip
					cbr.ReadInt32();	//skip

				//2
					hanTemp = new CompactInteger();
					hanTemp.ReadValue(cbr);

					this.uniqueId=hanTemp.GetValue();

					iXDataSize=cbr.ReadCompactSmallInt();

					if(iXDataSize == 0)
					{
						this.hasXData = false;
					}
					else
					{
						this.ReadExtendedData(iXDataSize, cbr);

						this.hasXData = true;
					}

				//3
					iReactorCount=cbr.ReadSmallTagged();

					// A zero bit means an extension dictionary handle is present later in the
					// handle section. That handle is read only when this flag is true.
					boolXDicObjData=(cbr.ReadOneBit() == 0);

					this.PageSetupNameValue=cbr.ReadString();
					this.ConfigurationNameValue=cbr.ReadString();

					iFlags=cbr.ReadCompactSmallInt();
					this.ParsePlotLayoutFlags(iFlags);

					this.LeftMarginValue=cbr.ReadDoubleTagged();
					this.BottomMarginValue=cbr.ReadDoubleTagged();
					this.RightMarginValue=cbr.ReadDoubleTagged();
					this.TopMarginValue=cbr.ReadDoubleTagged();

					this.PaperWidthValue=cbr.ReadDoubleTagged();
					this.PaperHeightValue=cbr.ReadDoubleTagged();

					this.PaperSizeValue=cbr.ReadString();

					this.PlotOriginValue=cbr.ReadPoint2dDouble();

					this.PaperUnitsValue=(PlotPaperUnits)cbr.ReadCompactSmallInt();
					this.PlotRotationValue=(PlotRotation)cbr.ReadCompactSmallInt();
					this.PlotTypeValue=(PlotType)cbr.ReadCompactSmallInt();

					this.WindowMinValue=cbr.ReadPoint2dDouble();
					this.WindowMaxValue=cbr.ReadPoint2dDouble();

					this.RealWorldUnitsValue=cbr.ReadDoubleTagged();
					this.DrawingUnitsValue=cbr.ReadDoubleTagged();

					this.StyleSheetValue=cbr.ReadString();

					this.StandardScaleValue=(PlotScale)cbr.ReadCompactSmallInt();

					cbr.ReadDoubleTagged();	//skip
					cbr.ReadPoint2dDouble();	//skip

					// Three extra small ints follow the plot settings from this version on. They
					// are skipped without being used.
					cbr.ReadCompactSmallInt();	//skip
					cbr.ReadCompactSmallInt();	//skip
					cbr.ReadCompactSmallInt();	//skip

				//4
					this.nstrName = cbr.ReadString();

					this.iTabOrder = cbr.ReadCompactSmallInt();
					cbr.ReadCompactSmallInt();	//skip

					this.pntInsBase = cbr.ReadPoint3dDouble();
					this.pntLimMin = cbr.ReadPoint2dRaw();
					this.pntLimMax = cbr.ReadPoint2dRaw();

					this.pntUcsOrigin = cbr.ReadPoint3dDouble();
					this.pntUcsXAxis = cbr.ReadPoint3dDouble();
					this.pntUcsYAxis = cbr.ReadPoint3dDouble();

					this.dblElevation=cbr.ReadDoubleTagged();

					this.ovtAmiDeKell=(OrthographicViewType)cbr.ReadCompactSmallInt();

					this.pntExtMin = cbr.ReadPoint3dDouble();
					this.pntExtMax = cbr.ReadPoint3dDouble();

					// This tagged value after the extents is present from R18 on and is skipped.
					cbr.ReadSmallTagged();	//skip

				//5
					hanTemp.ReadValue(cbr);
					this.ObjectHandleValue=this.ResolveRelativeHandle(hanTemp);

				//6
					for(int i=0; i<iReactorCount; i++)
					{
						hanTemp.ReadValue(cbr);
					}

				//7
					if(boolXDicObjData)
					{
						// The extension dictionary handle is stored as read, without
						// ResolveRelativeHandle.
						hanTemp.ReadValue(cbr);
						this.extensionDictionaryHandle=hanTemp.GetValue();
						this.hasExtensionDictionary=true;
					}
					else
					{
						this.hasExtensionDictionary=false;
					}

				//8
					hanTemp.ReadValue(cbr);
					// Of these two handles, only the second is kept as the block id.
					hanTemp.ReadValue(cbr);
					this.ulBlockUniqueId=hanTemp.GetValue();

				//9
					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
		}
		/// <summary>
		/// From R21 on, a record is split into data, string and handle sections. This parser reads
		/// the data fields first, then jumps to the strings and then to the handles, using the bit
		/// size and size-field length taken from the header.
		/// </summary>
		private void ParseFileBuffer_R21(byte[] fileBuffer)
		{
			//VARIABLES
				BitStream cbr=
					new BitStream(fileBuffer);

				CompactInteger hanTemp;
				int iSizeLength;
				int iBitSize;
				int iXDataSize;
				int iReactorCount;
				bool boolXDicObjData;
				int iFlags;

				//1
					cbr.ReadCompactInt32WithLength(out iSizeLength);
					cbr.ReadCompactSmallInt();	//skip
					// Unlike in R15 and R18, this int is kept as the data bit size used for both
					// seeks below.
					iBitSize=cbr.ReadInt32();

				//2
					hanTemp = new CompactInteger();
					hanTemp.ReadValue(cbr);

					this.uniqueId=hanTemp.GetValue();

					iXDataSize=cbr.ReadCompactSmallInt();

					if(iXDataSize == 0)
					{
						this.hasXData = false;
					}
					else
					{
						this.ReadExtendedData(iXDataSize, cbr);

						this.hasXData = true;
					}

				//3
					iReactorCount=cbr.ReadSmallTagged();

					boolXDicObjData=(cbr.ReadOneBit() == 0);

					// No strings sit between the presence bit and the flags here. All string
					// fields are read in step 5 instead.
					iFlags=cbr.ReadCompactSmallInt();
					this.ParsePlotLayoutFlags(iFlags);

					this.LeftMarginValue=cbr.ReadDoubleTagged();
					this.BottomMarginValue=cbr.ReadDoubleTagged();
					this.RightMarginValue=cbr.ReadDoubleTagged();
					this.TopMarginValue=cbr.ReadDoubleTagged();

					this.PaperWidthValue=cbr.ReadDoubleTagged();
					this.PaperHeightValue=cbr.ReadDoubleTagged();

					this.PlotOriginValue=cbr.ReadPoint2dDouble();

					this.PaperUnitsValue=(PlotPaperUnits)cbr.ReadCompactSmallInt();
					this.PlotRotationValue=(PlotRotation)cbr.ReadCompactSmallInt();
					this.PlotTypeValue=(PlotType)cbr.ReadCompactSmallInt();

					this.WindowMinValue=cbr.ReadPoint2dDouble();
					this.WindowMaxValue=cbr.ReadPoint2dDouble();

					this.RealWorldUnitsValue=cbr.ReadDoubleTagged();
					this.DrawingUnitsValue=cbr.ReadDoubleTagged();

					this.StandardScaleValue=(PlotScale)cbr.ReadCompactSmallInt();

					cbr.ReadDoubleTagged();	//skip
					cbr.ReadPoint2dDouble();	//skip

					cbr.ReadCompactSmallInt();	//skip
					cbr.ReadCompactSmallInt();	//skip
					cbr.ReadCompactSmallInt();	//skip

				//4
					this.iTabOrder = cbr.ReadCompactSmallInt();
					cbr.ReadCompactSmallInt();	//skip

					this.pntInsBase = cbr.ReadPoint3dDouble();
					this.pntLimMin = cbr.ReadPoint2dRaw();
					this.pntLimMax = cbr.ReadPoint2dRaw();

					this.pntUcsOrigin = cbr.ReadPoint3dDouble();
					this.pntUcsXAxis = cbr.ReadPoint3dDouble();
					this.pntUcsYAxis = cbr.ReadPoint3dDouble();

					this.dblElevation=cbr.ReadDoubleTagged();

					this.ovtAmiDeKell=(OrthographicViewType)cbr.ReadCompactSmallInt();

					this.pntExtMin = cbr.ReadPoint3dDouble();
					this.pntExtMax = cbr.ReadPoint3dDouble();

					cbr.ReadSmallTagged();	//skip

				//5 Strings
					cbr=this.SeekRecordStart(iBitSize, iSizeLength, fileBuffer);

					// The five strings are read in this order: page setup, configuration, paper
					// size, style sheet and layout name. Reordering these reads would assign the
					// wrong value to each field.
					this.PageSetupNameValue=cbr.ReadStringWide();
					this.ConfigurationNameValue=cbr.ReadStringWide();
					this.PaperSizeValue=cbr.ReadStringWide();
					this.StyleSheetValue=cbr.ReadStringWide();
					this.nstrName=cbr.ReadStringWide();

				//6 Handles
					cbr=this.SeekBitPosition(iBitSize, iSizeLength, fileBuffer);

					hanTemp.ReadValue(cbr);
					this.ObjectHandleValue=this.ResolveRelativeHandle(hanTemp);

					for(int i=0; i<iReactorCount; i++)
					{
						hanTemp.ReadValue(cbr);
					}

					if(boolXDicObjData)
					{
						hanTemp.ReadValue(cbr);
						this.extensionDictionaryHandle=hanTemp.GetValue();
						this.hasExtensionDictionary=true;
					}
					else
					{
						this.hasExtensionDictionary=false;
					}

					// From R21 on, three handles follow the extension dictionary, and the third is
					// kept as the block id.
					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
					this.ulBlockUniqueId=hanTemp.GetValue();

					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
		}
		/// <summary>
		/// R24 matches R21 except for the header. The data bit size is computed from the object
		/// size and the handle-section size, and both seeks use the combined length of the two size
		/// fields.
		/// </summary>
		private void ParseFileBuffer_R24(byte[] fileBuffer)
		{
			//VARIABLES
				BitStream cbr=
					new BitStream(fileBuffer);

				CompactInteger hanTemp;
				int iSizeLength;
				int iHandleSizeLength;
				int iBitSize;
				int iXDataSize;
				int iReactorCount;
				bool boolXDicObjData;
				int iFlags;

				//1
					int iObjSize=cbr.ReadCompactInt32WithLength(out iSizeLength);
					// The handle-section size is read as a variable-length value and narrowed to
					// int, and its encoded length is kept for the header length.
					int iHandleBits=(int)cbr.ReadVarUInt64WithLength(out iHandleSizeLength);
					// Both size fields precede the data, so the seeks need their summed length.
					// For example, a 2-byte size field plus a 1-byte handle size gives 3.
					int iHeaderLength=iSizeLength + iHandleSizeLength;

					// The object size counts bytes, so it is converted to bits before the handle
					// bits are removed. For example, 100 bytes with 96 handle bits gives 704 data
					// bits.
					iBitSize=iObjSize*8 - iHandleBits;

					// This tagged int replaces the small int and Int32 that earlier versions read
					// at this point, and it is skipped.
					cbr.ReadTaggedInt();	//skip

				//2
					hanTemp = new CompactInteger();
					hanTemp.ReadValue(cbr);

					this.uniqueId=hanTemp.GetValue();

					iXDataSize=cbr.ReadCompactSmallInt();

					if(iXDataSize == 0)
					{
						this.hasXData = false;
					}
					else
					{
						this.ReadExtendedData(iXDataSize, cbr);

						this.hasXData = true;
					}

				//3
					iReactorCount=cbr.ReadSmallTagged();

					boolXDicObjData=(cbr.ReadOneBit() == 0);

					iFlags=cbr.ReadCompactSmallInt();
					this.ParsePlotLayoutFlags(iFlags);

					this.LeftMarginValue=cbr.ReadDoubleTagged();
					this.BottomMarginValue=cbr.ReadDoubleTagged();
					this.RightMarginValue=cbr.ReadDoubleTagged();
					this.TopMarginValue=cbr.ReadDoubleTagged();

					this.PaperWidthValue=cbr.ReadDoubleTagged();
					this.PaperHeightValue=cbr.ReadDoubleTagged();

					this.PlotOriginValue=cbr.ReadPoint2dDouble();

					this.PaperUnitsValue=(PlotPaperUnits)cbr.ReadCompactSmallInt();
					this.PlotRotationValue=(PlotRotation)cbr.ReadCompactSmallInt();
					this.PlotTypeValue=(PlotType)cbr.ReadCompactSmallInt();

					this.WindowMinValue=cbr.ReadPoint2dDouble();
					this.WindowMaxValue=cbr.ReadPoint2dDouble();

					this.RealWorldUnitsValue=cbr.ReadDoubleTagged();
					this.DrawingUnitsValue=cbr.ReadDoubleTagged();

					this.StandardScaleValue=(PlotScale)cbr.ReadCompactSmallInt();

					cbr.ReadDoubleTagged();	//skip
					cbr.ReadPoint2dDouble();	//skip

					cbr.ReadCompactSmallInt();	//skip
					cbr.ReadCompactSmallInt();	//skip
					cbr.ReadCompactSmallInt();	//skip

				//4
					this.iTabOrder = cbr.ReadCompactSmallInt();
					cbr.ReadCompactSmallInt();	//skip

					this.pntInsBase = cbr.ReadPoint3dDouble();
					this.pntLimMin = cbr.ReadPoint2dRaw();
					this.pntLimMax = cbr.ReadPoint2dRaw();

					this.pntUcsOrigin = cbr.ReadPoint3dDouble();
					this.pntUcsXAxis = cbr.ReadPoint3dDouble();
					this.pntUcsYAxis = cbr.ReadPoint3dDouble();

					this.dblElevation=cbr.ReadDoubleTagged();

					this.ovtAmiDeKell=(OrthographicViewType)cbr.ReadCompactSmallInt();

					this.pntExtMin = cbr.ReadPoint3dDouble();
					this.pntExtMax = cbr.ReadPoint3dDouble();

					cbr.ReadSmallTagged();	//skip

				//5 Strings
					cbr=this.SeekRecordStart(iBitSize, iHeaderLength, fileBuffer);

					this.PageSetupNameValue=cbr.ReadStringWide();
					this.ConfigurationNameValue=cbr.ReadStringWide();
					this.PaperSizeValue=cbr.ReadStringWide();
					this.StyleSheetValue=cbr.ReadStringWide();
					this.nstrName=cbr.ReadStringWide();

				//6 Handles
					cbr=this.SeekBitPosition(iBitSize, iHeaderLength, fileBuffer);

					hanTemp.ReadValue(cbr);
					this.ObjectHandleValue=this.ResolveRelativeHandle(hanTemp);

					for(int i=0; i<iReactorCount; i++)
					{
						hanTemp.ReadValue(cbr);
					}

					if(boolXDicObjData)
					{
						hanTemp.ReadValue(cbr);
						this.extensionDictionaryHandle=hanTemp.GetValue();
						this.hasExtensionDictionary=true;
					}
					else
					{
						this.hasExtensionDictionary=false;
					}

					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
					this.ulBlockUniqueId=hanTemp.GetValue();

					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
		}
		/// <summary>
		/// R27 is identical to R24 except for one extra bit read after the extension dictionary
		/// presence bit.
		/// </summary>
		private void ParseFileBuffer_R27(byte[] fileBuffer)
		{
			//VARIABLES
				BitStream cbr=
					new BitStream(fileBuffer);

				CompactInteger hanTemp;
				int iSizeLength;
				int iHandleSizeLength;
				int iBitSize;
				int iXDataSize;
				int iReactorCount;
				bool boolXDicObjData;
				int iFlags;

				//1
					int iObjSize=cbr.ReadCompactInt32WithLength(out iSizeLength);
					int iHandleBits=(int)cbr.ReadVarUInt64WithLength(out iHandleSizeLength);
					int iHeaderLength=iSizeLength + iHandleSizeLength;

					iBitSize=iObjSize*8 - iHandleBits;

					cbr.ReadTaggedInt();	//skip

				//2
					hanTemp = new CompactInteger();
					hanTemp.ReadValue(cbr);

					this.uniqueId=hanTemp.GetValue();

					iXDataSize=cbr.ReadCompactSmallInt();

					if(iXDataSize == 0)
					{
						this.hasXData = false;
					}
					else
					{
						this.ReadExtendedData(iXDataSize, cbr);

						this.hasXData = true;
					}

				//3
					iReactorCount=cbr.ReadSmallTagged();

					boolXDicObjData=(cbr.ReadOneBit() == 0);

					// This extra bit is read and discarded. Without this read every later field
					// would be shifted by one bit.
					cbr.ReadOneBit();	//skip

					iFlags=cbr.ReadCompactSmallInt();
					this.ParsePlotLayoutFlags(iFlags);

					this.LeftMarginValue=cbr.ReadDoubleTagged();
					this.BottomMarginValue=cbr.ReadDoubleTagged();
					this.RightMarginValue=cbr.ReadDoubleTagged();
					this.TopMarginValue=cbr.ReadDoubleTagged();

					this.PaperWidthValue=cbr.ReadDoubleTagged();
					this.PaperHeightValue=cbr.ReadDoubleTagged();

					this.PlotOriginValue=cbr.ReadPoint2dDouble();

					this.PaperUnitsValue=(PlotPaperUnits)cbr.ReadCompactSmallInt();
					this.PlotRotationValue=(PlotRotation)cbr.ReadCompactSmallInt();
					this.PlotTypeValue=(PlotType)cbr.ReadCompactSmallInt();

					this.WindowMinValue=cbr.ReadPoint2dDouble();
					this.WindowMaxValue=cbr.ReadPoint2dDouble();

					this.RealWorldUnitsValue=cbr.ReadDoubleTagged();
					this.DrawingUnitsValue=cbr.ReadDoubleTagged();

					this.StandardScaleValue=(PlotScale)cbr.ReadCompactSmallInt();

					cbr.ReadDoubleTagged();	//skip
					cbr.ReadPoint2dDouble();	//skip

					cbr.ReadCompactSmallInt();	//skip
					cbr.ReadCompactSmallInt();	//skip
					cbr.ReadCompactSmallInt();	//skip

				//4
					this.iTabOrder = cbr.ReadCompactSmallInt();
					cbr.ReadCompactSmallInt();	//skip

					this.pntInsBase = cbr.ReadPoint3dDouble();
					this.pntLimMin = cbr.ReadPoint2dRaw();
					this.pntLimMax = cbr.ReadPoint2dRaw();

					this.pntUcsOrigin = cbr.ReadPoint3dDouble();
					this.pntUcsXAxis = cbr.ReadPoint3dDouble();
					this.pntUcsYAxis = cbr.ReadPoint3dDouble();

					this.dblElevation=cbr.ReadDoubleTagged();

					this.ovtAmiDeKell=(OrthographicViewType)cbr.ReadCompactSmallInt();

					this.pntExtMin = cbr.ReadPoint3dDouble();
					this.pntExtMax = cbr.ReadPoint3dDouble();

					cbr.ReadSmallTagged();	//skip

				//5 Strings
					cbr=this.SeekRecordStart(iBitSize, iHeaderLength, fileBuffer);

					this.PageSetupNameValue=cbr.ReadStringWide();
					this.ConfigurationNameValue=cbr.ReadStringWide();
					this.PaperSizeValue=cbr.ReadStringWide();
					this.StyleSheetValue=cbr.ReadStringWide();
					this.nstrName=cbr.ReadStringWide();

				//6 Handles
					cbr=this.SeekBitPosition(iBitSize, iHeaderLength, fileBuffer);

					hanTemp.ReadValue(cbr);
					this.ObjectHandleValue=this.ResolveRelativeHandle(hanTemp);

					for(int i=0; i<iReactorCount; i++)
					{
						hanTemp.ReadValue(cbr);
					}

					if(boolXDicObjData)
					{
						hanTemp.ReadValue(cbr);
						this.extensionDictionaryHandle=hanTemp.GetValue();
						this.hasExtensionDictionary=true;
					}
					else
					{
						this.hasExtensionDictionary=false;
					}

					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
					this.ulBlockUniqueId=hanTemp.GetValue();

					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
					hanTemp.ReadValue(cbr);
		}
	//------------------------//
	}	//End:class Layout


	//Ez az osztaly a Drawing-hoz tartozik.
		public class LayoutList: ISortableList, System.Collections.IEnumerable, IEntityPool<Layout>, IObjectList<Layout>, System.Collections.Generic.IEnumerable<Layout>, IPooledList<Layout>, INamedList<Layout, LayoutList>
		{
		//-----Variables-----//
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Drawing dgDrawing=null;

			/// <summary>
			/// Key list behind the indexer, the enumerator and name lookup. Its order is insertion
			/// order until ISortableList.Sort runs, and sorted by LayoutKeyComparer afterwards.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private System.Collections.Generic.List<LayoutKey> ambi=null;

			/// <summary>
			/// Maps each layout's UniqueId to the layout for GetItemByUniqueId. It is filled in
			/// step with ambi by AddFromPool.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private System.Collections.Generic.Dictionary<ulong, Layout> dictGetByIndex=null;
		//-------------------//


			/// <summary>
			/// LayoutList constructor.
			/// </summary>
			/// <param name="drawing"></param>
				internal LayoutList(Drawing drawing)
				{
					// The drawing is kept so that name lookups can build result lists for the same
					// drawing and so that the key checks can reach its object table and symbol
					// tables.
					this.dgDrawing=drawing;

						this.ambi=
							new System.Collections.Generic.List<LayoutKey>();

						this.dictGetByIndex=
							new System.Collections.Generic.Dictionary<ulong, Layout>();
				}
		//-------------------//


		//-----Proprerties-----//
			/// <summary>
			/// Returns the number of Layouts.
			/// </summary>
				public int Count
					{get {return this.ambi.Count;}}
		//---------------------//


		//-----Methods-----//
			/// <summary>
			/// Returns a Layout at index.
			/// </summary>
			/// <param name="index"></param>
			/// <returns></returns>
				public Layout this[int index]
				{
					// The index follows the sorted name order, not the file order, once
					// Sort has run.
					get {return this.ambi[index].GetLayout();}
				}
		//-----------------//


		//-----Methods Imp------//
			#region IPooledList_Imp

				void IEntityPool<Layout>.AddFromPool(Layout item)
				{
					//Normal Add
					this.ambi.Add(new LayoutKey(item.Name, item));

					// Dictionary.Add throws ArgumentException when a layout with the same UniqueId
					// is already present.
					this.dictGetByIndex.Add(item.UniqueId, item);
				}

				/// <summary>
				/// The list must be sorted with this comparer before GetItemsByName or the string
				/// indexer is used, because their binary search is only meaningful on a list sorted
				/// by that comparer.
				/// </summary>
				void ISortableList.Sort()
				{
					this.ambi.Sort(new LayoutKeyComparer());
				}

			#endregion


			#region IEnumerable_Imp

				/// <summary>
				/// Both enumerators walk ambi directly, so they follow the current key order.
				/// </summary>
				public System.Collections.Generic.IEnumerator<Layout> GetEnumerator()
					{return new LayoutEnumerator(this.ambi);}

				System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
					{return new LayoutEnumerator(this.ambi);}

			#endregion


			#region IIndexedOrderedList_Ext_Imp

				/// <summary>
				/// Returns the Layout with the specific UniqueId.
				/// Throws PelvoLix.Zaldezo.Exceptions.KeyNotFoundException if nothing found.
				/// </summary>
				/// <param name="uniqueId"></param>
				/// <returns></returns>
					public Layout GetItemByUniqueId(ulong uniqueId)
					{
						// The framework KeyNotFoundException from the dictionary is turned into
						// the library's own exception type with the same meaning.
						Layout lay=null;

						try
						{lay=dictGetByIndex[uniqueId];}
						catch(System.Collections.Generic.KeyNotFoundException)
						{
							throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException("Item not found.");
						}

						return lay;
					}

			#endregion


			#region INamedList_Ext_Imp

				/// <summary>
				/// Throws PelvoLix.Zaldezo.Exceptions.KeyNotFoundException if nothing found.
				/// </summary>
				/// <param name="name"></param>
				/// <returns></returns>
					public Layout this[string name]
					{
						// A name must match exactly one layout. No match throws
						// KeyNotFoundException, and two or more matches throw DuplicateKeysFound.
						get
						{
							LayoutList llist=GetItemsByName(name);

							if(llist.Count==0)
							{
								throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException("Item not found.");
							}
							else if(llist.Count>1)
							{
								throw new PelvoLix.Zaldezo.Exceptions.DuplicateKeysFound("More than one item found.");
							}

							return llist[0];
						}
					}
			
				/// <summary>
				/// Returns a new, independent LayoutList holding every layout whose key matches the
				/// name. The list is empty when nothing matches.
				/// </summary>
				public LayoutList GetItemsByName(string name)
				{
					// A key with a null layout serves only as the search probe.
					LayoutKey temp=new LayoutKey(name, null);
					// BinarySearch returns the index of any one matching key, not necessarily the
					// first, so the loops below widen it to the full run of equal names.
					int indexer=this.ambi.BinarySearch(temp, new LayoutKeyComparer());

					LayoutList temp2=new LayoutList(this.dgDrawing);

					// AddFromPool is an explicit interface member, so it is reached through this
					// interface reference.
					IEntityPool<Layout> intr=temp2;

					if(indexer >= 0)
					{
						// Neighbours are compared against the trimmed, upper-cased name with
						// string.Compare, which is culture-sensitive.
						int i, subInd1, subInd2;
						string upCaseName=name.Trim().ToUpper();

						//Left
						for(i=indexer-1; i>=0; i--)
						{
							// The scan stops at the first key that differs, so only the contiguous
							// run around the hit is collected. For example, with keys A, B, B, B,
							// C and a hit at index 2, the left scan stops at 0 and gives subInd1 =
							// 1.
							if(string.Compare(upCaseName, this.ambi[i].GetName()) != 0)
							{break;}
						}
						subInd1=i+1;

						//Right
						for(i=indexer+1; i<this.ambi.Count; i++)
						{
							// Continuing that example, the right scan stops at index 4 (C) and
							// gives subInd2 = 3, so indexes 1 to 3 are copied.
							if(string.Compare(upCaseName, this.ambi[i].GetName()) != 0)
							{break;}
						}
						subInd2=i-1;

						//subInd Add
						for(int j=subInd1; j<=subInd2; j++)
						{
							// Layouts are added in the order of the run, so the result is already
							// in sorted name order, though its own Sort has not been called.
							intr.AddFromPool(this.ambi[j].GetLayout());
						}
					}

					// The new list shares the Layout objects with this one. Only the key list and
					// dictionary are new.
					return temp2;
				}

			#endregion
		//------------------------//


		//-----Methods No Ovr------//
			/// <summary>
			/// Returns itemType if the check passes, otherwise ObjectType.Unknown.
			/// </summary>
			/// <param name="itemType"></param>
			/// <param name="handle1"></param>
			/// <param name="wrapOnceHandle"></param>
			/// <returns></returns>
				internal ObjectType ResolveObjectType(ObjectType itemType, int handle1, int wrapOnceHandle)
				{
					ObjectType temp2;

					// The fixed value from the parameterless overload is XORed with the key mask
					// that the drawing core returns for handle1.
					ulong temp1=GetPreRevAfterDecrypt(GetPreRevAfterDecrypt(), handle1);

					// This compares, as unsigned numbers, against the value chosen by
					// wrapOnceHandle. When wrapOnceHandle matches none of the table keys that
					// value is 0, so every result passes and itemType is returned.
					if(temp1 >= GetPreRevAfterDecrypt(wrapOnceHandle))
					{
						temp2=itemType;
					}
					else
					{
						temp2=ObjectType.Unknown;
					}

					return temp2;
				}

			/// <summary>
			/// Xors currRev with the key value of handle1.
			/// </summary>
			/// <param name="currRev"></param>
			/// <param name="handle1"></param>
			/// <returns></returns>
				private ulong GetPreRevAfterDecrypt(ulong currRev, int handle1)
				{
					// XOR with the same mask twice restores the input. For example, 0b1100 ^
					// 0b1010 gives 0b0110, and XOR with 0b1010 again gives 0b1100.
					ulong temp2=currRev;

					// The mask comes from the drawing core for the given key, so the result
					// depends on what that core returns for handle1.
					ulong temp3=this.dgDrawing.GetCore().GetKeyMask(handle1);

						temp2 = temp2 ^ temp3;

					return temp2;
				}

				/// <summary>
				/// Supplies the fixed starting value that ResolveObjectType combines with a key
				/// mask.
				/// </summary>
				private ulong GetPreRevAfterDecrypt()
				{
					return 91243474011034753;
				}

			/// <summary>
			/// Returns the value belonging to the table key currFlat, or 0 if none matches.
			/// </summary>
			/// <param name="currFlat"></param>
			/// <returns></returns>
				private ulong GetPreRevAfterDecrypt(int currFlat)
				{
						// Stays 0 when currFlat matches none of the keys tested below.
						ulong temp1=0;

						// The branches are tested in order, and the first key equal to currFlat
						// wins. Each branch XORs a value read from one of the drawing's tables
						// with the mask of a different table key.
						if(currFlat == this.dgDrawing.GetObjectTable().RegisteredAppsKey)
						{
							temp1=GetPreRevAfterDecrypt(this.dgDrawing.RegisteredApps.GetDocumentHandle(), this.dgDrawing.GetObjectTable().ExtraKey2);
						}
						else if(currFlat == this.dgDrawing.GetObjectTable().TextStylesKey)
						{
							temp1=GetPreRevAfterDecrypt(this.dgDrawing.TextStyles.ReadHandleSeed(), this.dgDrawing.GetObjectTable().ViewsKey);
						}
						else if(currFlat == this.dgDrawing.GetObjectTable().LinetypesKey)
						{
							temp1=GetPreRevAfterDecrypt(this.dgDrawing.Linetypes.GetHandleSeed(), this.dgDrawing.GetObjectTable().TextStylesKey);
						}
						else if(currFlat == this.dgDrawing.GetObjectTable().LayersKey)
						{
							temp1=GetPreRevAfterDecrypt(this.dgDrawing.Layers.GetTableSeed(), this.dgDrawing.GetObjectTable().ExtraKey1);
						}
						else if(currFlat == this.dgDrawing.GetObjectTable().ViewsKey)
						{
							temp1=GetPreRevAfterDecrypt(this.dgDrawing.Views.GetHandleSeed(), this.dgDrawing.GetObjectTable().LayersKey);
						}
						else if(currFlat == this.dgDrawing.GetObjectTable().BlocksKey)
						{
							temp1=GetPreRevAfterDecrypt(this.dgDrawing.Blocks.GetNextHandle(), this.dgDrawing.GetObjectTable().LinetypesKey);
						}

					return temp1;
				}
		//------------------------//


		//-----Enumerator------//
			private sealed class LayoutEnumerator: System.Collections.IEnumerator, System.IDisposable, System.Collections.Generic.IEnumerator<Layout>
			{
				/// <summary>
				/// The source list is held only to create the inner enumerator.
				/// </summary>
				private System.Collections.Generic.List<LayoutKey> listItems;

				private System.Collections.Generic.IEnumerator<LayoutKey> enumItems;

				public LayoutEnumerator(System.Collections.Generic.List<LayoutKey> items)
				{
					this.listItems=items;
					// Storing List's struct enumerator in an interface-typed field boxes it once,
					// so MoveNext and Current act on the same copy. Adding to the list after this
					// point makes the next MoveNext throw InvalidOperationException.
					this.enumItems=this.listItems.GetEnumerator();
				}

				public Layout Current
				{
					get
					{
						// Current maps each key back to its layout. Before the first MoveNext or
						// after the end, it reads the inner enumerator's default key.
						Layout lay=this.enumItems.Current.GetLayout();
						return lay;
					}
				}

				object System.Collections.IEnumerator.Current
				{
					get {return this.Current;}
				}

				public bool MoveNext()
				{
					return this.enumItems.MoveNext();
				}

				public void Reset()
				{
					// Reset is forwarded to the inner enumerator, which restarts before the first
					// key.
					this.enumItems.Reset();
				}

				/// <summary>
				/// Nothing is held that needs releasing, so Dispose does nothing.
				/// </summary>
				public void Dispose()
				{}
			}
		//------------------------//
		}	//End: class LayoutList
}	//End: namespace PelvoLix.Zaldezo
