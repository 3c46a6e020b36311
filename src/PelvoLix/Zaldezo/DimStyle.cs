/*
 * Holds one dimension style's settings, decoded from a byte record and exposed through read-only
 * properties. ReadFromBytes picks one of five readers by FileVersion, and each reader walks a
 * BitStream in a fixed order: record header and uniqueId, extended data, reactor count, the style
 * values, then a handle section. The R21, R24 and R27 readers also jump to a separate string area
 * with SeekRecordStart and to the handle section with SeekBitPosition. Blocks and the text style
 * are stored as handles while reading and resolved through the drawing's object table on first
 * property access, then cached. Fields a given version never reads keep their default value of
 * zero or null.
 */
using System;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>A drawing's dimension styles</summary>
	public class DimStyle : DrawingObject
	{
		/// <summary>
		/// Filled by every reader: inline with ReadString in R15 and R18, and from the string area
		/// with ReadStringWide in R21, R24 and R27.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string name;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string dimPost;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string dimAPost;

		/// <summary>
		/// Every reader fills the doubles from here through dimTm with ReadDoubleTagged, always in
		/// this order.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimScale;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimAsz;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimExo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimDli;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimExe;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimRnd;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimDle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimTp;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimTm;

		/// <summary>
		/// The int fields below that are read with ReadOneBit hold a single bit, not a count.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTol;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimLim;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTih;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimToh;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimSe1;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimSe2;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTad;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimZin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimAZin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimTxt;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimCen;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimTsz;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimAltF;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimLFac;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimTvp;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimTFac;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimGap;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimAltRnd;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimAlt;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimAltD;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTofl;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimSah;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTix;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimSoxd;

		/// <summary>
		/// R15 sets only ColorIndex from a compact small int. Later readers call Color.ReadFrom,
		/// and for a named color also ReadNames, either inline (R18) or in the string area (R21
		/// onward).
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color dimClrD;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color dimClrE;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color dimClrT;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimADec;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimDec;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTDec;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimAltU;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimAltTD;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimAUnit;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimFrac;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimLUnit;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimDSep;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTMove;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimJust;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimSd1;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimSd2;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTolJ;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTZin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimAltZ;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimAltTZ;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimUpt;

		/// <summary>
		/// Backs both DIMATFIT and DIMFIT, so the two properties always return the same value.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimAtFit;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimLwd;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimLwe;

		/// <summary>
		/// Zero means no block is referenced; DIMBLK then returns null without touching the object
		/// table. The same rule holds for the other block handle fields.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong dimBlkHandle;

		/// <summary>
		/// Cache for DIMBLK. It is null after construction and is filled on the first access when
		/// dimBlkHandle is nonzero.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Block dimBlk;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong dimBlk1Handle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Block dimBlk1;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong dimBlk2Handle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Block dimBlk2;

		/// <summary>
		/// DIMTXSTY does not test this handle for zero; it runs the lookup whenever dimTxSty is
		/// null.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong dimTxStyHandle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TextStyle dimTxSty;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong dimLdrBlkHandle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Block dimLdrBlk;

		/// <summary>
		/// dimFxl, dimJogAng, dimTFill, dimTFillClr, dimArcSym and dimFxlOn are read only by the
		/// R21, R24 and R27 readers, so they stay 0 or null for R15 and R18 data.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimFxl;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimJogAng;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTFill;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color dimTFillClr;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimArcSym;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimFxlOn;

		/// <summary>
		/// These three handles come last in the handle section and are read only by the R21, R24
		/// and R27 readers.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong dimLtypeHandle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong dimLtex1Handle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong dimLtex2Handle;

		/// <summary>
		/// dimTxtDirection, dimMzf, dimAltMzf and the two strings below are read only by the R24
		/// and R27 readers. The strings come from the string area after the named colors.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int dimTxtDirection;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimMzf;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string dimMzs;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double dimAltMzf;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string dimAltMzs;

		/// <summary>
		/// Sets the object kind to DimStyle and leaves every value at its default until
		/// ReadFromBytes runs. Nulling the cached blocks makes the first property access perform
		/// the lookup.
		/// </summary>
		internal DimStyle(Drawing drawing) : base(drawing)
		{
			dimBlk = null;
			dimBlk1 = null;
			dimBlk2 = null;
			objectKind = ObjectType.DimStyle;
		}

		/// <summary>Style name</summary>
		public string Name
		{
			// Null until a reader has run, because the constructor does not set it.
			get
			{
				return name;
			}
		}

		/// <summary>Text to be appended to dimension text</summary>
		public string DIMPOST
		{
			get
			{
				return dimPost;
			}
		}

		/// <summary>Alternate dimension suffix</summary>
		public string DIMAPOST
		{
			get
			{
				return dimAPost;
			}
		}

		/// <summary>Dimension text scale factor</summary>
		public double DIMSCALE
		{
			get
			{
				return dimScale;
			}
		}

		/// <summary>Symbol size for leader lines and dimension tick marks</summary>
		public double DIMASZ
		{
			get
			{
				return dimAsz;
			}
		}

		/// <summary>Extension line offset from the defining point</summary>
		public double DIMEXO
		{
			get
			{
				return dimExo;
			}
		}

		/// <summary>Linear dimension line spacing value</summary>
		public double DIMDLI
		{
			get
			{
				return dimDli;
			}
		}

		/// <summary>Extension line extension beyond dimension line</summary>
		public double DIMEXE
		{
			get
			{
				return dimExe;
			}
		}

		/// <summary>Rounding value</summary>
		public double DIMRND
		{
			get
			{
				return dimRnd;
			}
		}

		/// <summary>Distance into which the dimension line extends on the outside of the extension lines to accommodate tick marks or arrows</summary>
		public double DIMDLE
		{
			get
			{
				return dimDle;
			}
		}

		/// <summary>positive tolerance value</summary>
		public double DIMTP
		{
			get
			{
				return dimTp;
			}
		}

		/// <summary>negative tolerance value</summary>
		public double DIMTM
		{
			get
			{
				return dimTm;
			}
		}

		/// <summary>dimension tolerances flag</summary>
		public int DIMTOL
		{
			get
			{
				return dimTol;
			}
		}

		/// <summary>Limits flag</summary>
		public int DIMLIM
		{
			get
			{
				return dimLim;
			}
		}

		/// <summary>Flag for horizontal orientation of text within extension lines</summary>
		public int DIMTIH
		{
			get
			{
				return dimTih;
			}
		}

		/// <summary>Flag for horizontal orientation of text outside extension lines</summary>
		public int DIMTOH
		{
			get
			{
				return dimToh;
			}
		}

		/// <summary>Flag for suppression of extension line 1</summary>
		public int DIMSE1
		{
			get
			{
				return dimSe1;
			}
		}

		/// <summary>Flag for suppression of extension line 2</summary>
		public int DIMSE2
		{
			get
			{
				return dimSe2;
			}
		}

		/// <summary>Text above dimension line flag</summary>
		public int DIMTAD
		{
			get
			{
				return dimTad;
			}
		}

		/// <summary>zero-inches-suppression</summary>
		public int DIMZIN
		{
			get
			{
				return dimZin;
			}
		}

		/// <summary>alternate zero suppression</summary>
		public int DIMAZIN
		{
			get
			{
				return dimAZin;
			}
		}

		/// <summary>text height</summary>
		public double DIMTXT
		{
			get
			{
				return dimTxt;
			}
		}

		/// <summary>center-mark-size</summary>
		public double DIMCEN
		{
			get
			{
				return dimCen;
			}
		}

		/// <summary>Dim-tick-size</summary>
		public double DIMTSZ
		{
			get
			{
				return dimTsz;
			}
		}

		/// <summary>alternate-text-scale-factor</summary>
		public double DIMALTF
		{
			get
			{
				return dimAltF;
			}
		}

		/// <summary>The global scale factor applied to measurements</summary>
		public double DIMLFAC
		{
			get
			{
				return dimLFac;
			}
		}

		/// <summary>vertical side-of-line text placement</summary>
		public double DIMTVP
		{
			get
			{
				return dimTvp;
			}
		}

		/// <summary>Tolerance text height scale factor</summary>
		public double DIMTFAC
		{
			get
			{
				return dimTFac;
			}
		}

		/// <summary>Gap between dim line and text</summary>
		public double DIMGAP
		{
			get
			{
				return dimGap;
			}
		}

		/// <summary>Alternate unit rounding value</summary>
		public double DIMALTRND
		{
			get
			{
				return dimAltRnd;
			}
		}

		/// <summary>Alternate units flag</summary>
		public int DIMALT
		{
			get
			{
				return dimAlt;
			}
		}

		/// <summary>Alternate unit decimal places</summary>
		public int DIMALTD
		{
			get
			{
				return dimAltD;
			}
		}

		/// <summary>Force dimension line between extension lines flag</summary>
		public int DIMTOFL
		{
			get
			{
				return dimTofl;
			}
		}

		/// <summary>Separate arrow blocks flag</summary>
		public int DIMSAH
		{
			get
			{
				return dimSah;
			}
		}

		/// <summary>Force text inside extension lines flag</summary>
		public int DIMTIX
		{
			get
			{
				return dimTix;
			}
		}

		/// <summary>Suppress dimension lines outside extension lines flag</summary>
		public int DIMSOXD
		{
			get
			{
				return dimSoxd;
			}
		}

		/// <summary>Dimension line color</summary>
		public Color DIMCLRD
		{
			get
			{
				return dimClrD;
			}
		}

		/// <summary>Extension line color</summary>
		public Color DIMCLRE
		{
			get
			{
				return dimClrE;
			}
		}

		/// <summary>Text color</summary>
		public Color DIMCLRT
		{
			get
			{
				return dimClrT;
			}
		}

		/// <summary>Decimal places for primary angular units</summary>
		public int DIMADEC
		{
			get
			{
				return dimADec;
			}
		}

		/// <summary>Primary units decimal places</summary>
		public int DIMDEC
		{
			get
			{
				return dimDec;
			}
		}

		/// <summary>Tolerance dimension primary decimal places</summary>
		public int DIMTDEC
		{
			get
			{
				return dimTDec;
			}
		}

		/// <summary>Alternate unit format</summary>
		public int DIMALTU
		{
			get
			{
				return dimAltU;
			}
		}

		/// <summary>Alternate tolerance decimal places</summary>
		public int DIMALTTD
		{
			get
			{
				return dimAltTD;
			}
		}

		/// <summary>Angular unit format</summary>
		public int DIMAUNIT
		{
			get
			{
				return dimAUnit;
			}
		}

		/// <summary>Fraction format</summary>
		public int DIMFRAC
		{
			get
			{
				return dimFrac;
			}
		}

		/// <summary>Linear unit format</summary>
		public int DIMLUNIT
		{
			get
			{
				return dimLUnit;
			}
		}

		/// <summary>Decimal character</summary>
		public int DIMDSEP
		{
			get
			{
				return dimDSep;
			}
		}

		/// <summary>Text-movement-rule</summary>
		public int DIMTMOVE
		{
			get
			{
				return dimTMove;
			}
		}

		/// <summary>horizontal text placement</summary>
		public int DIMJUST
		{
			get
			{
				return dimJust;
			}
		}

		/// <summary>Flag indicating suppression of the dimension line 1</summary>
		public int DIMSD1
		{
			get
			{
				return dimSd1;
			}
		}

		/// <summary>Flag indicating suppression of the dimension line 2</summary>
		public int DIMSD2
		{
			get
			{
				return dimSd2;
			}
		}

		/// <summary>dim-tol-justification</summary>
		public int DIMTOLJ
		{
			get
			{
				return dimTolJ;
			}
		}

		/// <summary>Tolerance zero suppression</summary>
		public int DIMTZIN
		{
			get
			{
				return dimTZin;
			}
		}

		/// <summary>Alternate zero suppression</summary>
		public int DIMALTZ
		{
			get
			{
				return dimAltZ;
			}
		}

		/// <summary>Alternate tolerance zero suppression</summary>
		public int DIMALTTZ
		{
			get
			{
				return dimAltTZ;
			}
		}

		/// <summary>user-positioned-text flag</summary>
		public int DIMUPT
		{
			get
			{
				return dimUpt;
			}
		}

		/// <summary>Text fit flag</summary>
		public int DIMATFIT
		{
			get
			{
				return dimAtFit;
			}
		}

		/// <summary>Text fit flag</summary>
		public int DIMFIT
		{
			// Returns the same value as DIMATFIT; there is no separate field.
			get
			{
				return dimAtFit;
			}
		}

		/// <summary>Dimension line weight</summary>
		public int DIMLWD
		{
			get
			{
				return dimLwd;
			}
		}

		/// <summary>Extension line weight</summary>
		public int DIMLWE
		{
			get
			{
				return dimLwe;
			}
		}

		/// <summary>
		/// Returns dimLUnit, the same value as DIMLUNIT.
		/// </summary>
		public int DIMUNIT
		{
			get
			{
				return dimLUnit;
			}
		}

		/// <summary>Arrow block for both ends of the dimension line</summary>
		public Block DIMBLK
		{
			get
			{
				// The lookup runs only when nothing is cached and the handle is nonzero. If the
				// table returns null, the cache stays null and the next access tries again.
				// Example: a handle of 0 returns null at once with no table call.
				if (dimBlk == null && dimBlkHandle != 0)
				{
					// The looked-up object is stored in dimBlk, so later calls return the cached
					// block without a second lookup.
					dimBlk = (Block) drawing.GetObjectTable().GetObjectOfType(dimBlkHandle, ObjectType.Block);
				}
				return dimBlk;
			}
		}

		/// <summary>Custom arrow block for dimension line 1</summary>
		public Block DIMBLK1
		{
			get
			{
				if (dimBlk1 == null && dimBlk1Handle != 0)
				{
					// Same lazy pattern as DIMBLK, driven by dimBlk1Handle from the handle
					// section.
					dimBlk1 = (Block) drawing.GetObjectTable().GetObjectOfType(dimBlk1Handle, ObjectType.Block);
				}
				return dimBlk1;
			}
		}

		/// <summary>Custom arrow block for dimension line 2</summary>
		public Block DIMBLK2
		{
			get
			{
				if (dimBlk2 == null && dimBlk2Handle != 0)
				{
					// Same lazy pattern, driven by dimBlk2Handle.
					dimBlk2 = (Block) drawing.GetObjectTable().GetObjectOfType(dimBlk2Handle, ObjectType.Block);
				}
				return dimBlk2;
			}
		}

		/// <summary>Dimension text style</summary>
		public TextStyle DIMTXSTY
		{
			get
			{
				// With no zero test on dimTxStyHandle, a style read without a text style handle
				// still asks the object table for handle 0 on each access until something non-null
				// is cached.
				if (dimTxSty == null)
				{
					dimTxSty = (TextStyle) drawing.GetObjectTable().GetObjectOfType(dimTxStyHandle, ObjectType.TextStyle);
				}
				return dimTxSty;
			}
		}

		/// <summary>Arrow block for the leader</summary>
		public Block DIMLDRBLK
		{
			get
			{
				if (dimLdrBlk == null && dimLdrBlkHandle != 0)
				{
					// Same lazy pattern as DIMBLK, using the handle read just after the text style
					// handle.
					dimLdrBlk = (Block) drawing.GetObjectTable().GetObjectOfType(dimLdrBlkHandle, ObjectType.Block);
				}
				return dimLdrBlk;
			}
		}

		/// <summary>
		/// Dispatches on the exact version value. Any version other than R15, R18, R21, R24 or R27
		/// reads nothing and leaves every field unchanged.
		/// </summary>
		internal override void ReadFromBytes(byte[] data, FileVersion version)
		{
			if (version == FileVersion.R15)
			{
				ReadR15(data);
				return;
			}
			if (version == FileVersion.R18)
			{
				ReadR18(data);
				return;
			}
			if (version == FileVersion.R21)
			{
				ReadR21(data);
				return;
			}
			if (version == FileVersion.R24)
			{
				ReadR24(data);
			}
			else
			{
				if (version == FileVersion.R27)
				{
					ReadR27(data);
				}
			}
		}
		/// <summary>
		/// Reads everything from one stream in a single pass, with name and suffix strings inline
		/// and the handle section right after the last value bit. Each read advances the stream, so
		/// inserting, removing or reordering a read shifts every later field.
		/// </summary>
		private void ReadR15(byte[] data)
		{
			int xDataSize;
			int reactorCount;
			int i;
			CompactInteger handle;
			BitStream reader = new BitStream(data);
			// The leading compact int, compact small int and 32-bit int are read only to move past
			// them; in the R21 layout the same positions yield objectSize and dataBitSize.
			reader.ReadCompactInt32();
			reader.ReadCompactSmallInt();
			reader.ReadInt32();
			handle = new CompactInteger();
			handle.ReadValue(reader);
			// The first handle in the record becomes uniqueId. The CompactInteger instance is then
			// reused for every later handle.
			uniqueId = handle.GetValue();
			xDataSize = reader.ReadCompactSmallInt();
			// A size of zero means no extended data follows; otherwise ReadExtendedData consumes
			// exactly that block before the reactor count.
			if (xDataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xDataSize, reader);
				hasXData = true;
			}
			// Kept until the handle section, where this many reactor handles are skipped.
			reactorCount = reader.ReadSmallTagged();
			name = reader.ReadString();
			// A bit, a compact small int and a bit are read and discarded only to keep the stream
			// aligned with the dimension values.
			reader.ReadOneBit();
			reader.ReadCompactSmallInt();
			reader.ReadOneBit();
			dimPost = reader.ReadString();
			dimAPost = reader.ReadString();
			dimScale = reader.ReadDoubleTagged();
			dimAsz = reader.ReadDoubleTagged();
			dimExo = reader.ReadDoubleTagged();
			dimDli = reader.ReadDoubleTagged();
			dimExe = reader.ReadDoubleTagged();
			dimRnd = reader.ReadDoubleTagged();
			dimDle = reader.ReadDoubleTagged();
			dimTp = reader.ReadDoubleTagged();
			dimTm = reader.ReadDoubleTagged();
			// Six single-bit flags in a row; each field holds the bit value ReadOneBit returns.
			dimTol = reader.ReadOneBit();
			dimLim = reader.ReadOneBit();
			dimTih = reader.ReadOneBit();
			dimToh = reader.ReadOneBit();
			dimSe1 = reader.ReadOneBit();
			dimSe2 = reader.ReadOneBit();
			dimTad = reader.ReadCompactSmallInt();
			dimZin = reader.ReadCompactSmallInt();
			dimAZin = reader.ReadCompactSmallInt();
			dimTxt = reader.ReadDoubleTagged();
			dimCen = reader.ReadDoubleTagged();
			dimTsz = reader.ReadDoubleTagged();
			dimAltF = reader.ReadDoubleTagged();
			dimLFac = reader.ReadDoubleTagged();
			dimTvp = reader.ReadDoubleTagged();
			dimTFac = reader.ReadDoubleTagged();
			dimGap = reader.ReadDoubleTagged();
			dimAltRnd = reader.ReadDoubleTagged();
			dimAlt = reader.ReadOneBit();
			dimAltD = reader.ReadCompactSmallInt();
			dimTofl = reader.ReadOneBit();
			dimSah = reader.ReadOneBit();
			dimTix = reader.ReadOneBit();
			dimSoxd = reader.ReadOneBit();
			// Only the color index is stored here; R15 colors carry no ReadFrom data and no names.
			dimClrD = new Color();
			dimClrD.ColorIndex = reader.ReadCompactSmallInt();
			dimClrE = new Color();
			dimClrE.ColorIndex = reader.ReadCompactSmallInt();
			dimClrT = new Color();
			dimClrT.ColorIndex = reader.ReadCompactSmallInt();
			dimADec = reader.ReadCompactSmallInt();
			dimDec = reader.ReadCompactSmallInt();
			dimTDec = reader.ReadCompactSmallInt();
			dimAltU = reader.ReadCompactSmallInt();
			dimAltTD = reader.ReadCompactSmallInt();
			dimAUnit = reader.ReadCompactSmallInt();
			dimFrac = reader.ReadCompactSmallInt();
			dimLUnit = reader.ReadCompactSmallInt();
			dimDSep = reader.ReadCompactSmallInt();
			dimTMove = reader.ReadCompactSmallInt();
			dimJust = reader.ReadCompactSmallInt();
			dimSd1 = reader.ReadOneBit();
			dimSd2 = reader.ReadOneBit();
			dimTolJ = reader.ReadCompactSmallInt();
			dimTZin = reader.ReadCompactSmallInt();
			dimAltZ = reader.ReadCompactSmallInt();
			dimAltTZ = reader.ReadCompactSmallInt();
			dimUpt = reader.ReadOneBit();
			dimAtFit = reader.ReadCompactSmallInt();
			dimLwd = reader.ReadCompactSmallInt();
			dimLwe = reader.ReadCompactSmallInt();
			// A trailing bit is skipped before the handle section.
			reader.ReadOneBit();
			// The first handle of the section is read and not kept; then reactorCount handles are
			// skipped. Example: reactorCount 2 consumes three handles before the dictionary
			// handle.
			handle.ReadValue(reader);
			for (i = 0; i < reactorCount; i++)
			{
				handle.ReadValue(reader);
			}
			// In R15 the dictionary handle is always present; a value of zero marks that there is
			// no extension dictionary.
			handle.ReadValue(reader);
			if (handle.GetValue() == 0)
			{
				hasExtensionDictionary = false;
			}
			else
			{
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
			// One handle is skipped. The next five are assigned in this order: text style, leader
			// block, DIMBLK, DIMBLK1, DIMBLK2.
			handle.ReadValue(reader);
			handle.ReadValue(reader);
			dimTxStyHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimLdrBlkHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlkHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlk1Handle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlk2Handle = handle.GetValue();
		}
		/// <summary>
		/// Same order as R15, except that a presence bit for the extension dictionary is read after
		/// the reactor count, and colors use Color.ReadFrom with inline names.
		/// </summary>
		private void ReadR18(byte[] data)
		{
			int xDataSize;
			int reactorCount;
			int i;
			CompactInteger handle;
			bool hasDictionary;
			BitStream reader = new BitStream(data);
			reader.ReadCompactInt32();
			reader.ReadCompactSmallInt();
			reader.ReadInt32();
			handle = new CompactInteger();
			handle.ReadValue(reader);
			uniqueId = handle.GetValue();
			xDataSize = reader.ReadCompactSmallInt();
			if (xDataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xDataSize, reader);
				hasXData = true;
			}
			reactorCount = reader.ReadSmallTagged();
			// The bit is inverted: 0 means a dictionary handle will follow in the handle section,
			// 1 means none.
			if (reader.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}
			name = reader.ReadString();
			reader.ReadOneBit();
			reader.ReadCompactSmallInt();
			reader.ReadOneBit();
			dimPost = reader.ReadString();
			dimAPost = reader.ReadString();
			dimScale = reader.ReadDoubleTagged();
			dimAsz = reader.ReadDoubleTagged();
			dimExo = reader.ReadDoubleTagged();
			dimDli = reader.ReadDoubleTagged();
			dimExe = reader.ReadDoubleTagged();
			dimRnd = reader.ReadDoubleTagged();
			dimDle = reader.ReadDoubleTagged();
			dimTp = reader.ReadDoubleTagged();
			dimTm = reader.ReadDoubleTagged();
			dimTol = reader.ReadOneBit();
			dimLim = reader.ReadOneBit();
			dimTih = reader.ReadOneBit();
			dimToh = reader.ReadOneBit();
			dimSe1 = reader.ReadOneBit();
			dimSe2 = reader.ReadOneBit();
			dimTad = reader.ReadCompactSmallInt();
			dimZin = reader.ReadCompactSmallInt();
			dimAZin = reader.ReadCompactSmallInt();
			dimTxt = reader.ReadDoubleTagged();
			dimCen = reader.ReadDoubleTagged();
			dimTsz = reader.ReadDoubleTagged();
			dimAltF = reader.ReadDoubleTagged();
			dimLFac = reader.ReadDoubleTagged();
			dimTvp = reader.ReadDoubleTagged();
			dimTFac = reader.ReadDoubleTagged();
			dimGap = reader.ReadDoubleTagged();
			dimAltRnd = reader.ReadDoubleTagged();
			dimAlt = reader.ReadOneBit();
			dimAltD = reader.ReadCompactSmallInt();
			dimTofl = reader.ReadOneBit();
			dimSah = reader.ReadOneBit();
			dimTix = reader.ReadOneBit();
			dimSoxd = reader.ReadOneBit();
			dimClrD = new Color();
			// ReadFrom reads the color value; only when it reports a named color are its names
			// read, inline and before the next color.
			dimClrD.ReadFrom(reader);
			if (dimClrD.IsNamedColor)
			{
				dimClrD.ReadNames(reader, FileVersion.R18);
			}
			dimClrE = new Color();
			dimClrE.ReadFrom(reader);
			if (dimClrE.IsNamedColor)
			{
				dimClrE.ReadNames(reader, FileVersion.R18);
			}
			dimClrT = new Color();
			dimClrT.ReadFrom(reader);
			if (dimClrT.IsNamedColor)
			{
				dimClrT.ReadNames(reader, FileVersion.R18);
			}
			dimADec = reader.ReadCompactSmallInt();
			dimDec = reader.ReadCompactSmallInt();
			dimTDec = reader.ReadCompactSmallInt();
			dimAltU = reader.ReadCompactSmallInt();
			dimAltTD = reader.ReadCompactSmallInt();
			dimAUnit = reader.ReadCompactSmallInt();
			dimFrac = reader.ReadCompactSmallInt();
			dimLUnit = reader.ReadCompactSmallInt();
			dimDSep = reader.ReadCompactSmallInt();
			dimTMove = reader.ReadCompactSmallInt();
			dimJust = reader.ReadCompactSmallInt();
			dimSd1 = reader.ReadOneBit();
			dimSd2 = reader.ReadOneBit();
			dimTolJ = reader.ReadCompactSmallInt();
			dimTZin = reader.ReadCompactSmallInt();
			dimAltZ = reader.ReadCompactSmallInt();
			dimAltTZ = reader.ReadCompactSmallInt();
			dimUpt = reader.ReadOneBit();
			dimAtFit = reader.ReadCompactSmallInt();
			dimLwd = reader.ReadCompactSmallInt();
			dimLwe = reader.ReadCompactSmallInt();
			reader.ReadOneBit();
			handle.ReadValue(reader);
			for (i = 0; i < reactorCount; i++)
			{
				handle.ReadValue(reader);
			}
			// The dictionary handle exists only when the earlier bit was 0. Reading it
			// unconditionally would shift the text style and block handles by one.
			if (hasDictionary)
			{
				handle.ReadValue(reader);
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
			else
			{
				hasExtensionDictionary = false;
			}
			// One handle is skipped, then text style, leader block and the three arrow blocks
			// follow in the same order as in R15.
			handle.ReadValue(reader);
			handle.ReadValue(reader);
			dimTxStyHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimLdrBlkHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlkHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlk1Handle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlk2Handle = handle.GetValue();
		}
		/// <summary>
		/// Reads values from the data stream, then switches to two fresh readers: one at the string
		/// area for names and suffixes, and one at the handle section. The name is no longer
		/// inline; it is the first wide string in the string area.
		/// </summary>
		private void ReadR21(byte[] data)
		{
			int dataBitSize;
			int xDataSize;
			int reactorCount;
			int i;
			CompactInteger handle;
			bool hasDictionary;
			BitStream reader = new BitStream(data);
			int objectSize;
			// objectSize and dataBitSize come from the record header and are passed to both seek
			// helpers below to locate the string area and the handle section.
			reader.ReadCompactInt32WithLength(out objectSize);
			reader.ReadCompactSmallInt();
			dataBitSize = reader.ReadInt32();
			handle = new CompactInteger();
			handle.ReadValue(reader);
			uniqueId = handle.GetValue();
			xDataSize = reader.ReadCompactSmallInt();
			if (xDataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xDataSize, reader);
				hasXData = true;
			}
			reactorCount = reader.ReadSmallTagged();
			if (reader.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}
			// Discarded; it takes the place of the inline name and flags of the R15 and R18
			// layout.
			reader.ReadCompactSmallInt();
			dimScale = reader.ReadDoubleTagged();
			dimAsz = reader.ReadDoubleTagged();
			dimExo = reader.ReadDoubleTagged();
			dimDli = reader.ReadDoubleTagged();
			dimExe = reader.ReadDoubleTagged();
			dimRnd = reader.ReadDoubleTagged();
			dimDle = reader.ReadDoubleTagged();
			dimTp = reader.ReadDoubleTagged();
			dimTm = reader.ReadDoubleTagged();
			// dimFxl and dimJogAng first appear here, between dimTm and the fill settings.
			dimFxl = reader.ReadDoubleTagged();
			dimJogAng = reader.ReadDoubleTagged();
			dimTFill = reader.ReadCompactSmallInt();
			dimTFillClr = new Color();
			// Only the color value is read here; if it is named, its names are read later from the
			// string area.
			dimTFillClr.ReadFrom(reader);
			dimTol = reader.ReadOneBit();
			dimLim = reader.ReadOneBit();
			dimTih = reader.ReadOneBit();
			dimToh = reader.ReadOneBit();
			dimSe1 = reader.ReadOneBit();
			dimSe2 = reader.ReadOneBit();
			dimTad = reader.ReadCompactSmallInt();
			dimZin = reader.ReadCompactSmallInt();
			dimAZin = reader.ReadCompactSmallInt();
			// dimArcSym follows the three zero-suppression values, a position R15 and R18 do not
			// have.
			dimArcSym = reader.ReadCompactSmallInt();
			dimTxt = reader.ReadDoubleTagged();
			dimCen = reader.ReadDoubleTagged();
			dimTsz = reader.ReadDoubleTagged();
			dimAltF = reader.ReadDoubleTagged();
			dimLFac = reader.ReadDoubleTagged();
			dimTvp = reader.ReadDoubleTagged();
			dimTFac = reader.ReadDoubleTagged();
			dimGap = reader.ReadDoubleTagged();
			dimAltRnd = reader.ReadDoubleTagged();
			dimAlt = reader.ReadOneBit();
			dimAltD = reader.ReadCompactSmallInt();
			dimTofl = reader.ReadOneBit();
			dimSah = reader.ReadOneBit();
			dimTix = reader.ReadOneBit();
			dimSoxd = reader.ReadOneBit();
			dimClrD = new Color();
			dimClrD.ReadFrom(reader);
			dimClrE = new Color();
			dimClrE.ReadFrom(reader);
			dimClrT = new Color();
			dimClrT.ReadFrom(reader);
			dimADec = reader.ReadCompactSmallInt();
			dimDec = reader.ReadCompactSmallInt();
			dimTDec = reader.ReadCompactSmallInt();
			dimAltU = reader.ReadCompactSmallInt();
			dimAltTD = reader.ReadCompactSmallInt();
			dimAUnit = reader.ReadCompactSmallInt();
			dimFrac = reader.ReadCompactSmallInt();
			dimLUnit = reader.ReadCompactSmallInt();
			dimDSep = reader.ReadCompactSmallInt();
			dimTMove = reader.ReadCompactSmallInt();
			dimJust = reader.ReadCompactSmallInt();
			dimSd1 = reader.ReadOneBit();
			dimSd2 = reader.ReadOneBit();
			dimTolJ = reader.ReadCompactSmallInt();
			dimTZin = reader.ReadCompactSmallInt();
			dimAltZ = reader.ReadCompactSmallInt();
			dimAltTZ = reader.ReadCompactSmallInt();
			dimUpt = reader.ReadOneBit();
			dimAtFit = reader.ReadCompactSmallInt();
			// dimFxlOn sits between dimAtFit and the line weights.
			dimFxlOn = reader.ReadOneBit();
			dimLwd = reader.ReadCompactSmallInt();
			dimLwe = reader.ReadCompactSmallInt();
			reader.ReadOneBit();
			// Replaces the reader with one positioned at the string area, so the remaining value
			// bits of the old stream are not consumed further.
			reader = SeekRecordStart(dataBitSize, objectSize, data);
			name = reader.ReadStringWide();
			dimPost = reader.ReadStringWide();
			dimAPost = reader.ReadStringWide();
			// Named-color names are read in the fixed order fill, dimension line, extension line,
			// text, and each only if that color is named. The order must match the color reads
			// above.
			if (dimTFillClr.IsNamedColor)
			{
				dimTFillClr.ReadNames(reader, FileVersion.R21);
			}
			if (dimClrD.IsNamedColor)
			{
				dimClrD.ReadNames(reader, FileVersion.R21);
			}
			if (dimClrE.IsNamedColor)
			{
				dimClrE.ReadNames(reader, FileVersion.R21);
			}
			if (dimClrT.IsNamedColor)
			{
				dimClrT.ReadNames(reader, FileVersion.R21);
			}
			// A new reader at the handle section. From here the sequence matches R18 up to the
			// three extra line handles.
			reader = SeekBitPosition(dataBitSize, objectSize, data);
			handle.ReadValue(reader);
			for (i = 0; i < reactorCount; i++)
			{
				handle.ReadValue(reader);
			}
			if (hasDictionary)
			{
				handle.ReadValue(reader);
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
			else
			{
				hasExtensionDictionary = false;
			}
			handle.ReadValue(reader);
			handle.ReadValue(reader);
			dimTxStyHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimLdrBlkHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlkHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlk1Handle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlk2Handle = handle.GetValue();
			// Three more handles follow the DIMBLK2 handle: dimLtypeHandle, dimLtex1Handle and
			// dimLtex2Handle, in that order.
			handle.ReadValue(reader);
			dimLtypeHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimLtex1Handle = handle.GetValue();
			handle.ReadValue(reader);
			dimLtex2Handle = handle.GetValue();
		}
		/// <summary>
		/// Like R21, but the header holds a byte size plus a handle stream size, and two more
		/// values and two more strings are read.
		/// </summary>
		private void ReadR24(byte[] data)
		{
			int dataBitSize;
			int xDataSize;
			int reactorCount;
			int i;
			CompactInteger handle;
			bool hasDictionary;
			BitStream reader = new BitStream(data);
			int objectSize, sizeLength;
			// objectSize is the byte count and sizeLength is how many bytes encoded it; both feed
			// the offsets below.
			objectSize = reader.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			// The 64-bit value is cast to int, so only its low 32 bits are kept.
			int handleStreamSize = (int) reader.ReadVarUInt64WithLength(out handleSizeLength);
			// Sum of the two header field lengths. Example: sizeLength 2 and handleSizeLength 1
			// give 3. This is passed to the seek helpers where R21 passes objectSize.
			int headerLength = sizeLength + handleSizeLength;
			// Bits of object data before the handle stream. Example: objectSize 120 bytes and
			// handleStreamSize 96 give 960 − 96 = 864.
			dataBitSize = objectSize * 8 - handleStreamSize;
			// Read only to advance past it; the value is not stored.
			reader.ReadTaggedInt();
			handle = new CompactInteger();
			handle.ReadValue(reader);
			uniqueId = handle.GetValue();
			xDataSize = reader.ReadCompactSmallInt();
			if (xDataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xDataSize, reader);
				hasXData = true;
			}
			reactorCount = reader.ReadSmallTagged();
			if (reader.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}
			reader.ReadCompactSmallInt();
			dimScale = reader.ReadDoubleTagged();
			dimAsz = reader.ReadDoubleTagged();
			dimExo = reader.ReadDoubleTagged();
			dimDli = reader.ReadDoubleTagged();
			dimExe = reader.ReadDoubleTagged();
			dimRnd = reader.ReadDoubleTagged();
			dimDle = reader.ReadDoubleTagged();
			dimTp = reader.ReadDoubleTagged();
			dimTm = reader.ReadDoubleTagged();
			dimFxl = reader.ReadDoubleTagged();
			dimJogAng = reader.ReadDoubleTagged();
			dimTFill = reader.ReadCompactSmallInt();
			dimTFillClr = new Color();
			dimTFillClr.ReadFrom(reader);
			dimTol = reader.ReadOneBit();
			dimLim = reader.ReadOneBit();
			dimTih = reader.ReadOneBit();
			dimToh = reader.ReadOneBit();
			dimSe1 = reader.ReadOneBit();
			dimSe2 = reader.ReadOneBit();
			dimTad = reader.ReadCompactSmallInt();
			dimZin = reader.ReadCompactSmallInt();
			dimAZin = reader.ReadCompactSmallInt();
			dimArcSym = reader.ReadCompactSmallInt();
			dimTxt = reader.ReadDoubleTagged();
			dimCen = reader.ReadDoubleTagged();
			dimTsz = reader.ReadDoubleTagged();
			dimAltF = reader.ReadDoubleTagged();
			dimLFac = reader.ReadDoubleTagged();
			dimTvp = reader.ReadDoubleTagged();
			dimTFac = reader.ReadDoubleTagged();
			dimGap = reader.ReadDoubleTagged();
			dimAltRnd = reader.ReadDoubleTagged();
			dimAlt = reader.ReadOneBit();
			dimAltD = reader.ReadCompactSmallInt();
			dimTofl = reader.ReadOneBit();
			dimSah = reader.ReadOneBit();
			dimTix = reader.ReadOneBit();
			dimSoxd = reader.ReadOneBit();
			dimClrD = new Color();
			dimClrD.ReadFrom(reader);
			dimClrE = new Color();
			dimClrE.ReadFrom(reader);
			dimClrT = new Color();
			dimClrT.ReadFrom(reader);
			dimADec = reader.ReadCompactSmallInt();
			dimDec = reader.ReadCompactSmallInt();
			dimTDec = reader.ReadCompactSmallInt();
			dimAltU = reader.ReadCompactSmallInt();
			dimAltTD = reader.ReadCompactSmallInt();
			dimAUnit = reader.ReadCompactSmallInt();
			dimFrac = reader.ReadCompactSmallInt();
			dimLUnit = reader.ReadCompactSmallInt();
			dimDSep = reader.ReadCompactSmallInt();
			dimTMove = reader.ReadCompactSmallInt();
			dimJust = reader.ReadCompactSmallInt();
			dimSd1 = reader.ReadOneBit();
			dimSd2 = reader.ReadOneBit();
			dimTolJ = reader.ReadCompactSmallInt();
			dimTZin = reader.ReadCompactSmallInt();
			dimAltZ = reader.ReadCompactSmallInt();
			dimAltTZ = reader.ReadCompactSmallInt();
			dimUpt = reader.ReadOneBit();
			dimAtFit = reader.ReadCompactSmallInt();
			dimFxlOn = reader.ReadOneBit();
			// dimTxtDirection, dimMzf and dimAltMzf sit between dimFxlOn and the line weights in
			// this layout.
			dimTxtDirection = reader.ReadOneBit();
			dimMzf = reader.ReadDoubleTagged();
			dimAltMzf = reader.ReadDoubleTagged();
			dimLwd = reader.ReadCompactSmallInt();
			dimLwe = reader.ReadCompactSmallInt();
			reader.ReadOneBit();
			// Uses headerLength in the second argument, unlike R21, which passes objectSize.
			reader = SeekRecordStart(dataBitSize, headerLength, data);
			name = reader.ReadStringWide();
			dimPost = reader.ReadStringWide();
			dimAPost = reader.ReadStringWide();
			if (dimTFillClr.IsNamedColor)
			{
				dimTFillClr.ReadNames(reader, FileVersion.R24);
			}
			if (dimClrD.IsNamedColor)
			{
				dimClrD.ReadNames(reader, FileVersion.R24);
			}
			if (dimClrE.IsNamedColor)
			{
				dimClrE.ReadNames(reader, FileVersion.R24);
			}
			if (dimClrT.IsNamedColor)
			{
				dimClrT.ReadNames(reader, FileVersion.R24);
			}
			// Both strings come after any named-color names, so a named color changes where they
			// start.
			dimMzs = reader.ReadStringWide();
			dimAltMzs = reader.ReadStringWide();
			// The handle section is read as in R21, including the three trailing line handles.
			reader = SeekBitPosition(dataBitSize, headerLength, data);
			handle.ReadValue(reader);
			for (i = 0; i < reactorCount; i++)
			{
				handle.ReadValue(reader);
			}
			if (hasDictionary)
			{
				handle.ReadValue(reader);
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
			else
			{
				hasExtensionDictionary = false;
			}
			handle.ReadValue(reader);
			handle.ReadValue(reader);
			dimTxStyHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimLdrBlkHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlkHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlk1Handle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlk2Handle = handle.GetValue();
			handle.ReadValue(reader);
			dimLtypeHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimLtex1Handle = handle.GetValue();
			handle.ReadValue(reader);
			dimLtex2Handle = handle.GetValue();
		}
		/// <summary>
		/// Same layout as R24 except one extra bit before the discarded compact small int. Names
		/// read for named colors use FileVersion.R27.
		/// </summary>
		private void ReadR27(byte[] data)
		{
			int dataBitSize;
			int xDataSize;
			int reactorCount;
			int i;
			CompactInteger handle;
			bool hasDictionary;
			BitStream reader = new BitStream(data);
			int objectSize, sizeLength;
			objectSize = reader.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			int handleStreamSize = (int) reader.ReadVarUInt64WithLength(out handleSizeLength);
			int headerLength = sizeLength + handleSizeLength;
			// Same derivation as R24: the object byte size times 8, minus the handle stream size.
			dataBitSize = objectSize * 8 - handleStreamSize;
			reader.ReadTaggedInt();
			handle = new CompactInteger();
			handle.ReadValue(reader);
			uniqueId = handle.GetValue();
			xDataSize = reader.ReadCompactSmallInt();
			if (xDataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xDataSize, reader);
				hasXData = true;
			}
			reactorCount = reader.ReadSmallTagged();
			if (reader.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}
			// The one read R24 lacks; the bit is discarded, and leaving it out would misalign
			// every later value.
			reader.ReadOneBit();
			reader.ReadCompactSmallInt();
			dimScale = reader.ReadDoubleTagged();
			dimAsz = reader.ReadDoubleTagged();
			dimExo = reader.ReadDoubleTagged();
			dimDli = reader.ReadDoubleTagged();
			dimExe = reader.ReadDoubleTagged();
			dimRnd = reader.ReadDoubleTagged();
			dimDle = reader.ReadDoubleTagged();
			dimTp = reader.ReadDoubleTagged();
			dimTm = reader.ReadDoubleTagged();
			dimFxl = reader.ReadDoubleTagged();
			dimJogAng = reader.ReadDoubleTagged();
			dimTFill = reader.ReadCompactSmallInt();
			dimTFillClr = new Color();
			dimTFillClr.ReadFrom(reader);
			dimTol = reader.ReadOneBit();
			dimLim = reader.ReadOneBit();
			dimTih = reader.ReadOneBit();
			dimToh = reader.ReadOneBit();
			dimSe1 = reader.ReadOneBit();
			dimSe2 = reader.ReadOneBit();
			dimTad = reader.ReadCompactSmallInt();
			dimZin = reader.ReadCompactSmallInt();
			dimAZin = reader.ReadCompactSmallInt();
			dimArcSym = reader.ReadCompactSmallInt();
			dimTxt = reader.ReadDoubleTagged();
			dimCen = reader.ReadDoubleTagged();
			dimTsz = reader.ReadDoubleTagged();
			dimAltF = reader.ReadDoubleTagged();
			dimLFac = reader.ReadDoubleTagged();
			dimTvp = reader.ReadDoubleTagged();
			dimTFac = reader.ReadDoubleTagged();
			dimGap = reader.ReadDoubleTagged();
			dimAltRnd = reader.ReadDoubleTagged();
			dimAlt = reader.ReadOneBit();
			dimAltD = reader.ReadCompactSmallInt();
			dimTofl = reader.ReadOneBit();
			dimSah = reader.ReadOneBit();
			dimTix = reader.ReadOneBit();
			dimSoxd = reader.ReadOneBit();
			dimClrD = new Color();
			dimClrD.ReadFrom(reader);
			dimClrE = new Color();
			dimClrE.ReadFrom(reader);
			dimClrT = new Color();
			dimClrT.ReadFrom(reader);
			dimADec = reader.ReadCompactSmallInt();
			dimDec = reader.ReadCompactSmallInt();
			dimTDec = reader.ReadCompactSmallInt();
			dimAltU = reader.ReadCompactSmallInt();
			dimAltTD = reader.ReadCompactSmallInt();
			dimAUnit = reader.ReadCompactSmallInt();
			dimFrac = reader.ReadCompactSmallInt();
			dimLUnit = reader.ReadCompactSmallInt();
			dimDSep = reader.ReadCompactSmallInt();
			dimTMove = reader.ReadCompactSmallInt();
			dimJust = reader.ReadCompactSmallInt();
			dimSd1 = reader.ReadOneBit();
			dimSd2 = reader.ReadOneBit();
			dimTolJ = reader.ReadCompactSmallInt();
			dimTZin = reader.ReadCompactSmallInt();
			dimAltZ = reader.ReadCompactSmallInt();
			dimAltTZ = reader.ReadCompactSmallInt();
			dimUpt = reader.ReadOneBit();
			dimAtFit = reader.ReadCompactSmallInt();
			dimFxlOn = reader.ReadOneBit();
			dimTxtDirection = reader.ReadOneBit();
			dimMzf = reader.ReadDoubleTagged();
			dimAltMzf = reader.ReadDoubleTagged();
			dimLwd = reader.ReadCompactSmallInt();
			dimLwe = reader.ReadCompactSmallInt();
			reader.ReadOneBit();
			// The string area and its order match R24, ending with dimMzs and dimAltMzs.
			reader = SeekRecordStart(dataBitSize, headerLength, data);
			name = reader.ReadStringWide();
			dimPost = reader.ReadStringWide();
			dimAPost = reader.ReadStringWide();
			if (dimTFillClr.IsNamedColor)
			{
				dimTFillClr.ReadNames(reader, FileVersion.R27);
			}
			if (dimClrD.IsNamedColor)
			{
				dimClrD.ReadNames(reader, FileVersion.R27);
			}
			if (dimClrE.IsNamedColor)
			{
				dimClrE.ReadNames(reader, FileVersion.R27);
			}
			if (dimClrT.IsNamedColor)
			{
				dimClrT.ReadNames(reader, FileVersion.R27);
			}
			dimMzs = reader.ReadStringWide();
			dimAltMzs = reader.ReadStringWide();
			// The handle order matches R21 and R24: skipped owner handle, reactors, optional
			// dictionary, skipped handle, text style, leader, three blocks, then the three line
			// handles.
			reader = SeekBitPosition(dataBitSize, headerLength, data);
			handle.ReadValue(reader);
			for (i = 0; i < reactorCount; i++)
			{
				handle.ReadValue(reader);
			}
			if (hasDictionary)
			{
				handle.ReadValue(reader);
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
			else
			{
				hasExtensionDictionary = false;
			}
			handle.ReadValue(reader);
			handle.ReadValue(reader);
			dimTxStyHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimLdrBlkHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlkHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlk1Handle = handle.GetValue();
			handle.ReadValue(reader);
			dimBlk2Handle = handle.GetValue();
			handle.ReadValue(reader);
			dimLtypeHandle = handle.GetValue();
			handle.ReadValue(reader);
			dimLtex1Handle = handle.GetValue();
			handle.ReadValue(reader);
			dimLtex2Handle = handle.GetValue();
		}
	}
}
