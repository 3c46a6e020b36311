/*
 * Parses one checksummed, bit-packed block of drawing settings into typed fields and, for
 * FileVersion R15, R18, R21 and R24, encodes those fields back into a new block. The constructor
 * stores the integrity level, seeds the colour fields and hands the bytes to the one reader that
 * matches the version. Each reader can verify a CRC-16 first, then reads values in a fixed
 * sequence, and the matching writer emits the same sequence, so a reader and its writer must
 * always be changed together. R15 and R18 keep numbers, strings and handles inline in a single
 * stream. R21 and later split the data into a main stream, a string block found by counting back
 * from a stored bit size, and a handle stream that starts right after it.
 */
using PelvoLix.Zaldezo;
using System;
using PelvoLix.Zaldezo.Exceptions;

/// <summary>
/// An instance is loaded only by its constructor. The Write methods build fresh byte arrays without
/// reassigning any field. When the selected reader does not cover a field, that field keeps its
/// initializer below, and that initializer is also the value the writers emit for it.
/// </summary>
internal sealed class DrawingDocument
{
	#region fields
	/// <summary>
	/// Assigned once by the constructor. When it is anything other than IntegrityCheckLevel.None,
	/// every reader recomputes the CRC-16 before parsing and throws FileCorruptException on a
	/// mismatch. No other level is told apart here, so all non-None levels behave the same way.
	/// </summary>
	private IntegrityCheckLevel checkLevel;
	/// <summary>
	/// Used only by Process15 and Write15. The R18 and newer readers never assign it, so after
	/// those loads it keeps its default, and Write15 would write that default.
	/// </summary>
	private CompactInteger viewportEntityHeader;
	/// <summary>
	/// The initializers from here on are defaults, not just start values. For example, dimFxl stays
	/// 1 and dimJogAng stays 45 after an R15 or R18 load, because only Process21 and later read
	/// those two values from the data.
	/// </summary>
	private int dimAso = 1;
	private int dimSho = 1;
	private int plineGen;
	private int orthoMode;
	private int regenMode = 1;
	private int fillMode = 1;
	private int qTextMode;
	private int psLtScale = 1;
	private int limCheck;
	private int usrTimer = 1;
	private int skPoly;
	private int angDir;
	private int splFrame;
	private int mirrText;
	private int worldView = 1;
	private int tileMode = 1;
	private int pLimCheck;
	private int visRetain = 1;
	private int dispSilh;
	private int pEllipse;
	private int proxyGraphics = 1;
	private int treeDepth = 3020;
	private int lUnits = 2;
	private int luPrec = 4;
	private int aUnits;
	private int auPrec;
	private int attMode = 1;
	private int pdMode;
	private int userI1;
	private int userI2;
	private int userI3;
	private int userI4;
	private int userI5;
	private int splineSegs = 8;
	private int surfU = 6;
	private int surfV = 6;
	private int surfType = 6;
	private int surfTab1 = 6;
	private int surfTab2 = 6;
	private int splineType = 6;
	private int shadEdge = 3;
	private int shadeDif = 70;
	private int unitMode;
	private int maxActVp = 64;
	private int isolines = 4;
	private int cmlJust;
	private int textQlty = 50;
	/// <summary>
	/// Every version stores these doubles with DoubleTagged encoding, in this order, right after
	/// the block of compact integers. The sequence from ltScale to celtScale is identical in all
	/// five readers and all four writers.
	/// </summary>
	private double ltScale = 1d;
	private double textSize = 0.2;
	private double traceWid = 0.05;
	private double sketchInc = 0.1;
	private double filletRad;
	private double thickness;
	private double angBase;
	private double pdSize;
	private double plineWid;
	private double userR1;
	private double userR2;
	private double userR3;
	private double userR4;
	private double userR5;
	private double chamferA;
	private double chamferB;
	private double chamferC;
	private double chamferD;
	private double facetRes = 0.5;
	private double cmlScale = 1d;
	private double celtScale = 1d;
	/// <summary>
	/// R15 and R18 store this inline as a length-prefixed string in the main stream. R21 and later
	/// keep it in the separate string block, where it is read with ReadStringWide after four
	/// leading strings that are discarded.
	/// </summary>
	private string menuName = string.Empty;
	/// <summary>
	/// Each of the four timestamps holds a whole day count plus the time of day as a fraction.
	/// Readers add a milliseconds value divided by 8.64e7, the number of milliseconds in a day, to
	/// the day count. Writers split the value back with Math.Floor and multiply the remainder by
	/// 8.64e7.
	/// </summary>
	private double tdCreate;
	private double tdUpdate;
	private double tdInDwg;
	private double tdUsrTimer;
	/// <summary>
	/// InitializeColors gives every Color field a value before any reader runs. This matters
	/// because the R18 and later readers fill these fields through ReadFrom on the existing values
	/// and never assign new ones.
	/// </summary>
	private Color ceColor;
	/// <summary>
	/// Handle-like values. Each reader that covers one of them assigns a new CompactInteger and
	/// calls ReadValue on it. Every writer calls WriteValue on each one it emits, so each field
	/// must hold the value intended for output before a Write call.
	/// </summary>
	private CompactInteger handSeed;
	private CompactInteger cLayer;
	private CompactInteger textStyle;
	private CompactInteger celType;
	private CompactInteger cMaterial;
	private CompactInteger dimStyle;
	private CompactInteger cmlStyle;
	private double psVpScale;
	/// <summary>
	/// The fields with the p prefix form a complete second group of insertion point, extents,
	/// limits, elevation and UCS values. It is encoded exactly like the unprefixed group that
	/// follows, and in every version it comes first.
	/// </summary>
	private Point3d pInsBase;
	private Point3d pExtMin;
	private Point3d pExtMax;
	private Point2d pLimMin;
	private Point2d pLimMax;
	private double pElevation;
	private Point3d pUcsOrg;
	private Point3d pUcsXDir;
	private Point3d pUcsYDir;
	/// <summary>
	/// In R15 and R18 these three handles are read inline, between the direction vectors and the
	/// per-view origins. From R21 on they move to the handle stream, and only pUcsOrthoView stays
	/// in the main stream.
	/// </summary>
	private CompactInteger pUcsName;
	private CompactInteger pUcsOrthoRef;
	private CompactInteger pUcsBase;
	private int pUcsOrthoView;
	private Point3d pUcsOrgTop;
	private Point3d pUcsOrgBottom;
	private Point3d pUcsOrgLeft;
	private Point3d pUcsOrgRight;
	private Point3d pUcsOrgFront;
	private Point3d pUcsOrgBack;
	private Point3d insBase;
	private Point3d extMin;
	private Point3d extMax;
	private Point2d limMin;
	private Point2d limMax;
	private double elevation;
	private Point3d ucsOrg;
	private Point3d ucsXDir;
	private Point3d ucsYDir;
	private CompactInteger ucsName;
	private CompactInteger ucsOrthoRef;
	private CompactInteger ucsBase;
	private int ucsOrthoView;
	private Point3d ucsOrgTop;
	private Point3d ucsOrgBottom;
	private Point3d ucsOrgLeft;
	private Point3d ucsOrgRight;
	private Point3d ucsOrgFront;
	private Point3d ucsOrgBack;
	/// <summary>
	/// Both strings are inline and length-prefixed in R15 and R18. From R21 on they sit in the
	/// string block right after menuName and the optional ceColor names.
	/// </summary>
	private string dimPost = string.Empty;
	private string dimAPost = string.Empty;
	private double dimScale = 1d;
	private double dimAsz = 0.18;
	private double dimExo = 0.0625;
	private double dimDli = 0.38;
	private double dimExe = 0.18;
	private double dimRnd;
	private double dimDle;
	private double dimTp;
	private double dimTm;
	/// <summary>
	/// dimFxl and dimJogAng, together with dimTFill and dimTFillClr below, exist in the data only
	/// from R21 on. Write15 and Write18 leave them out entirely, so any change made to them is not
	/// carried into those two formats.
	/// </summary>
	private double dimFxl = 1d;
	private double dimJogAng = 45d;
	private int dimTFill;
	private Color dimTFillClr;
	private int dimTol;
	private int dimLim;
	private int dimTih = 1;
	private int dimToh = 1;
	private int dimSe1;
	private int dimSe2;
	private int dimTad;
	private int dimZin;
	private int dimAZin;
	private int dimArcSym;
	private double dimTxt = 0.18;
	private double dimCen = 0.09;
	private double dimTsz;
	private double dimAltF = 25.4;
	private double dimLFac = 1d;
	private double dimTvp;
	private double dimTFac = 1d;
	private double dimGap = 0.09;
	private double dimAltRnd;
	private int dimAlt;
	private int dimAltD = 2;
	private int dimTofl;
	private int dimSah;
	private int dimTix;
	private int dimSoxd;
	private Color dimClrD;
	private Color dimClrE;
	private Color dimClrT;
	private int dimADec;
	private int dimDec = 4;
	private int dimTDec = 4;
	private int dimAltU = 2;
	private int dimAltTD = 2;
	private int dimAUnit;
	private int dimFrac;
	private int dimLUnit = 2;
	private int dimDSep = 46;
	private int dimTMove;
	private int dimJust;
	private int dimSd1;
	private int dimSd2;
	private int dimTolJ = 1;
	private int dimTZin;
	private int dimAltZ;
	private int dimAltTZ;
	private int dimUpt;
	private int dimATFit = 3;
	private int dimFxlOn;
	/// <summary>
	/// dimTxtDirection, dimAltMzf, dimAltMzs, dimMzf and dimMzs are read only by Process24 and
	/// Process27 and written only by Write24. The two strings go in the string block, directly
	/// after the name data of the dimension colours.
	/// </summary>
	private int dimTxtDirection;
	private double dimAltMzf;
	private string dimAltMzs = string.Empty;
	private double dimMzf;
	private string dimMzs = string.Empty;
	/// <summary>
	/// Dimension handles. The first five are inline in R15 and R18 and sit in the handle stream
	/// from R21 on. dimLType, dimLTex1 and dimLTex2 exist only in the R21 and later handle stream.
	/// </summary>
	private CompactInteger dimTxSty;
	private CompactInteger dimLdrBlk;
	private CompactInteger dimBlk;
	private CompactInteger dimBlk1;
	private CompactInteger dimBlk2;
	private CompactInteger dimLType;
	private CompactInteger dimLTex1;
	private CompactInteger dimLTex2;
	private int dimLwd = -2;
	private int dimLwe = -2;
	/// <summary>
	/// The control and dictionary handles are read in a fixed order. R15 has
	/// viewportEntityHeaderControl between dimStyleControl and groupDictionary. R18 and later have
	/// no slot for it, so groupDictionary follows dimStyleControl directly.
	/// </summary>
	private CompactInteger blockControl;
	private CompactInteger layerControl;
	private CompactInteger styleControl;
	private CompactInteger lineTypeControl;
	private CompactInteger viewControl;
	private CompactInteger ucsControl;
	private CompactInteger vportControl;
	private CompactInteger appIdControl;
	private CompactInteger dimStyleControl;
	private CompactInteger viewportEntityHeaderControl;
	private CompactInteger groupDictionary;
	private CompactInteger mlineStyleDictionary;
	private CompactInteger namedObjectsDictionary;
	private int tStackAlign = 1;
	private int tStackSize = 70;
	private string hyperlinkBase = string.Empty;
	private string styleSheet = string.Empty;
	/// <summary>
	/// The layout, plot-settings and plot-styles dictionaries appear in every version.
	/// materialsDictionary and colorsDictionary appear from R18 on, and visualStyleDictionary only
	/// from R21 on.
	/// </summary>
	private CompactInteger layoutsDictionary;
	private CompactInteger plotSettingsDictionary;
	private CompactInteger plotStylesDictionary;
	private CompactInteger materialsDictionary;
	private CompactInteger colorsDictionary;
	private CompactInteger visualStyleDictionary;
	/// <summary>
	/// Raw packed word exactly as it was last read. The readers split it into celWeight, extNames,
	/// lwDisplay, oleStartup, endCaps, joinStyle, xEdit and pStyleMode. The writers rebuild the
	/// word from those fields, so this stored value is never written.
	/// </summary>
	private int flags;
	/// <summary>
	/// Only its low five bits survive a round trip. Readers take flags &amp; 31 and writers mask
	/// with 31 again, so a value above 31 loses its upper bits when written: 33 goes out as 1.
	/// </summary>
	private int celWeight = 29;
	private int extNames = 1;
	private int lwDisplay;
	private int oleStartup;
	private int endCaps;
	private int joinStyle;
	private int xEdit;
	private int pStyleMode;
	private int insUnits = 1;
	/// <summary>
	/// When this equals 3, one extra handle follows and is read into cPsnId. Every reader and every
	/// writer applies the same equality test, so any other value means no handle is stored.
	/// </summary>
	private int cePsnType;
	private CompactInteger cPsnId;
	private string fingerprintGuid = string.Empty;
	private string versionGuid = string.Empty;
	/// <summary>
	/// This run first appears in R18. Eight of the ten values (all except obscuredColor and
	/// intersectionColor) are single bytes; those two are compact small integers.
	/// </summary>
	private int sortEnts;
	private int indexCtl;
	private int hideText;
	private int xClipFrame;
	private int dimAssoc;
	private int haloGap;
	private int obscuredColor;
	private int intersectionColor;
	private int obscuredLType;
	private int intersectionDisplay;
	/// <summary>
	/// Inline length-prefixed string in R18. In the R21 and later string block it is the last plain
	/// string, read just before the optional interfereColor names.
	/// </summary>
	private string projectName = string.Empty;
	/// <summary>
	/// In R15 and R18 these five handles are the last values the reader consumes. From R21 on,
	/// interfereObjVs, interfereVpVs and dragVs follow them and close the handle stream.
	/// </summary>
	private CompactInteger paperSpaceBlockRecord;
	private CompactInteger modelSpaceBlockRecord;
	private CompactInteger byLayerLineType;
	private CompactInteger byBlockLineType;
	private CompactInteger continuousLineType;
	/// <summary>
	/// Everything from cameraDisplay to shadowPlaneLocation exists only from R21 on. Write15 and
	/// Write18 emit none of these values.
	/// </summary>
	private int cameraDisplay;
	private double stepsPerSec;
	private double stepSize;
	private double dwfPrecision;
	private double lensLength;
	private double cameraHeight;
	private int solidHist;
	private int showHist;
	private double psolWidth;
	private double psolHeight;
	private double loftAng1;
	private double loftAng2;
	private double loftMag1;
	private double loftMag2;
	private int loftParam;
	private int loftNormals;
	private double latitude;
	private double longitude;
	private double northDirection;
	private int timeZone;
	private int lightGlyphDisplay;
	private int tileModeLightSynch;
	private int dwfFrame;
	private int dgnFrame;
	/// <summary>
	/// Starts at colour index 0. From R21 on, its value is read from the main stream and its
	/// optional name data from the very end of the string block.
	/// </summary>
	private Color interfereColor;
	private CompactInteger interfereObjVs;
	private CompactInteger interfereVpVs;
	private CompactInteger dragVs;
	private int cShadow;
	private double shadowPlaneLocation;
	/// <summary>
	/// Only the two ModelSpace methods read or write this field. No reader or writer in this class
	/// serializes it.
	/// </summary>
	private ulong modelspace;

	/// <summary>
	/// Only the R15 path reads or writes the underlying field, so a value set here affects Write15
	/// alone.
	/// </summary>
	public CompactInteger ViewportEntityHeader
	{
		get { return viewportEntityHeader; }
		set { viewportEntityHeader = value; }
	}
	public int DimAso
	{
		get { return dimAso; }
		set { dimAso = value; }
	}
	public int DimSho
	{
		get { return dimSho; }
		set { dimSho = value; }
	}
	public int PlineGen
	{
		get { return plineGen; }
		set { plineGen = value; }
	}
	public int OrthoMode
	{
		get { return orthoMode; }
		set { orthoMode = value; }
	}
	public int RegenMode
	{
		get { return regenMode; }
		set { regenMode = value; }
	}
	public int FillMode
	{
		get { return fillMode; }
		set { fillMode = value; }
	}
	public int QTextMode
	{
		get { return qTextMode; }
		set { qTextMode = value; }
	}
	public int PsLtScale
	{
		get { return psLtScale; }
		set { psLtScale = value; }
	}
	public int LimCheck
	{
		get { return limCheck; }
		set { limCheck = value; }
	}
	public int UsrTimer
	{
		get { return usrTimer; }
		set { usrTimer = value; }
	}
	public int SkPoly
	{
		get { return skPoly; }
		set { skPoly = value; }
	}
	public int AngDir
	{
		get { return angDir; }
		set { angDir = value; }
	}
	public int SplFrame
	{
		get { return splFrame; }
		set { splFrame = value; }
	}
	public int MirrText
	{
		get { return mirrText; }
		set { mirrText = value; }
	}
	public int WorldView
	{
		get { return worldView; }
		set { worldView = value; }
	}
	public int TileMode
	{
		get { return tileMode; }
		set { tileMode = value; }
	}
	public int PLimCheck
	{
		get { return pLimCheck; }
		set { pLimCheck = value; }
	}
	public int VisRetain
	{
		get { return visRetain; }
		set { visRetain = value; }
	}
	public int DispSilh
	{
		get { return dispSilh; }
		set { dispSilh = value; }
	}
	public int PEllipse
	{
		get { return pEllipse; }
		set { pEllipse = value; }
	}
	public int ProxyGraphics
	{
		get { return proxyGraphics; }
		set { proxyGraphics = value; }
	}
	public int TreeDepth
	{
		get { return treeDepth; }
		set { treeDepth = value; }
	}
	public int LUnits
	{
		get { return lUnits; }
		set { lUnits = value; }
	}
	public int LUPrec
	{
		get { return luPrec; }
		set { luPrec = value; }
	}
	public int AUnits
	{
		get { return aUnits; }
		set { aUnits = value; }
	}
	public int AUPrec
	{
		get { return auPrec; }
		set { auPrec = value; }
	}
	public int AttMode
	{
		get { return attMode; }
		set { attMode = value; }
	}
	public int PdMode
	{
		get { return pdMode; }
		set { pdMode = value; }
	}
	public int UserI1
	{
		get { return userI1; }
		set { userI1 = value; }
	}
	public int UserI2
	{
		get { return userI2; }
		set { userI2 = value; }
	}
	public int UserI3
	{
		get { return userI3; }
		set { userI3 = value; }
	}
	public int UserI4
	{
		get { return userI4; }
		set { userI4 = value; }
	}
	public int UserI5
	{
		get { return userI5; }
		set { userI5 = value; }
	}
	public int SplineSegs
	{
		get { return splineSegs; }
		set { splineSegs = value; }
	}
	public int SurfU
	{
		get { return surfU; }
		set { surfU = value; }
	}
	public int SurfV
	{
		get { return surfV; }
		set { surfV = value; }
	}
	public int SurfType
	{
		get { return surfType; }
		set { surfType = value; }
	}
	public int SurfTab1
	{
		get { return surfTab1; }
		set { surfTab1 = value; }
	}
	public int SurfTab2
	{
		get { return surfTab2; }
		set { surfTab2 = value; }
	}
	public int SplineType
	{
		get { return splineType; }
		set { splineType = value; }
	}
	public int ShadEdge
	{
		get { return shadEdge; }
		set { shadEdge = value; }
	}
	public int ShadeDif
	{
		get { return shadeDif; }
		set { shadeDif = value; }
	}
	public int UnitMode
	{
		get { return unitMode; }
		set { unitMode = value; }
	}
	public int MaxActVp
	{
		get { return maxActVp; }
		set { maxActVp = value; }
	}
	public int Isolines
	{
		get { return isolines; }
		set { isolines = value; }
	}
	public int CmlJust
	{
		get { return cmlJust; }
		set { cmlJust = value; }
	}
	public int TextQlty
	{
		get { return textQlty; }
		set { textQlty = value; }
	}
	public double LtScale
	{
		get { return ltScale; }
		set { ltScale = value; }
	}
	public double TextSize
	{
		get { return textSize; }
		set { textSize = value; }
	}
	public double TraceWid
	{
		get { return traceWid; }
		set { traceWid = value; }
	}
	public double SketchInc
	{
		get { return sketchInc; }
		set { sketchInc = value; }
	}
	public double FilletRad
	{
		get { return filletRad; }
		set { filletRad = value; }
	}
	public double Thickness
	{
		get { return thickness; }
		set { thickness = value; }
	}
	public double AngBase
	{
		get { return angBase; }
		set { angBase = value; }
	}
	public double PDSize
	{
		get { return pdSize; }
		set { pdSize = value; }
	}
	public double PlineWid
	{
		get { return plineWid; }
		set { plineWid = value; }
	}
	public double UserR1
	{
		get { return userR1; }
		set { userR1 = value; }
	}
	public double UserR2
	{
		get { return userR2; }
		set { userR2 = value; }
	}
	public double UserR3
	{
		get { return userR3; }
		set { userR3 = value; }
	}
	public double UserR4
	{
		get { return userR4; }
		set { userR4 = value; }
	}
	public double UserR5
	{
		get { return userR5; }
		set { userR5 = value; }
	}
	public double ChamferA
	{
		get { return chamferA; }
		set { chamferA = value; }
	}
	public double ChamferB
	{
		get { return chamferB; }
		set { chamferB = value; }
	}
	public double ChamferC
	{
		get { return chamferC; }
		set { chamferC = value; }
	}
	public double ChamferD
	{
		get { return chamferD; }
		set { chamferD = value; }
	}
	public double FacetRes
	{
		get { return facetRes; }
		set { facetRes = value; }
	}
	public double CmlScale
	{
		get { return cmlScale; }
		set { cmlScale = value; }
	}
	public double CeltScale
	{
		get { return celtScale; }
		set { celtScale = value; }
	}
	public string MenuName
	{
		get { return menuName; }
		set { menuName = value; }
	}
	public double TDCreate
	{
		get { return tdCreate; }
		set { tdCreate = value; }
	}
	public double TDUpdate
	{
		get { return tdUpdate; }
		set { tdUpdate = value; }
	}
	public double TDInDwg
	{
		get { return tdInDwg; }
		set { tdInDwg = value; }
	}
	public double TDUsrTimer
	{
		get { return tdUsrTimer; }
		set { tdUsrTimer = value; }
	}
	public Color CEColor
	{
		get { return ceColor; }
		set { ceColor = value; }
	}
	public CompactInteger HandSeed
	{
		get { return handSeed; }
		set { handSeed = value; }
	}
	public CompactInteger CLayer
	{
		get { return cLayer; }
		set { cLayer = value; }
	}
	public CompactInteger TextStyle
	{
		get { return textStyle; }
		set { textStyle = value; }
	}
	public CompactInteger CELType
	{
		get { return celType; }
		set { celType = value; }
	}
	public CompactInteger CMaterial
	{
		get { return cMaterial; }
		set { cMaterial = value; }
	}
	public CompactInteger DimStyle
	{
		get { return dimStyle; }
		set { dimStyle = value; }
	}
	public CompactInteger CmlStyle
	{
		get { return cmlStyle; }
		set { cmlStyle = value; }
	}
	public double PsVpScale
	{
		get { return psVpScale; }
		set { psVpScale = value; }
	}
	public Point3d PInsBase
	{
		get { return pInsBase; }
		set { pInsBase = value; }
	}
	public Point3d PExtMin
	{
		get { return pExtMin; }
		set { pExtMin = value; }
	}
	public Point3d PExtMax
	{
		get { return pExtMax; }
		set { pExtMax = value; }
	}
	public Point2d PLimMin
	{
		get { return pLimMin; }
		set { pLimMin = value; }
	}
	public Point2d PLimMax
	{
		get { return pLimMax; }
		set { pLimMax = value; }
	}
	public double PElevation
	{
		get { return pElevation; }
		set { pElevation = value; }
	}
	public Point3d PUCSOrg
	{
		get { return pUcsOrg; }
		set { pUcsOrg = value; }
	}
	public Point3d PUCSXDir
	{
		get { return pUcsXDir; }
		set { pUcsXDir = value; }
	}
	public Point3d PUCSYDir
	{
		get { return pUcsYDir; }
		set { pUcsYDir = value; }
	}
	public CompactInteger PUCSName
	{
		get { return pUcsName; }
		set { pUcsName = value; }
	}
	public CompactInteger PUCSOrthoRef
	{
		get { return pUcsOrthoRef; }
		set { pUcsOrthoRef = value; }
	}
	public CompactInteger PUCSBase
	{
		get { return pUcsBase; }
		set { pUcsBase = value; }
	}
	public int PUCSOrthoView
	{
		get { return pUcsOrthoView; }
		set { pUcsOrthoView = value; }
	}
	public Point3d PUCSOrgTop
	{
		get { return pUcsOrgTop; }
		set { pUcsOrgTop = value; }
	}
	public Point3d PUCSOrgBottom
	{
		get { return pUcsOrgBottom; }
		set { pUcsOrgBottom = value; }
	}
	public Point3d PUCSOrgLeft
	{
		get { return pUcsOrgLeft; }
		set { pUcsOrgLeft = value; }
	}
	public Point3d PUCSOrgRight
	{
		get { return pUcsOrgRight; }
		set { pUcsOrgRight = value; }
	}
	public Point3d PUCSOrgFront
	{
		get { return pUcsOrgFront; }
		set { pUcsOrgFront = value; }
	}
	public Point3d PUCSOrgBack
	{
		get { return pUcsOrgBack; }
		set { pUcsOrgBack = value; }
	}
	public Point3d InsBase
	{
		get { return insBase; }
		set { insBase = value; }
	}
	public Point3d ExtMin
	{
		get { return extMin; }
		set { extMin = value; }
	}
	public Point3d ExtMax
	{
		get { return extMax; }
		set { extMax = value; }
	}
	public Point2d LimMin
	{
		get { return limMin; }
		set { limMin = value; }
	}
	public Point2d LimMax
	{
		get { return limMax; }
		set { limMax = value; }
	}
	public double Elevation
	{
		get { return elevation; }
		set { elevation = value; }
	}
	public Point3d UCSOrg
	{
		get { return ucsOrg; }
		set { ucsOrg = value; }
	}
	public Point3d UCSXDir
	{
		get { return ucsXDir; }
		set { ucsXDir = value; }
	}
	public Point3d UCSYDir
	{
		get { return ucsYDir; }
		set { ucsYDir = value; }
	}
	public CompactInteger UCSName
	{
		get { return ucsName; }
		set { ucsName = value; }
	}
	public CompactInteger UCSOrthoRef
	{
		get { return ucsOrthoRef; }
		set { ucsOrthoRef = value; }
	}
	public CompactInteger UCSBase
	{
		get { return ucsBase; }
		set { ucsBase = value; }
	}
	public int UCSOrthoView
	{
		get { return ucsOrthoView; }
		set { ucsOrthoView = value; }
	}
	public Point3d UCSOrgTop
	{
		get { return ucsOrgTop; }
		set { ucsOrgTop = value; }
	}
	public Point3d UCSOrgBottom
	{
		get { return ucsOrgBottom; }
		set { ucsOrgBottom = value; }
	}
	public Point3d UCSOrgLeft
	{
		get { return ucsOrgLeft; }
		set { ucsOrgLeft = value; }
	}
	public Point3d UCSOrgRight
	{
		get { return ucsOrgRight; }
		set { ucsOrgRight = value; }
	}
	public Point3d UCSOrgFront
	{
		get { return ucsOrgFront; }
		set { ucsOrgFront = value; }
	}
	public Point3d UCSOrgBack
	{
		get { return ucsOrgBack; }
		set { ucsOrgBack = value; }
	}
	public string DimPost
	{
		get { return dimPost; }
		set { dimPost = value; }
	}
	public string DimAPost
	{
		get { return dimAPost; }
		set { dimAPost = value; }
	}
	public double DimScale
	{
		get { return dimScale; }
		set { dimScale = value; }
	}
	public double DimASZ
	{
		get { return dimAsz; }
		set { dimAsz = value; }
	}
	public double DimEXO
	{
		get { return dimExo; }
		set { dimExo = value; }
	}
	public double DimDLI
	{
		get { return dimDli; }
		set { dimDli = value; }
	}
	public double DimExe
	{
		get { return dimExe; }
		set { dimExe = value; }
	}
	public double DimRND
	{
		get { return dimRnd; }
		set { dimRnd = value; }
	}
	public double DimDLE
	{
		get { return dimDle; }
		set { dimDle = value; }
	}
	public double DimTP
	{
		get { return dimTp; }
		set { dimTp = value; }
	}
	public double DimTM
	{
		get { return dimTm; }
		set { dimTm = value; }
	}
	public double DimFxl
	{
		get { return dimFxl; }
		set { dimFxl = value; }
	}
	public double DimJogAng
	{
		get { return dimJogAng; }
		set { dimJogAng = value; }
	}
	public int DimTFill
	{
		get { return dimTFill; }
		set { dimTFill = value; }
	}
	public Color DimTFillClr
	{
		get { return dimTFillClr; }
		set { dimTFillClr = value; }
	}
	public int DimTol
	{
		get { return dimTol; }
		set { dimTol = value; }
	}
	public int DimLim
	{
		get { return dimLim; }
		set { dimLim = value; }
	}
	public int DimTih
	{
		get { return dimTih; }
		set { dimTih = value; }
	}
	public int DimToh
	{
		get { return dimToh; }
		set { dimToh = value; }
	}
	public int DimSe1
	{
		get { return dimSe1; }
		set { dimSe1 = value; }
	}
	public int DimSe2
	{
		get { return dimSe2; }
		set { dimSe2 = value; }
	}
	public int DimTad
	{
		get { return dimTad; }
		set { dimTad = value; }
	}
	public int DimZin
	{
		get { return dimZin; }
		set { dimZin = value; }
	}
	public int DimAZin
	{
		get { return dimAZin; }
		set { dimAZin = value; }
	}
	public int DimArcSym
	{
		get { return dimArcSym; }
		set { dimArcSym = value; }
	}
	public double DimTXT
	{
		get { return dimTxt; }
		set { dimTxt = value; }
	}
	public double DimCEN
	{
		get { return dimCen; }
		set { dimCen = value; }
	}
	public double DimTsz
	{
		get { return dimTsz; }
		set { dimTsz = value; }
	}
	public double DimAltF
	{
		get { return dimAltF; }
		set { dimAltF = value; }
	}
	public double DimLFac
	{
		get { return dimLFac; }
		set { dimLFac = value; }
	}
	public double DimTvp
	{
		get { return dimTvp; }
		set { dimTvp = value; }
	}
	public double DimTFac
	{
		get { return dimTFac; }
		set { dimTFac = value; }
	}
	public double DimGap
	{
		get { return dimGap; }
		set { dimGap = value; }
	}
	public double DimAltRnd
	{
		get { return dimAltRnd; }
		set { dimAltRnd = value; }
	}
	public int DimAlt
	{
		get { return dimAlt; }
		set { dimAlt = value; }
	}
	public int DimAltD
	{
		get { return dimAltD; }
		set { dimAltD = value; }
	}
	public int DimTofl
	{
		get { return dimTofl; }
		set { dimTofl = value; }
	}
	public int DimSah
	{
		get { return dimSah; }
		set { dimSah = value; }
	}
	public int DimTix
	{
		get { return dimTix; }
		set { dimTix = value; }
	}
	public int DimSoxd
	{
		get { return dimSoxd; }
		set { dimSoxd = value; }
	}
	public Color DimClrD
	{
		get { return dimClrD; }
		set { dimClrD = value; }
	}
	public Color DimClrE
	{
		get { return dimClrE; }
		set { dimClrE = value; }
	}
	public Color DimClrT
	{
		get { return dimClrT; }
		set { dimClrT = value; }
	}
	public int DimADec
	{
		get { return dimADec; }
		set { dimADec = value; }
	}
	public int DimDec
	{
		get { return dimDec; }
		set { dimDec = value; }
	}
	public int DimTDec
	{
		get { return dimTDec; }
		set { dimTDec = value; }
	}
	public int DimAltU
	{
		get { return dimAltU; }
		set { dimAltU = value; }
	}
	public int DimAltTD
	{
		get { return dimAltTD; }
		set { dimAltTD = value; }
	}
	public int DimAUnit
	{
		get { return dimAUnit; }
		set { dimAUnit = value; }
	}
	public int DimFrac
	{
		get { return dimFrac; }
		set { dimFrac = value; }
	}
	public int DimLUnit
	{
		get { return dimLUnit; }
		set { dimLUnit = value; }
	}
	public int DimDSep
	{
		get { return dimDSep; }
		set { dimDSep = value; }
	}
	public int DimTMove
	{
		get { return dimTMove; }
		set { dimTMove = value; }
	}
	public int DimJust
	{
		get { return dimJust; }
		set { dimJust = value; }
	}
	public int DimSd1
	{
		get { return dimSd1; }
		set { dimSd1 = value; }
	}
	public int DimSd2
	{
		get { return dimSd2; }
		set { dimSd2 = value; }
	}
	public int DimTolJ
	{
		get { return dimTolJ; }
		set { dimTolJ = value; }
	}
	public int DimTZin
	{
		get { return dimTZin; }
		set { dimTZin = value; }
	}
	public int DimAltZ
	{
		get { return dimAltZ; }
		set { dimAltZ = value; }
	}
	public int DimAltTZ
	{
		get { return dimAltTZ; }
		set { dimAltTZ = value; }
	}
	public int DimUpt
	{
		get { return dimUpt; }
		set { dimUpt = value; }
	}
	public int DimATFit
	{
		get { return dimATFit; }
		set { dimATFit = value; }
	}
	public int DimFxlOn
	{
		get { return dimFxlOn; }
		set { dimFxlOn = value; }
	}
	public int DimTxtDirection
	{
		get { return dimTxtDirection; }
		set { dimTxtDirection = value; }
	}
	public double DimAltMzf
	{
		get { return dimAltMzf; }
		set { dimAltMzf = value; }
	}
	public string DimAltMzs
	{
		get { return dimAltMzs; }
		set { dimAltMzs = value; }
	}
	public double DimMzf
	{
		get { return dimMzf; }
		set { dimMzf = value; }
	}
	public string DimMzs
	{
		get { return dimMzs; }
		set { dimMzs = value; }
	}
	public CompactInteger DimTXSty
	{
		get { return dimTxSty; }
		set { dimTxSty = value; }
	}
	public CompactInteger DimLdrBlk
	{
		get { return dimLdrBlk; }
		set { dimLdrBlk = value; }
	}
	public CompactInteger DimBlk
	{
		get { return dimBlk; }
		set { dimBlk = value; }
	}
	public CompactInteger DimBlk1
	{
		get { return dimBlk1; }
		set { dimBlk1 = value; }
	}
	public CompactInteger DimBlk2
	{
		get { return dimBlk2; }
		set { dimBlk2 = value; }
	}
	public CompactInteger DimLType
	{
		get { return dimLType; }
		set { dimLType = value; }
	}
	public CompactInteger DimLTex1
	{
		get { return dimLTex1; }
		set { dimLTex1 = value; }
	}
	public CompactInteger DimLTex2
	{
		get { return dimLTex2; }
		set { dimLTex2 = value; }
	}
	public int DimLwd
	{
		get { return dimLwd; }
		set { dimLwd = value; }
	}
	public int DimLwe
	{
		get { return dimLwe; }
		set { dimLwe = value; }
	}
	public CompactInteger BlockControl
	{
		get { return blockControl; }
		set { blockControl = value; }
	}
	public CompactInteger LayerControl
	{
		get { return layerControl; }
		set { layerControl = value; }
	}
	public CompactInteger StyleControl
	{
		get { return styleControl; }
		set { styleControl = value; }
	}
	public CompactInteger LineTypeControl
	{
		get { return lineTypeControl; }
		set { lineTypeControl = value; }
	}
	public CompactInteger ViewControl
	{
		get { return viewControl; }
		set { viewControl = value; }
	}
	public CompactInteger UcsControl
	{
		get { return ucsControl; }
		set { ucsControl = value; }
	}
	public CompactInteger VportControl
	{
		get { return vportControl; }
		set { vportControl = value; }
	}
	public CompactInteger AppIdControl
	{
		get { return appIdControl; }
		set { appIdControl = value; }
	}
	public CompactInteger DimStyleControl
	{
		get { return dimStyleControl; }
		set { dimStyleControl = value; }
	}
	public CompactInteger ViewportEntityHeaderControl
	{
		get { return viewportEntityHeaderControl; }
		set { viewportEntityHeaderControl = value; }
	}
	public CompactInteger GroupDictionary
	{
		get { return groupDictionary; }
		set { groupDictionary = value; }
	}
	public CompactInteger MlineStyleDictionary
	{
		get { return mlineStyleDictionary; }
		set { mlineStyleDictionary = value; }
	}
	public CompactInteger NamedObjectsDictionary
	{
		get { return namedObjectsDictionary; }
		set { namedObjectsDictionary = value; }
	}
	public int TStackAlign
	{
		get { return tStackAlign; }
		set { tStackAlign = value; }
	}
	public int TStackSize
	{
		get { return tStackSize; }
		set { tStackSize = value; }
	}
	public string HyperlinkBase
	{
		get { return hyperlinkBase; }
		set { hyperlinkBase = value; }
	}
	public string StyleSheet
	{
		get { return styleSheet; }
		set { styleSheet = value; }
	}
	public CompactInteger LayoutsDictionary
	{
		get { return layoutsDictionary; }
		set { layoutsDictionary = value; }
	}
	public CompactInteger PlotSettingsDictionary
	{
		get { return plotSettingsDictionary; }
		set { plotSettingsDictionary = value; }
	}
	public CompactInteger PlotStylesDictionary
	{
		get { return plotStylesDictionary; }
		set { plotStylesDictionary = value; }
	}
	public CompactInteger MaterialsDictionary
	{
		get { return materialsDictionary; }
		set { materialsDictionary = value; }
	}
	public CompactInteger ColorsDictionary
	{
		get { return colorsDictionary; }
		set { colorsDictionary = value; }
	}
	public CompactInteger VisualStyleDictionary
	{
		get { return visualStyleDictionary; }
		set { visualStyleDictionary = value; }
	}
	/// <summary>
	/// Setting this does not change celWeight, extNames or any other decoded field, and no writer
	/// reads it. To change the output, set those individual properties instead.
	/// </summary>
	public int Flags
	{
		get { return flags; }
		set { flags = value; }
	}
	public int CELWeight
	{
		get { return celWeight; }
		set { celWeight = value; }
	}
	public int ExtNames
	{
		get { return extNames; }
		set { extNames = value; }
	}
	public int LWDisplay
	{
		get { return lwDisplay; }
		set { lwDisplay = value; }
	}
	public int OleStartup
	{
		get { return oleStartup; }
		set { oleStartup = value; }
	}
	public int EndCaps
	{
		get { return endCaps; }
		set { endCaps = value; }
	}
	public int JoinStyle
	{
		get { return joinStyle; }
		set { joinStyle = value; }
	}
	public int XEdit
	{
		get { return xEdit; }
		set { xEdit = value; }
	}
	public int PStyleMode
	{
		get { return pStyleMode; }
		set { pStyleMode = value; }
	}
	public int InsUnits
	{
		get { return insUnits; }
		set { insUnits = value; }
	}
	/// <summary>
	/// Setting this to 3 makes every writer also emit CPsnId. That value is filled by a reader only
	/// when the loaded type was 3, so it must be set explicitly when switching to 3.
	/// </summary>
	public int CEPsnType
	{
		get { return cePsnType; }
		set { cePsnType = value; }
	}
	public CompactInteger CPsnId
	{
		get { return cPsnId; }
		set { cPsnId = value; }
	}
	public string FingerprintGuid
	{
		get { return fingerprintGuid; }
		set { fingerprintGuid = value; }
	}
	public string VersionGuid
	{
		get { return versionGuid; }
		set { versionGuid = value; }
	}
	public int SortEnts
	{
		get { return sortEnts; }
		set { sortEnts = value; }
	}
	public int IndexCtl
	{
		get { return indexCtl; }
		set { indexCtl = value; }
	}
	public int HideText
	{
		get { return hideText; }
		set { hideText = value; }
	}
	public int XClipFrame
	{
		get { return xClipFrame; }
		set { xClipFrame = value; }
	}
	public int DimAssoc
	{
		get { return dimAssoc; }
		set { dimAssoc = value; }
	}
	public int HaloGap
	{
		get { return haloGap; }
		set { haloGap = value; }
	}
	public int ObscuredColor
	{
		get { return obscuredColor; }
		set { obscuredColor = value; }
	}
	public int IntersectionColor
	{
		get { return intersectionColor; }
		set { intersectionColor = value; }
	}
	public int ObscuredLType
	{
		get { return obscuredLType; }
		set { obscuredLType = value; }
	}
	public int IntersectionDisplay
	{
		get { return intersectionDisplay; }
		set { intersectionDisplay = value; }
	}
	public string ProjectName
	{
		get { return projectName; }
		set { projectName = value; }
	}
	public CompactInteger PaperSpaceBlockRecord
	{
		get { return paperSpaceBlockRecord; }
		set { paperSpaceBlockRecord = value; }
	}
	public CompactInteger ModelSpaceBlockRecord
	{
		get { return modelSpaceBlockRecord; }
		set { modelSpaceBlockRecord = value; }
	}
	public CompactInteger ByLayerLineType
	{
		get { return byLayerLineType; }
		set { byLayerLineType = value; }
	}
	public CompactInteger ByBlockLineType
	{
		get { return byBlockLineType; }
		set { byBlockLineType = value; }
	}
	public CompactInteger ContinuousLineType
	{
		get { return continuousLineType; }
		set { continuousLineType = value; }
	}
	public int CameraDisplay
	{
		get { return cameraDisplay; }
		set { cameraDisplay = value; }
	}
	public double StepsPerSec
	{
		get { return stepsPerSec; }
		set { stepsPerSec = value; }
	}
	public double StepSize
	{
		get { return stepSize; }
		set { stepSize = value; }
	}
	public double DwfPrecision
	{
		get { return dwfPrecision; }
		set { dwfPrecision = value; }
	}
	public double LensLength
	{
		get { return lensLength; }
		set { lensLength = value; }
	}
	public double CameraHeight
	{
		get { return cameraHeight; }
		set { cameraHeight = value; }
	}
	public int SolidHist
	{
		get { return solidHist; }
		set { solidHist = value; }
	}
	public int ShowHist
	{
		get { return showHist; }
		set { showHist = value; }
	}
	public double PsolWidth
	{
		get { return psolWidth; }
		set { psolWidth = value; }
	}
	public double PsolHeight
	{
		get { return psolHeight; }
		set { psolHeight = value; }
	}
	public double LoftAng1
	{
		get { return loftAng1; }
		set { loftAng1 = value; }
	}
	public double LoftAng2
	{
		get { return loftAng2; }
		set { loftAng2 = value; }
	}
	public double LoftMag1
	{
		get { return loftMag1; }
		set { loftMag1 = value; }
	}
	public double LoftMag2
	{
		get { return loftMag2; }
		set { loftMag2 = value; }
	}
	public int LoftParam
	{
		get { return loftParam; }
		set { loftParam = value; }
	}
	public int LoftNormals
	{
		get { return loftNormals; }
		set { loftNormals = value; }
	}
	public double Latitude
	{
		get { return latitude; }
		set { latitude = value; }
	}
	public double Longitude
	{
		get { return longitude; }
		set { longitude = value; }
	}
	public double NorthDirection
	{
		get { return northDirection; }
		set { northDirection = value; }
	}
	public int TimeZone
	{
		get { return timeZone; }
		set { timeZone = value; }
	}
	public int LightGlyphDisplay
	{
		get { return lightGlyphDisplay; }
		set { lightGlyphDisplay = value; }
	}
	public int TileModeLightSynch
	{
		get { return tileModeLightSynch; }
		set { tileModeLightSynch = value; }
	}
	public int DwfFrame
	{
		get { return dwfFrame; }
		set { dwfFrame = value; }
	}
	public int DgnFrame
	{
		get { return dgnFrame; }
		set { dgnFrame = value; }
	}
	public Color InterfereColor
	{
		get { return interfereColor; }
		set { interfereColor = value; }
	}
	public CompactInteger InterfereObjVs
	{
		get { return interfereObjVs; }
		set { interfereObjVs = value; }
	}
	public CompactInteger InterfereVpVs
	{
		get { return interfereVpVs; }
		set { interfereVpVs = value; }
	}
	public CompactInteger DragVs
	{
		get { return dragVs; }
		set { dragVs = value; }
	}
	public int CShadow
	{
		get { return cShadow; }
		set { cShadow = value; }
	}
	public double ShadowPlaneLocation
	{
		get { return shadowPlaneLocation; }
		set { shadowPlaneLocation = value; }
	}

	/// <summary>
	/// Stores a value that this class only holds for callers. None of the Write methods include it
	/// in the output.
	/// </summary>
	internal void ModelSpace(ulong value)
	{
		this.modelspace = value;
	}

	/// <summary>
	/// Returns the value passed to the setting overload, or 0 if that overload was never called.
	/// </summary>
	internal ulong ModelSpace()
	{
		return this.modelspace;
	}

	#endregion

	/// <summary>
	/// All parsing happens inside the constructor. A checksum mismatch or a failing read throws out
	/// of it, so the caller never receives a partly loaded instance.
	/// </summary>
	public DrawingDocument(byte[] data, FileVersion version, int maintenanceVersion, IntegrityCheckLevel checkLevel)
	{
		// Must be assigned before ProcessData runs, because each reader checks it at its very
		// start.
		this.checkLevel = checkLevel;
		// Must run before ProcessData. The R18 and later readers call ReadFrom on these colour
		// fields instead of assigning them. For a version that no reader handles, these initial
		// colours are the values the writers emit.
		InitializeColors();
		// maintenanceVersion is passed through but matters only to the R24 and R27 readers, where
		// values above 3 shift several offsets by four bytes.
		ProcessData(data, version, maintenanceVersion);
	}
	/// <summary>
	/// Gives every Color field a starting index: 256 for ceColor and dimTFillClr, 0 for the three
	/// dimension colours and interfereColor. Process15 later assigns new Color values, while the
	/// later readers overwrite these through ReadFrom.
	/// </summary>
	private void InitializeColors()
	{
		ceColor = new Color();
		ceColor.SetColorIndex(256);
		dimTFillClr = new Color();
		dimTFillClr.SetColorIndex(256);
		dimClrD = new Color();
		dimClrD.SetColorIndex(0);
		dimClrE = new Color();
		dimClrE.SetColorIndex(0);
		dimClrT = new Color();
		dimClrT.SetColorIndex(0);
		interfereColor = new Color();
		interfereColor.SetColorIndex(0);
	}
	/// <summary>
	/// Picks one reader by exact FileVersion match. Any other version falls through without
	/// parsing, which leaves every field at its initializer and every handle field unassigned.
	/// </summary>
	private void ProcessData(byte[] data, FileVersion version, int maintenanceVersion)
	{
		if (version == FileVersion.R15)
		{
			Process15(data);
		}
		else if (version == FileVersion.R18)
		{
			Process18(data);
		}
		else if (version == FileVersion.R21)
		{
			Process21(data);
		}
		else if (version == FileVersion.R24)
		{
			Process24(data, maintenanceVersion);
		}
		else if (version == FileVersion.R27)
		{
			Process27(data, maintenanceVersion);
		}
	}

	/// <summary>
	/// Reads the R15 layout. An optional CRC-16 check runs first on its own stream, then a second
	/// stream parses the whole block from offset zero in one pass, with numbers, length-prefixed
	/// strings and handles all inline in a fixed order.
	/// </summary>
	private void Process15(byte[] data)
	{
		BitStream bs1;
		int size;
		double afl, dividend;
		#region check Integrity
		// The check uses its own BitStream, so the parsing stream below starts fresh at the
		// beginning of data whether or not the check runs.
		if (this.checkLevel != IntegrityCheckLevel.None)
		{
			BitStream bs = new BitStream(data);
			// Steps over the leading block so that the next read is the size field. The checksum
			// range below starts at offset 16, just past that block.
			bs.ReadUniqueId();
			// curpos is the body length that follows the 4-byte size field. The writers store it
			// as body.Length - 4.
			int curpos = bs.ReadInt32();
			// Jumps over the body, so the next two bytes are the stored checksum.
			bs.SkipBytes(curpos);
			int checksum1 = bs.ReadUInt16();
			// CRC-16 with seed 0xc0c1 over curpos + 4 bytes from offset 16, that is the size field
			// plus the body. For curpos 496 this covers bytes 16 to 515, and the stored checksum
			// sits at bytes 516 and 517.
			Crc16Calculator maCrc = new Crc16Calculator(data, 16L, curpos + 4, 0xc0c1);
			int checksum2 = maCrc.ComputeSum();
			// Any difference, including a single flipped bit, aborts the load before a single
			// field is assigned.
			if (checksum1 != checksum2)
			{
				throw new FileCorruptException(StringLookup.GetString(-704704882));
			}
		}
		#endregion

		// Parsing restarts on a new stream at byte 0, independent of the check above.
		bs1 = new BitStream(data);
		bs1.ReadUniqueId();
		size = bs1.ReadInt32();
		// Four doubles, four strings and two small values come before the first stored setting.
		// They are read only to move the stream forward. The writers fill the same slots with
		// fixed values.
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadString();
		bs1.ReadString();
		bs1.ReadString();
		bs1.ReadString();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		// Only R15 has this slot. The later readers go straight from the two leading small values
		// to the flag bits.
		this.viewportEntityHeader = new CompactInteger();
		this.viewportEntityHeader.ReadValue(bs1);
		// Twenty one-bit settings in a fixed order, each stored in an int field. R18 and later
		// insert one extra bit after limCheck, so this sequence cannot be reused for other
		// versions without that bit.
		this.dimAso = bs1.ReadOneBit();
		this.dimSho = bs1.ReadOneBit();
		this.plineGen = bs1.ReadOneBit();
		this.orthoMode = bs1.ReadOneBit();
		this.regenMode = bs1.ReadOneBit();
		this.fillMode = bs1.ReadOneBit();
		this.qTextMode = bs1.ReadOneBit();
		this.psLtScale = bs1.ReadOneBit();
		this.limCheck = bs1.ReadOneBit();
		this.usrTimer = bs1.ReadOneBit();
		this.skPoly = bs1.ReadOneBit();
		this.angDir = bs1.ReadOneBit();
		this.splFrame = bs1.ReadOneBit();
		this.mirrText = bs1.ReadOneBit();
		this.worldView = bs1.ReadOneBit();
		this.tileMode = bs1.ReadOneBit();
		this.pLimCheck = bs1.ReadOneBit();
		this.visRetain = bs1.ReadOneBit();
		this.dispSilh = bs1.ReadOneBit();
		this.pEllipse = bs1.ReadOneBit();
		// Twenty-seven compact small integers in a fixed order. R18 and later insert three
		// SmallTagged values after pdMode and discard them.
		this.proxyGraphics = bs1.ReadCompactSmallInt();
		this.treeDepth = bs1.ReadCompactSmallInt();
		this.lUnits = bs1.ReadCompactSmallInt();
		this.luPrec = bs1.ReadCompactSmallInt();
		this.aUnits = bs1.ReadCompactSmallInt();
		this.auPrec = bs1.ReadCompactSmallInt();
		this.attMode = bs1.ReadCompactSmallInt();
		this.pdMode = bs1.ReadCompactSmallInt();
		this.userI1 = bs1.ReadCompactSmallInt();
		this.userI2 = bs1.ReadCompactSmallInt();
		this.userI3 = bs1.ReadCompactSmallInt();
		this.userI4 = bs1.ReadCompactSmallInt();
		this.userI5 = bs1.ReadCompactSmallInt();
		this.splineSegs = bs1.ReadCompactSmallInt();
		this.surfU = bs1.ReadCompactSmallInt();
		this.surfV = bs1.ReadCompactSmallInt();
		this.surfType = bs1.ReadCompactSmallInt();
		this.surfTab1 = bs1.ReadCompactSmallInt();
		this.surfTab2 = bs1.ReadCompactSmallInt();
		this.splineType = bs1.ReadCompactSmallInt();
		this.shadEdge = bs1.ReadCompactSmallInt();
		this.shadeDif = bs1.ReadCompactSmallInt();
		this.unitMode = bs1.ReadCompactSmallInt();
		this.maxActVp = bs1.ReadCompactSmallInt();
		this.isolines = bs1.ReadCompactSmallInt();
		this.cmlJust = bs1.ReadCompactSmallInt();
		this.textQlty = bs1.ReadCompactSmallInt();
		// Twenty-one DoubleTagged values from ltScale to celtScale. Their order is identical in
		// every reader and writer of this class.
		this.ltScale = bs1.ReadDoubleTagged();
		this.textSize = bs1.ReadDoubleTagged();
		this.traceWid = bs1.ReadDoubleTagged();
		this.sketchInc = bs1.ReadDoubleTagged();
		this.filletRad = bs1.ReadDoubleTagged();
		this.thickness = bs1.ReadDoubleTagged();
		this.angBase = bs1.ReadDoubleTagged();
		this.pdSize = bs1.ReadDoubleTagged();
		this.plineWid = bs1.ReadDoubleTagged();
		this.userR1 = bs1.ReadDoubleTagged();
		this.userR2 = bs1.ReadDoubleTagged();
		this.userR3 = bs1.ReadDoubleTagged();
		this.userR4 = bs1.ReadDoubleTagged();
		this.userR5 = bs1.ReadDoubleTagged();
		this.chamferA = bs1.ReadDoubleTagged();
		this.chamferB = bs1.ReadDoubleTagged();
		this.chamferC = bs1.ReadDoubleTagged();
		this.chamferD = bs1.ReadDoubleTagged();
		this.facetRes = bs1.ReadDoubleTagged();
		this.cmlScale = bs1.ReadDoubleTagged();
		this.celtScale = bs1.ReadDoubleTagged();
		// R15 reads menuName inline at this point. R21 and later defer it to the string block.
		this.menuName = bs1.ReadString();
		// Each timestamp is two SmallTagged values: whole days in afl, then milliseconds into the
		// day. Dividing by 8.64e7 turns the milliseconds into a fraction of a day, so afl 2459000
		// with 43,200,000 milliseconds gives 2459000.5.
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdCreate = afl + dividend;
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdUpdate = afl + dividend;
		// In R15, tdInDwg comes directly after tdUpdate. The later versions put three discarded
		// SmallTagged values between them.
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdInDwg = afl + dividend;
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdUsrTimer = afl + dividend;
		// R15 stores only a colour index, so a new Color receives that index and takes the place
		// of the one from InitializeColors. No name data is read in this version.
		this.ceColor = new Color();
		this.ceColor.SetColorIndex(bs1.ReadCompactSmallInt());
		// Handles are inline here. Each CompactInteger reads from bs1 at its exact position, so
		// inserting or dropping one shifts every value read after it.
		this.handSeed = new CompactInteger();
		this.handSeed.ReadValue(bs1);
		this.cLayer = new CompactInteger();
		this.cLayer.ReadValue(bs1);
		this.textStyle = new CompactInteger();
		this.textStyle.ReadValue(bs1);
		this.celType = new CompactInteger();
		this.celType.ReadValue(bs1);
		// R15 has no cMaterial slot between celType and dimStyle, so cMaterial keeps its default
		// after this reader.
		this.dimStyle = new CompactInteger();
		this.dimStyle.ReadValue(bs1);
		this.cmlStyle = new CompactInteger();
		this.cmlStyle.ReadValue(bs1);
		this.psVpScale = bs1.ReadDoubleTagged();
		this.pInsBase = bs1.ReadPoint3dDouble();
		this.pExtMin = bs1.ReadPoint3dDouble();
		this.pExtMax = bs1.ReadPoint3dDouble();
		this.pLimMin = bs1.ReadPoint2dRaw();
		this.pLimMax = bs1.ReadPoint2dRaw();
		this.pElevation = bs1.ReadDoubleTagged();
		this.pUcsOrg = bs1.ReadPoint3dDouble();
		this.pUcsXDir = bs1.ReadPoint3dDouble();
		this.pUcsYDir = bs1.ReadPoint3dDouble();
		this.pUcsName = new CompactInteger();
		this.pUcsName.ReadValue(bs1);
		this.pUcsOrthoRef = new CompactInteger();
		this.pUcsOrthoRef.ReadValue(bs1);
		// pUcsOrthoView sits between the orthographic reference handle and the base handle. The
		// unprefixed group below repeats this same pattern.
		this.pUcsOrthoView = bs1.ReadCompactSmallInt();
		this.pUcsBase = new CompactInteger();
		this.pUcsBase.ReadValue(bs1);
		this.pUcsOrgTop = bs1.ReadPoint3dDouble();
		this.pUcsOrgBottom = bs1.ReadPoint3dDouble();
		this.pUcsOrgLeft = bs1.ReadPoint3dDouble();
		this.pUcsOrgRight = bs1.ReadPoint3dDouble();
		this.pUcsOrgFront = bs1.ReadPoint3dDouble();
		this.pUcsOrgBack = bs1.ReadPoint3dDouble();
		// The unprefixed group has exactly the same layout as the prefixed one above it.
		this.insBase = bs1.ReadPoint3dDouble();
		this.extMin = bs1.ReadPoint3dDouble();
		this.extMax = bs1.ReadPoint3dDouble();
		this.limMin = bs1.ReadPoint2dRaw();
		this.limMax = bs1.ReadPoint2dRaw();
		this.elevation = bs1.ReadDoubleTagged();
		this.ucsOrg = bs1.ReadPoint3dDouble();
		this.ucsXDir = bs1.ReadPoint3dDouble();
		this.ucsYDir = bs1.ReadPoint3dDouble();
		this.ucsName = new CompactInteger();
		this.ucsName.ReadValue(bs1);
		this.ucsOrthoRef = new CompactInteger();
		this.ucsOrthoRef.ReadValue(bs1);
		this.ucsOrthoView = bs1.ReadCompactSmallInt();
		this.ucsBase = new CompactInteger();
		this.ucsBase.ReadValue(bs1);
		this.ucsOrgTop = bs1.ReadPoint3dDouble();
		this.ucsOrgBottom = bs1.ReadPoint3dDouble();
		this.ucsOrgLeft = bs1.ReadPoint3dDouble();
		this.ucsOrgRight = bs1.ReadPoint3dDouble();
		this.ucsOrgFront = bs1.ReadPoint3dDouble();
		this.ucsOrgBack = bs1.ReadPoint3dDouble();
		// Inline length-prefixed strings here. From R21 on, both move to the string block.
		this.dimPost = bs1.ReadString();
		this.dimAPost = bs1.ReadString();
		this.dimScale = bs1.ReadDoubleTagged();
		this.dimAsz = bs1.ReadDoubleTagged();
		this.dimExo = bs1.ReadDoubleTagged();
		this.dimDli = bs1.ReadDoubleTagged();
		this.dimExe = bs1.ReadDoubleTagged();
		this.dimRnd = bs1.ReadDoubleTagged();
		this.dimDle = bs1.ReadDoubleTagged();
		this.dimTp = bs1.ReadDoubleTagged();
		this.dimTm = bs1.ReadDoubleTagged();
		// Six one-bit dimension settings, then three compact integers. R21 and later insert
		// dimArcSym after dimAZin.
		this.dimTol = bs1.ReadOneBit();
		this.dimLim = bs1.ReadOneBit();
		this.dimTih = bs1.ReadOneBit();
		this.dimToh = bs1.ReadOneBit();
		this.dimSe1 = bs1.ReadOneBit();
		this.dimSe2 = bs1.ReadOneBit();
		this.dimTad = bs1.ReadCompactSmallInt();
		this.dimZin = bs1.ReadCompactSmallInt();
		this.dimAZin = bs1.ReadCompactSmallInt();
		this.dimTxt = bs1.ReadDoubleTagged();
		this.dimCen = bs1.ReadDoubleTagged();
		this.dimTsz = bs1.ReadDoubleTagged();
		this.dimAltF = bs1.ReadDoubleTagged();
		this.dimLFac = bs1.ReadDoubleTagged();
		this.dimTvp = bs1.ReadDoubleTagged();
		this.dimTFac = bs1.ReadDoubleTagged();
		this.dimGap = bs1.ReadDoubleTagged();
		this.dimAltRnd = bs1.ReadDoubleTagged();
		this.dimAlt = bs1.ReadOneBit();
		this.dimAltD = bs1.ReadCompactSmallInt();
		this.dimTofl = bs1.ReadOneBit();
		this.dimSah = bs1.ReadOneBit();
		this.dimTix = bs1.ReadOneBit();
		this.dimSoxd = bs1.ReadOneBit();
		// The three dimension colours are plain indices in R15, each stored in a new Color value.
		this.dimClrD = new Color();
		this.dimClrD.SetColorIndex(bs1.ReadCompactSmallInt());
		this.dimClrE = new Color();
		this.dimClrE.SetColorIndex(bs1.ReadCompactSmallInt());
		this.dimClrT = new Color();
		this.dimClrT.SetColorIndex(bs1.ReadCompactSmallInt());
		this.dimADec = bs1.ReadCompactSmallInt();
		this.dimDec = bs1.ReadCompactSmallInt();
		this.dimTDec = bs1.ReadCompactSmallInt();
		this.dimAltU = bs1.ReadCompactSmallInt();
		this.dimAltTD = bs1.ReadCompactSmallInt();
		this.dimAUnit = bs1.ReadCompactSmallInt();
		this.dimFrac = bs1.ReadCompactSmallInt();
		this.dimLUnit = bs1.ReadCompactSmallInt();
		this.dimDSep = bs1.ReadCompactSmallInt();
		this.dimTMove = bs1.ReadCompactSmallInt();
		this.dimJust = bs1.ReadCompactSmallInt();
		this.dimSd1 = bs1.ReadOneBit();
		this.dimSd2 = bs1.ReadOneBit();
		this.dimTolJ = bs1.ReadCompactSmallInt();
		this.dimTZin = bs1.ReadCompactSmallInt();
		this.dimAltZ = bs1.ReadCompactSmallInt();
		this.dimAltTZ = bs1.ReadCompactSmallInt();
		this.dimUpt = bs1.ReadOneBit();
		this.dimATFit = bs1.ReadCompactSmallInt();
		// Five inline dimension handles. dimLType, dimLTex1 and dimLTex2 have no R15 slot.
		this.dimTxSty = new CompactInteger();
		this.dimTxSty.ReadValue(bs1);
		this.dimLdrBlk = new CompactInteger();
		this.dimLdrBlk.ReadValue(bs1);
		this.dimBlk = new CompactInteger();
		this.dimBlk.ReadValue(bs1);
		this.dimBlk1 = new CompactInteger();
		this.dimBlk1.ReadValue(bs1);
		this.dimBlk2 = new CompactInteger();
		this.dimBlk2.ReadValue(bs1);
		this.dimLwd = bs1.ReadCompactSmallInt();
		this.dimLwe = bs1.ReadCompactSmallInt();
		// R15 includes viewportEntityHeaderControl after dimStyleControl. Dropping or moving it
		// would shift every handle read after it.
		this.blockControl = new CompactInteger();
		this.blockControl.ReadValue(bs1);
		this.layerControl = new CompactInteger();
		this.layerControl.ReadValue(bs1);
		this.styleControl = new CompactInteger();
		this.styleControl.ReadValue(bs1);
		this.lineTypeControl = new CompactInteger();
		this.lineTypeControl.ReadValue(bs1);
		this.viewControl = new CompactInteger();
		this.viewControl.ReadValue(bs1);
		this.ucsControl = new CompactInteger();
		this.ucsControl.ReadValue(bs1);
		this.vportControl = new CompactInteger();
		this.vportControl.ReadValue(bs1);
		this.appIdControl = new CompactInteger();
		this.appIdControl.ReadValue(bs1);
		this.dimStyleControl = new CompactInteger();
		this.dimStyleControl.ReadValue(bs1);
		this.viewportEntityHeaderControl = new CompactInteger();
		this.viewportEntityHeaderControl.ReadValue(bs1);
		this.groupDictionary = new CompactInteger();
		this.groupDictionary.ReadValue(bs1);
		this.mlineStyleDictionary = new CompactInteger();
		this.mlineStyleDictionary.ReadValue(bs1);
		this.namedObjectsDictionary = new CompactInteger();
		this.namedObjectsDictionary.ReadValue(bs1);
		this.tStackAlign = bs1.ReadCompactSmallInt();
		this.tStackSize = bs1.ReadCompactSmallInt();
		this.hyperlinkBase = bs1.ReadString();
		this.styleSheet = bs1.ReadString();
		// R15 ends its dictionary list at plotStylesDictionary. The materials, colors and
		// visual-style dictionaries have no slot here.
		this.layoutsDictionary = new CompactInteger();
		this.layoutsDictionary.ReadValue(bs1);
		this.plotSettingsDictionary = new CompactInteger();
		this.plotSettingsDictionary.ReadValue(bs1);
		this.plotStylesDictionary = new CompactInteger();
		this.plotStylesDictionary.ReadValue(bs1);
		// One SmallTagged value packs eight settings: bits 0 to 4 hold celWeight, bits 5 and 6
		// endCaps, bits 7 and 8 joinStyle. The single bits 0x200, 0x400, 0x800, 0x2000 and 0x4000
		// hold lwDisplay, xEdit, extNames, pStyleMode and oleStartup.
		this.flags = bs1.ReadSmallTagged();
		// Example: flags 0x865 gives celWeight 5, endCaps 3, joinStyle 0, extNames 1, lwDisplay 1,
		// xEdit 1, oleStartup 0 and pStyleMode 0.
		this.celWeight = this.flags & 31;
		this.extNames = (this.flags & 0x800) == 0 ? 0 : 1;
		// lwDisplay and xEdit are inverted: a clear bit means 1. For that reason the writers set
		// 0x200 or 0x400 only when the field is 0.
		this.lwDisplay = (this.flags & 0x200) == 0 ? 1 : 0;
		this.oleStartup = (this.flags & 0x4000) == 0 ? 0 : 1;
		// Masking and shifting yields 0 to 3. joinStyle is taken the same way from bits 7 and 8.
		this.endCaps = (this.flags & 0x60) >> 5;
		this.joinStyle = (this.flags & 0x180) >> 7;
		this.xEdit = (this.flags & 0x400) == 0 ? 1 : 0;
		this.pStyleMode = (this.flags & 0x2000) == 0 ? 0 : 1;
		this.insUnits = bs1.ReadCompactSmallInt();
		this.cePsnType = bs1.ReadCompactSmallInt();
		// The handle is present only when the type read just before equals 3.
		if (3 == this.cePsnType)
		{
			this.cPsnId = new CompactInteger();
			this.cPsnId.ReadValue(bs1);
		}
		// Both strings are inline and length-prefixed. They are kept as plain text and not parsed
		// here.
		this.fingerprintGuid = bs1.ReadString();
		this.versionGuid = bs1.ReadString();
		// These five handles are the last values Process15 reads, even though Write15 appends four
		// more values after them.
		this.paperSpaceBlockRecord = new CompactInteger();
		this.paperSpaceBlockRecord.ReadValue(bs1);
		this.modelSpaceBlockRecord = new CompactInteger();
		this.modelSpaceBlockRecord.ReadValue(bs1);
		this.byLayerLineType = new CompactInteger();
		this.byLayerLineType.ReadValue(bs1);
		this.byBlockLineType = new CompactInteger();
		this.byBlockLineType.ReadValue(bs1);
		this.continuousLineType = new CompactInteger();
		this.continuousLineType.ReadValue(bs1);
	}

	/// <summary>
	/// Builds a complete R15 block from the current fields. The body is written with a 4-byte size
	/// placeholder. After the body length is known, the size is patched in and a CRC-16 is computed
	/// over the patched body. The result is then wrapped between 16 fixed leading bytes and the
	/// checksum plus 16 fixed trailing bytes. Every value between is written in the order Process15
	/// reads it.
	/// </summary>
	public byte[] Write15()
	{
		// The body stream starts at the size field. The leading bytes are added only when the
		// final array is assembled.
		BitStream bs = new BitStream();
		bs.StartWriting();
		// Placeholder for the byte size. It is overwritten at body bytes 0 to 3 once FinishWriting
		// has returned the body.
		bs.WriteInt32(0);
		// Fixed values fill the leading slots that Process15 reads and discards. The stored
		// settings start with viewportEntityHeader.
		bs.WriteDoubleTagged(4.1214856408E+11);
		bs.WriteDoubleTagged(1.0);
		bs.WriteDoubleTagged(1.0);
		bs.WriteDoubleTagged(1.0);
		// The first of the four leading strings is a fixed text from StringLookup. The other three
		// are empty.
		bs.WriteLengthPrefixedString(StringLookup.GetString(-704704917));
		bs.WriteLengthPrefixedString(string.Empty);
		bs.WriteLengthPrefixedString(string.Empty);
		bs.WriteLengthPrefixedString(string.Empty);
		bs.WriteSmallTagged(24);
		bs.WriteSmallTagged(0);
		// Uses the field that only Process15 assigns. After loading any other version, this writes
		// that field's default.
		this.viewportEntityHeader.WriteValue(bs);
		bs.WriteOneBit(dimAso);
		bs.WriteOneBit(dimSho);
		bs.WriteOneBit(plineGen);
		bs.WriteOneBit(orthoMode);
		bs.WriteOneBit(regenMode);
		bs.WriteOneBit(fillMode);
		bs.WriteOneBit(qTextMode);
		bs.WriteOneBit(psLtScale);
		bs.WriteOneBit(limCheck);
		bs.WriteOneBit(usrTimer);
		bs.WriteOneBit(skPoly);
		bs.WriteOneBit(angDir);
		bs.WriteOneBit(splFrame);
		bs.WriteOneBit(mirrText);
		bs.WriteOneBit(worldView);
		bs.WriteOneBit(tileMode);
		bs.WriteOneBit(pLimCheck);
		bs.WriteOneBit(visRetain);
		bs.WriteOneBit(dispSilh);
		bs.WriteOneBit(pEllipse);
		bs.WriteCompactSmallInt(proxyGraphics);
		bs.WriteCompactSmallInt(treeDepth);
		bs.WriteCompactSmallInt(lUnits);
		bs.WriteCompactSmallInt(luPrec);
		bs.WriteCompactSmallInt(aUnits);
		bs.WriteCompactSmallInt(auPrec);
		bs.WriteCompactSmallInt(attMode);
		bs.WriteCompactSmallInt(pdMode);
		bs.WriteCompactSmallInt(userI1);
		bs.WriteCompactSmallInt(userI2);
		bs.WriteCompactSmallInt(userI3);
		bs.WriteCompactSmallInt(userI4);
		bs.WriteCompactSmallInt(userI5);
		bs.WriteCompactSmallInt(splineSegs);
		bs.WriteCompactSmallInt(surfU);
		bs.WriteCompactSmallInt(surfV);
		bs.WriteCompactSmallInt(surfType);
		bs.WriteCompactSmallInt(surfTab1);
		bs.WriteCompactSmallInt(surfTab2);
		bs.WriteCompactSmallInt(splineType);
		bs.WriteCompactSmallInt(shadEdge);
		bs.WriteCompactSmallInt(shadeDif);
		bs.WriteCompactSmallInt(unitMode);
		bs.WriteCompactSmallInt(maxActVp);
		bs.WriteCompactSmallInt(isolines);
		bs.WriteCompactSmallInt(cmlJust);
		bs.WriteCompactSmallInt(textQlty);
		bs.WriteDoubleTagged(ltScale);
		bs.WriteDoubleTagged(textSize);
		bs.WriteDoubleTagged(traceWid);
		bs.WriteDoubleTagged(sketchInc);
		bs.WriteDoubleTagged(filletRad);
		bs.WriteDoubleTagged(thickness);
		bs.WriteDoubleTagged(angBase);
		bs.WriteDoubleTagged(pdSize);
		bs.WriteDoubleTagged(plineWid);
		bs.WriteDoubleTagged(userR1);
		bs.WriteDoubleTagged(userR2);
		bs.WriteDoubleTagged(userR3);
		bs.WriteDoubleTagged(userR4);
		bs.WriteDoubleTagged(userR5);
		bs.WriteDoubleTagged(chamferA);
		bs.WriteDoubleTagged(chamferB);
		bs.WriteDoubleTagged(chamferC);
		bs.WriteDoubleTagged(chamferD);
		bs.WriteDoubleTagged(facetRes);
		bs.WriteDoubleTagged(cmlScale);
		bs.WriteDoubleTagged(celtScale);
		// Written length-prefixed at the same position where Process15 reads it inline.
		bs.WriteLengthPrefixedString(menuName);

		// Splits each timestamp back into whole days and milliseconds. For example, 2459000.75
		// gives integerPart 2459000 and fractionPart 0.75 * 8.64e7 = 64,800,000. The (int) cast
		// truncates, so a fraction that lands a hair below a whole millisecond in floating point
		// is written one millisecond lower.
		double integerPart = Math.Floor(tdCreate);
		double fractionPart = tdCreate - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		// integerPart must fit in int, because the cast keeps its value only within that range.
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		integerPart = Math.Floor(tdUpdate);
		fractionPart = tdUpdate - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		integerPart = Math.Floor(tdInDwg);
		fractionPart = tdInDwg - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		integerPart = Math.Floor(tdUsrTimer);
		fractionPart = tdUsrTimer - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		// R15 stores only the colour index, so any name data on ceColor is not written.
		bs.WriteCompactSmallInt(ceColor.ColorIndex);
		// Handles are written inline in the same order Process15 reads them, starting with
		// handSeed and cLayer.
		this.handSeed.WriteValue(bs);
		this.cLayer.WriteValue(bs);
		this.textStyle.WriteValue(bs);
		this.celType.WriteValue(bs);
		this.dimStyle.WriteValue(bs);
		this.cmlStyle.WriteValue(bs);
		bs.WriteDoubleTagged(psVpScale);
		bs.WritePoint3dDouble(pInsBase);
		bs.WritePoint3dDouble(pExtMin);
		bs.WritePoint3dDouble(pExtMax);
		bs.WritePoint2dRaw(pLimMin);
		bs.WritePoint2dRaw(pLimMax);
		bs.WriteDoubleTagged(pElevation);
		bs.WritePoint3dDouble(pUcsOrg);
		bs.WritePoint3dDouble(pUcsXDir);
		bs.WritePoint3dDouble(pUcsYDir);
		this.pUcsName.WriteValue(bs);
		this.pUcsOrthoRef.WriteValue(bs);
		bs.WriteCompactSmallInt(pUcsOrthoView);
		this.pUcsBase.WriteValue(bs);
		bs.WritePoint3dDouble(pUcsOrgTop);
		bs.WritePoint3dDouble(pUcsOrgBottom);
		bs.WritePoint3dDouble(pUcsOrgLeft);
		bs.WritePoint3dDouble(pUcsOrgRight);
		bs.WritePoint3dDouble(pUcsOrgFront);
		bs.WritePoint3dDouble(pUcsOrgBack);
		bs.WritePoint3dDouble(insBase);
		bs.WritePoint3dDouble(extMin);
		bs.WritePoint3dDouble(extMax);
		bs.WritePoint2dRaw(limMin);
		bs.WritePoint2dRaw(limMax);
		bs.WriteDoubleTagged(elevation);
		bs.WritePoint3dDouble(ucsOrg);
		bs.WritePoint3dDouble(ucsXDir);
		bs.WritePoint3dDouble(ucsYDir);
		this.ucsName.WriteValue(bs);
		this.ucsOrthoRef.WriteValue(bs);
		bs.WriteCompactSmallInt(ucsOrthoView);
		this.ucsBase.WriteValue(bs);
		bs.WritePoint3dDouble(ucsOrgTop);
		bs.WritePoint3dDouble(ucsOrgBottom);
		bs.WritePoint3dDouble(ucsOrgLeft);
		bs.WritePoint3dDouble(ucsOrgRight);
		bs.WritePoint3dDouble(ucsOrgFront);
		bs.WritePoint3dDouble(ucsOrgBack);
		bs.WriteLengthPrefixedString(dimPost);
		bs.WriteLengthPrefixedString(dimAPost);
		bs.WriteDoubleTagged(dimScale);
		bs.WriteDoubleTagged(dimAsz);
		bs.WriteDoubleTagged(dimExo);
		bs.WriteDoubleTagged(dimDli);
		bs.WriteDoubleTagged(dimExe);
		bs.WriteDoubleTagged(dimRnd);
		bs.WriteDoubleTagged(dimDle);
		bs.WriteDoubleTagged(dimTp);
		bs.WriteDoubleTagged(dimTm);
		bs.WriteOneBit(dimTol);
		bs.WriteOneBit(dimLim);
		bs.WriteOneBit(dimTih);
		bs.WriteOneBit(dimToh);
		bs.WriteOneBit(dimSe1);
		bs.WriteOneBit(dimSe2);
		bs.WriteCompactSmallInt(dimTad);
		bs.WriteCompactSmallInt(dimZin);
		bs.WriteCompactSmallInt(dimAZin);
		bs.WriteDoubleTagged(dimTxt);
		bs.WriteDoubleTagged(dimCen);
		bs.WriteDoubleTagged(dimTsz);
		bs.WriteDoubleTagged(dimAltF);
		bs.WriteDoubleTagged(dimLFac);
		bs.WriteDoubleTagged(dimTvp);
		bs.WriteDoubleTagged(dimTFac);
		bs.WriteDoubleTagged(dimGap);
		bs.WriteDoubleTagged(dimAltRnd);
		bs.WriteOneBit(dimAlt);
		bs.WriteCompactSmallInt(dimAltD);
		bs.WriteOneBit(dimTofl);
		bs.WriteOneBit(dimSah);
		bs.WriteOneBit(dimTix);
		bs.WriteOneBit(dimSoxd);
		// The dimension colours are written as bare indices, mirroring the R15 reader.
		bs.WriteCompactSmallInt(dimClrD.ColorIndex);
		bs.WriteCompactSmallInt(dimClrE.ColorIndex);
		bs.WriteCompactSmallInt(dimClrT.ColorIndex);
		bs.WriteCompactSmallInt(dimADec);
		bs.WriteCompactSmallInt(dimDec);
		bs.WriteCompactSmallInt(dimTDec);
		bs.WriteCompactSmallInt(dimAltU);
		bs.WriteCompactSmallInt(dimAltTD);
		bs.WriteCompactSmallInt(dimAUnit);
		bs.WriteCompactSmallInt(dimFrac);
		bs.WriteCompactSmallInt(dimLUnit);
		bs.WriteCompactSmallInt(dimDSep);
		bs.WriteCompactSmallInt(dimTMove);
		bs.WriteCompactSmallInt(dimJust);
		bs.WriteOneBit(dimSd1);
		bs.WriteOneBit(dimSd2);
		bs.WriteCompactSmallInt(dimTolJ);
		bs.WriteCompactSmallInt(dimTZin);
		bs.WriteCompactSmallInt(dimAltZ);
		bs.WriteCompactSmallInt(dimAltTZ);
		bs.WriteOneBit(dimUpt);
		bs.WriteCompactSmallInt(dimATFit);
		this.dimTxSty.WriteValue(bs);
		this.dimLdrBlk.WriteValue(bs);
		this.dimBlk.WriteValue(bs);
		this.dimBlk1.WriteValue(bs);
		this.dimBlk2.WriteValue(bs);
		bs.WriteCompactSmallInt(dimLwd);
		bs.WriteCompactSmallInt(dimLwe);
		this.blockControl.WriteValue(bs);
		this.layerControl.WriteValue(bs);
		this.styleControl.WriteValue(bs);
		this.lineTypeControl.WriteValue(bs);
		this.viewControl.WriteValue(bs);
		this.ucsControl.WriteValue(bs);
		this.vportControl.WriteValue(bs);
		this.appIdControl.WriteValue(bs);
		this.dimStyleControl.WriteValue(bs);
		this.viewportEntityHeaderControl.WriteValue(bs);
		this.groupDictionary.WriteValue(bs);
		this.mlineStyleDictionary.WriteValue(bs);
		this.namedObjectsDictionary.WriteValue(bs);
		bs.WriteCompactSmallInt(tStackAlign);
		bs.WriteCompactSmallInt(tStackSize);
		bs.WriteLengthPrefixedString(hyperlinkBase);
		bs.WriteLengthPrefixedString(styleSheet);
		this.layoutsDictionary.WriteValue(bs);
		this.plotSettingsDictionary.WriteValue(bs);
		this.plotStylesDictionary.WriteValue(bs);
		// Rebuilds the packed word from the decoded fields, not from Flags. Example: celWeight 5,
		// extNames 1, lwDisplay 1, endCaps 3, joinStyle 0, xEdit 1, oleStartup 0 and pStyleMode 0
		// give 5 | 0x800 | 0x60 = 0x865. Process15 decodes that value back into the same fields.
		int flagsBits = 0;
		flagsBits |= celWeight & 31;
		// Only the exact value 1 sets the extNames, oleStartup and pStyleMode bits, and only the
		// exact value 0 sets the inverted lwDisplay and xEdit bits. Any other number is written
		// like 0 for the first three and like 1 for the inverted pair.
		if (extNames == 1) flagsBits |= 0x00000800;
		if (lwDisplay == 0) flagsBits |= 0x00000200;
		if (oleStartup == 1) flagsBits |= 0x00004000;
		// endCaps and joinStyle each keep two bits, so a value of 5 would be written as 1.
		flagsBits |= ((this.endCaps & 3) << 5);
		flagsBits |= ((this.joinStyle & 3) << 7);
		if (xEdit == 0) flagsBits |= 0x00000400;
		if (pStyleMode == 1) flagsBits |= 0x00002000;
		bs.WriteSmallTagged(flagsBits);
		bs.WriteCompactSmallInt(insUnits);
		bs.WriteCompactSmallInt(cePsnType);
		// Uses the same test as the reader, so the handle is written exactly when the reader will
		// expect it.
		if (3 == cePsnType)
		{
			this.cPsnId.WriteValue(bs);
		}
		bs.WriteLengthPrefixedString(fingerprintGuid);
		bs.WriteLengthPrefixedString(versionGuid);
		this.paperSpaceBlockRecord.WriteValue(bs);
		this.modelSpaceBlockRecord.WriteValue(bs);
		this.byLayerLineType.WriteValue(bs);
		this.byBlockLineType.WriteValue(bs);
		this.continuousLineType.WriteValue(bs);
		// Four -1 compact integers follow the last handle. Process15 stops reading before them.
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		// FinishWriting returns the body bytes. At this point the size slot still holds zero.
		byte[] body = bs.FinishWriting();
		// A temporary stream encodes the size as an Int32, so its bytes match what ReadInt32
		// expects. They are then copied over the placeholder.
		bs = new BitStream();
		bs.StartWriting();
		// The stored size leaves out the 4-byte size field itself: a 500-byte body stores 496.
		bs.WriteInt32(body.Length - 4);
		byte[] sizeBytes = bs.FinishWriting();
		body[0] = sizeBytes[0];
		body[1] = sizeBytes[1];
		body[2] = sizeBytes[2];
		body[3] = sizeBytes[3];
		// CRC-16 with seed 0xc0c1 over the whole patched body. This is the same range the readers
		// check: offset 16, length size + 4.
		Crc16Calculator maCrc = new Crc16Calculator(body, body.Length, 0xc0c1);
		ushort crcValue = maCrc.ComputeSum();
		bs = new BitStream();
		bs.StartWriting();
		// Encoded through a BitStream, so the two checksum bytes come out in the order ReadUInt16
		// reads them back.
		bs.WriteUInt16((int)crcValue);
		byte[] crcBytes = bs.FinishWriting();
		// Final layout: 16 fixed bytes, the body, 2 checksum bytes, 16 fixed bytes. A 500-byte
		// body gives a 534-byte array with the checksum at indexes 516 and 517.
		byte[] array = new byte[16 + body.Length + 2 + 16];
		// Fixed leading bytes, the block the readers step over before reading the size field.
		array[0] = 207;
		array[1] = 123;
		array[2] = 31;
		array[3] = 35;
		array[4] = 253;
		array[5] = 222;
		array[6] = 56;
		array[7] = 169;
		array[8] = 95;
		array[9] = 124;
		array[10] = 104;
		array[11] = 184;
		array[12] = 78;
		array[13] = 109;
		array[14] = 51;
		array[15] = 95;
		// The body occupies indexes 16 to body.Length + 15, directly after the leading bytes.
		for (int j = 0; j < body.Length; j++)
			array[16 + j] = body[j];
		array[body.Length + 16] = crcBytes[0];
		array[body.Length + 17] = crcBytes[1];
		// Fixed trailing bytes fill indexes body.Length + 18 to body.Length + 33, which is the
		// last slot of the array.
		array[body.Length + 18] = 48;
		array[body.Length + 19] = 132;
		array[body.Length + 20] = 224;
		array[body.Length + 21] = 220;
		array[body.Length + 22] = 2;
		array[body.Length + 23] = 33;
		array[body.Length + 24] = 199;
		array[body.Length + 25] = 86;
		array[body.Length + 26] = 160;
		array[body.Length + 27] = 131;
		array[body.Length + 28] = 151;
		array[body.Length + 29] = 71;
		array[body.Length + 30] = 177;
		array[body.Length + 31] = 146;
		array[body.Length + 32] = 204;
		array[body.Length + 33] = 160;

		return array;
	}

	/// <summary>
	/// Reads the R18 layout. It follows Process15 closely but has no viewportEntityHeader or
	/// viewportEntityHeaderControl. It discards extra values among the flag bits, the integers and
	/// the timestamps, and reads colours with ReadFrom plus optional name data. It adds two
	/// dictionaries and a run of byte settings before the final handles.
	/// </summary>
	private void Process18(byte[] data)
	{
		BitStream bs1;
		int size;
		double afl, dividend;
		#region check Integrity
		// Same check as R15. Only the message passed to the exception differs.
		if (this.checkLevel != IntegrityCheckLevel.None)
		{
			BitStream bs = new BitStream(data);
			bs.ReadUniqueId();
			int curpos = bs.ReadInt32();
			bs.SkipBytes(curpos);
			int checksum1 = bs.ReadUInt16();
			int checksum2;
			Crc16Calculator maCrc = new Crc16Calculator(data, 16L, curpos + 4, 0xc0c1);
			checksum2 = maCrc.ComputeSum();
			if (checksum1 != checksum2)
			{
				throw new FileCorruptException(StringLookup.GetString(-704704925));
			}
		}
		#endregion

		bs1 = new BitStream(data);
		bs1.ReadUniqueId();
		size = bs1.ReadInt32();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadString();
		bs1.ReadString();
		bs1.ReadString();
		bs1.ReadString();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		// R18 goes directly from the two leading small values to the flag bits. There is no
		// viewportEntityHeader slot.
		this.dimAso = bs1.ReadOneBit();
		this.dimSho = bs1.ReadOneBit();
		this.plineGen = bs1.ReadOneBit();
		this.orthoMode = bs1.ReadOneBit();
		this.regenMode = bs1.ReadOneBit();
		this.fillMode = bs1.ReadOneBit();
		this.qTextMode = bs1.ReadOneBit();
		this.psLtScale = bs1.ReadOneBit();
		this.limCheck = bs1.ReadOneBit();
		// The extra bit after limCheck is read and dropped. Write18 emits 0 in its place.
		bs1.ReadOneBit();
		this.usrTimer = bs1.ReadOneBit();
		this.skPoly = bs1.ReadOneBit();
		this.angDir = bs1.ReadOneBit();
		this.splFrame = bs1.ReadOneBit();
		this.mirrText = bs1.ReadOneBit();
		this.worldView = bs1.ReadOneBit();
		this.tileMode = bs1.ReadOneBit();
		this.pLimCheck = bs1.ReadOneBit();
		this.visRetain = bs1.ReadOneBit();
		this.dispSilh = bs1.ReadOneBit();
		this.pEllipse = bs1.ReadOneBit();
		this.proxyGraphics = bs1.ReadCompactSmallInt();
		this.treeDepth = bs1.ReadCompactSmallInt();
		this.lUnits = bs1.ReadCompactSmallInt();
		this.luPrec = bs1.ReadCompactSmallInt();
		this.aUnits = bs1.ReadCompactSmallInt();
		this.auPrec = bs1.ReadCompactSmallInt();
		this.attMode = bs1.ReadCompactSmallInt();
		this.pdMode = bs1.ReadCompactSmallInt();
		// Three SmallTagged values between pdMode and userI1 are read and dropped. Write18 writes
		// zeros here.
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		this.userI1 = bs1.ReadCompactSmallInt();
		this.userI2 = bs1.ReadCompactSmallInt();
		this.userI3 = bs1.ReadCompactSmallInt();
		this.userI4 = bs1.ReadCompactSmallInt();
		this.userI5 = bs1.ReadCompactSmallInt();
		this.splineSegs = bs1.ReadCompactSmallInt();
		this.surfU = bs1.ReadCompactSmallInt();
		this.surfV = bs1.ReadCompactSmallInt();
		this.surfType = bs1.ReadCompactSmallInt();
		this.surfTab1 = bs1.ReadCompactSmallInt();
		this.surfTab2 = bs1.ReadCompactSmallInt();
		this.splineType = bs1.ReadCompactSmallInt();
		this.shadEdge = bs1.ReadCompactSmallInt();
		this.shadeDif = bs1.ReadCompactSmallInt();
		this.unitMode = bs1.ReadCompactSmallInt();
		this.maxActVp = bs1.ReadCompactSmallInt();
		this.isolines = bs1.ReadCompactSmallInt();
		this.cmlJust = bs1.ReadCompactSmallInt();
		this.textQlty = bs1.ReadCompactSmallInt();
		this.ltScale = bs1.ReadDoubleTagged();
		this.textSize = bs1.ReadDoubleTagged();
		this.traceWid = bs1.ReadDoubleTagged();
		this.sketchInc = bs1.ReadDoubleTagged();
		this.filletRad = bs1.ReadDoubleTagged();
		this.thickness = bs1.ReadDoubleTagged();
		this.angBase = bs1.ReadDoubleTagged();
		this.pdSize = bs1.ReadDoubleTagged();
		this.plineWid = bs1.ReadDoubleTagged();
		this.userR1 = bs1.ReadDoubleTagged();
		this.userR2 = bs1.ReadDoubleTagged();
		this.userR3 = bs1.ReadDoubleTagged();
		this.userR4 = bs1.ReadDoubleTagged();
		this.userR5 = bs1.ReadDoubleTagged();
		this.chamferA = bs1.ReadDoubleTagged();
		this.chamferB = bs1.ReadDoubleTagged();
		this.chamferC = bs1.ReadDoubleTagged();
		this.chamferD = bs1.ReadDoubleTagged();
		this.facetRes = bs1.ReadDoubleTagged();
		this.cmlScale = bs1.ReadDoubleTagged();
		this.celtScale = bs1.ReadDoubleTagged();
		this.menuName = bs1.ReadString();
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdCreate = afl + dividend;
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdUpdate = afl + dividend;
		// Three SmallTagged values between tdUpdate and tdInDwg are read and dropped. They have no
		// counterpart in R15.
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdInDwg = afl + dividend;
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdUsrTimer = afl + dividend;
		// Fills the colour value set up by InitializeColors instead of assigning a new one.
		// Whether name data follows is decided from the value just read, and that name data sits
		// directly after it in the same stream.
		this.ceColor.ReadFrom(bs1);
		if (ceColor.IsNamedColor)
		{
			ceColor.ReadNames(bs1, FileVersion.R18);
		}
		this.handSeed = new CompactInteger();
		this.handSeed.ReadValue(bs1);
		this.cLayer = new CompactInteger();
		this.cLayer.ReadValue(bs1);
		this.textStyle = new CompactInteger();
		this.textStyle.ReadValue(bs1);
		this.celType = new CompactInteger();
		this.celType.ReadValue(bs1);
		this.dimStyle = new CompactInteger();
		this.dimStyle.ReadValue(bs1);
		this.cmlStyle = new CompactInteger();
		this.cmlStyle.ReadValue(bs1);
		this.psVpScale = bs1.ReadDoubleTagged();
		this.pInsBase = bs1.ReadPoint3dDouble();
		this.pExtMin = bs1.ReadPoint3dDouble();
		this.pExtMax = bs1.ReadPoint3dDouble();
		this.pLimMin = bs1.ReadPoint2dRaw();
		this.pLimMax = bs1.ReadPoint2dRaw();
		this.pElevation = bs1.ReadDoubleTagged();
		this.pUcsOrg = bs1.ReadPoint3dDouble();
		this.pUcsXDir = bs1.ReadPoint3dDouble();
		this.pUcsYDir = bs1.ReadPoint3dDouble();
		this.pUcsName = new CompactInteger();
		this.pUcsName.ReadValue(bs1);
		this.pUcsOrthoRef = new CompactInteger();
		this.pUcsOrthoRef.ReadValue(bs1);
		this.pUcsOrthoView = bs1.ReadCompactSmallInt();
		this.pUcsBase = new CompactInteger();
		this.pUcsBase.ReadValue(bs1);
		this.pUcsOrgTop = bs1.ReadPoint3dDouble();
		this.pUcsOrgBottom = bs1.ReadPoint3dDouble();
		this.pUcsOrgLeft = bs1.ReadPoint3dDouble();
		this.pUcsOrgRight = bs1.ReadPoint3dDouble();
		this.pUcsOrgFront = bs1.ReadPoint3dDouble();
		this.pUcsOrgBack = bs1.ReadPoint3dDouble();
		this.insBase = bs1.ReadPoint3dDouble();
		this.extMin = bs1.ReadPoint3dDouble();
		this.extMax = bs1.ReadPoint3dDouble();
		this.limMin = bs1.ReadPoint2dRaw();
		this.limMax = bs1.ReadPoint2dRaw();
		this.elevation = bs1.ReadDoubleTagged();
		this.ucsOrg = bs1.ReadPoint3dDouble();
		this.ucsXDir = bs1.ReadPoint3dDouble();
		this.ucsYDir = bs1.ReadPoint3dDouble();
		this.ucsName = new CompactInteger();
		this.ucsName.ReadValue(bs1);
		this.ucsOrthoRef = new CompactInteger();
		this.ucsOrthoRef.ReadValue(bs1);
		this.ucsOrthoView = bs1.ReadCompactSmallInt();
		this.ucsBase = new CompactInteger();
		this.ucsBase.ReadValue(bs1);
		this.ucsOrgTop = bs1.ReadPoint3dDouble();
		this.ucsOrgBottom = bs1.ReadPoint3dDouble();
		this.ucsOrgLeft = bs1.ReadPoint3dDouble();
		this.ucsOrgRight = bs1.ReadPoint3dDouble();
		this.ucsOrgFront = bs1.ReadPoint3dDouble();
		this.ucsOrgBack = bs1.ReadPoint3dDouble();
		this.dimPost = bs1.ReadString();
		this.dimAPost = bs1.ReadString();
		this.dimScale = bs1.ReadDoubleTagged();
		this.dimAsz = bs1.ReadDoubleTagged();
		this.dimExo = bs1.ReadDoubleTagged();
		this.dimDli = bs1.ReadDoubleTagged();
		this.dimExe = bs1.ReadDoubleTagged();
		this.dimRnd = bs1.ReadDoubleTagged();
		this.dimDle = bs1.ReadDoubleTagged();
		this.dimTp = bs1.ReadDoubleTagged();
		this.dimTm = bs1.ReadDoubleTagged();
		this.dimTol = bs1.ReadOneBit();
		this.dimLim = bs1.ReadOneBit();
		this.dimTih = bs1.ReadOneBit();
		this.dimToh = bs1.ReadOneBit();
		this.dimSe1 = bs1.ReadOneBit();
		this.dimSe2 = bs1.ReadOneBit();
		this.dimTad = bs1.ReadCompactSmallInt();
		this.dimZin = bs1.ReadCompactSmallInt();
		this.dimAZin = bs1.ReadCompactSmallInt();
		this.dimTxt = bs1.ReadDoubleTagged();
		this.dimCen = bs1.ReadDoubleTagged();
		this.dimTsz = bs1.ReadDoubleTagged();
		this.dimAltF = bs1.ReadDoubleTagged();
		this.dimLFac = bs1.ReadDoubleTagged();
		this.dimTvp = bs1.ReadDoubleTagged();
		this.dimTFac = bs1.ReadDoubleTagged();
		this.dimGap = bs1.ReadDoubleTagged();
		this.dimAltRnd = bs1.ReadDoubleTagged();
		this.dimAlt = bs1.ReadOneBit();
		this.dimAltD = bs1.ReadCompactSmallInt();
		this.dimTofl = bs1.ReadOneBit();
		this.dimSah = bs1.ReadOneBit();
		this.dimTix = bs1.ReadOneBit();
		this.dimSoxd = bs1.ReadOneBit();
		// Each dimension colour is followed immediately by its optional name data, so the three
		// must be read in this exact order.
		this.dimClrD.ReadFrom(bs1);
		if (dimClrD.IsNamedColor)
		{
			dimClrD.ReadNames(bs1, FileVersion.R18);
		}
		this.dimClrE.ReadFrom(bs1);
		if (dimClrE.IsNamedColor)
		{
			dimClrE.ReadNames(bs1, FileVersion.R18);
		}
		this.dimClrT.ReadFrom(bs1);
		if (dimClrT.IsNamedColor)
		{
			dimClrT.ReadNames(bs1, FileVersion.R18);
		}
		this.dimADec = bs1.ReadCompactSmallInt();
		this.dimDec = bs1.ReadCompactSmallInt();
		this.dimTDec = bs1.ReadCompactSmallInt();
		this.dimAltU = bs1.ReadCompactSmallInt();
		this.dimAltTD = bs1.ReadCompactSmallInt();
		this.dimAUnit = bs1.ReadCompactSmallInt();
		this.dimFrac = bs1.ReadCompactSmallInt();
		this.dimLUnit = bs1.ReadCompactSmallInt();
		this.dimDSep = bs1.ReadCompactSmallInt();
		this.dimTMove = bs1.ReadCompactSmallInt();
		this.dimJust = bs1.ReadCompactSmallInt();
		this.dimSd1 = bs1.ReadOneBit();
		this.dimSd2 = bs1.ReadOneBit();
		this.dimTolJ = bs1.ReadCompactSmallInt();
		this.dimTZin = bs1.ReadCompactSmallInt();
		this.dimAltZ = bs1.ReadCompactSmallInt();
		this.dimAltTZ = bs1.ReadCompactSmallInt();
		this.dimUpt = bs1.ReadOneBit();
		this.dimATFit = bs1.ReadCompactSmallInt();
		this.dimTxSty = new CompactInteger();
		this.dimTxSty.ReadValue(bs1);
		this.dimLdrBlk = new CompactInteger();
		this.dimLdrBlk.ReadValue(bs1);
		this.dimBlk = new CompactInteger();
		this.dimBlk.ReadValue(bs1);
		this.dimBlk1 = new CompactInteger();
		this.dimBlk1.ReadValue(bs1);
		this.dimBlk2 = new CompactInteger();
		this.dimBlk2.ReadValue(bs1);
		this.dimLwd = bs1.ReadCompactSmallInt();
		this.dimLwe = bs1.ReadCompactSmallInt();
		this.blockControl = new CompactInteger();
		this.blockControl.ReadValue(bs1);
		this.layerControl = new CompactInteger();
		this.layerControl.ReadValue(bs1);
		this.styleControl = new CompactInteger();
		this.styleControl.ReadValue(bs1);
		this.lineTypeControl = new CompactInteger();
		this.lineTypeControl.ReadValue(bs1);
		this.viewControl = new CompactInteger();
		this.viewControl.ReadValue(bs1);
		this.ucsControl = new CompactInteger();
		this.ucsControl.ReadValue(bs1);
		this.vportControl = new CompactInteger();
		this.vportControl.ReadValue(bs1);
		this.appIdControl = new CompactInteger();
		this.appIdControl.ReadValue(bs1);
		this.dimStyleControl = new CompactInteger();
		this.dimStyleControl.ReadValue(bs1);
		// No viewportEntityHeaderControl slot exists in R18, so groupDictionary follows
		// dimStyleControl directly.
		this.groupDictionary = new CompactInteger();
		this.groupDictionary.ReadValue(bs1);
		this.mlineStyleDictionary = new CompactInteger();
		this.mlineStyleDictionary.ReadValue(bs1);
		this.namedObjectsDictionary = new CompactInteger();
		this.namedObjectsDictionary.ReadValue(bs1);
		this.tStackAlign = bs1.ReadCompactSmallInt();
		this.tStackSize = bs1.ReadCompactSmallInt();
		this.hyperlinkBase = bs1.ReadString();
		this.styleSheet = bs1.ReadString();
		this.layoutsDictionary = new CompactInteger();
		this.layoutsDictionary.ReadValue(bs1);
		this.plotSettingsDictionary = new CompactInteger();
		this.plotSettingsDictionary.ReadValue(bs1);
		this.plotStylesDictionary = new CompactInteger();
		this.plotStylesDictionary.ReadValue(bs1);
		// These two dictionaries are new in R18 compared with R15 and sit just before the packed
		// flags word.
		this.materialsDictionary = new CompactInteger();
		this.materialsDictionary.ReadValue(bs1);
		this.colorsDictionary = new CompactInteger();
		this.colorsDictionary.ReadValue(bs1);
		this.flags = bs1.ReadSmallTagged();
		this.celWeight = this.flags & 31;
		this.extNames = (this.flags & 0x800) == 0 ? 0 : 1;
		this.lwDisplay = (this.flags & 0x200) == 0 ? 1 : 0;
		this.oleStartup = (this.flags & 0x4000) == 0 ? 0 : 1;
		this.endCaps = (this.flags & 0x60) >> 5;
		this.joinStyle = (this.flags & 0x180) >> 7;
		this.xEdit = (this.flags & 0x400) == 0 ? 1 : 0;
		this.pStyleMode = (this.flags & 0x2000) == 0 ? 0 : 1;
		this.insUnits = bs1.ReadCompactSmallInt();
		this.cePsnType = bs1.ReadCompactSmallInt();
		if (3 == this.cePsnType)
		{
			this.cPsnId = new CompactInteger();
			this.cPsnId.ReadValue(bs1);
		}
		this.fingerprintGuid = bs1.ReadString();
		this.versionGuid = bs1.ReadString();
		// Byte-sized settings start here and continue, with two exceptions, up to
		// intersectionDisplay.
		this.sortEnts = bs1.ReadByte();
		this.indexCtl = bs1.ReadByte();
		this.hideText = bs1.ReadByte();
		this.xClipFrame = bs1.ReadByte();
		this.dimAssoc = bs1.ReadByte();
		this.haloGap = bs1.ReadByte();
		// These two are compact small integers, not bytes, even though they sit inside the run of
		// byte settings.
		this.obscuredColor = bs1.ReadCompactSmallInt();
		this.intersectionColor = bs1.ReadCompactSmallInt();
		this.obscuredLType = bs1.ReadByte();
		this.intersectionDisplay = bs1.ReadByte();
		// projectName is the last inline string. The five closing handles follow it.
		this.projectName = bs1.ReadString();
		this.paperSpaceBlockRecord = new CompactInteger();
		this.paperSpaceBlockRecord.ReadValue(bs1);
		this.modelSpaceBlockRecord = new CompactInteger();
		this.modelSpaceBlockRecord.ReadValue(bs1);
		this.byLayerLineType = new CompactInteger();
		this.byLayerLineType.ReadValue(bs1);
		this.byBlockLineType = new CompactInteger();
		this.byBlockLineType.ReadValue(bs1);
		this.continuousLineType = new CompactInteger();
		this.continuousLineType.ReadValue(bs1);
	}

	/// <summary>
	/// Writes the R18 layout with the same framing as Write15: size placeholder, patched size,
	/// CRC-16 with seed 0xc0c1, then the fixed leading and trailing bytes. Slots that Process18
	/// discards are filled with zeros, and each colour is written with WriteTo followed by
	/// WriteNames.
	/// </summary>
	public byte[] Write18()
	{
		BitStream bs = new BitStream();
		bs.StartWriting();
		bs.WriteInt32(0);
		bs.WriteDoubleTagged(4.1214856408E+11);
		bs.WriteDoubleTagged(1.0);
		bs.WriteDoubleTagged(1.0);
		bs.WriteDoubleTagged(1.0);
		bs.WriteLengthPrefixedString(StringLookup.GetString(-704704917));
		bs.WriteLengthPrefixedString(string.Empty);
		bs.WriteLengthPrefixedString(string.Empty);
		bs.WriteLengthPrefixedString(string.Empty);
		bs.WriteSmallTagged(24);
		bs.WriteSmallTagged(0);
		// Starts the settings with the flag bits. No viewportEntityHeader is written for R18.
		bs.WriteOneBit(dimAso);
		bs.WriteOneBit(dimSho);
		bs.WriteOneBit(plineGen);
		bs.WriteOneBit(orthoMode);
		bs.WriteOneBit(regenMode);
		bs.WriteOneBit(fillMode);
		bs.WriteOneBit(qTextMode);
		bs.WriteOneBit(psLtScale);
		bs.WriteOneBit(limCheck);
		// Fills the bit that Process18 reads and discards after limCheck.
		bs.WriteOneBit(0);
		bs.WriteOneBit(usrTimer);
		bs.WriteOneBit(skPoly);
		bs.WriteOneBit(angDir);
		bs.WriteOneBit(splFrame);
		bs.WriteOneBit(mirrText);
		bs.WriteOneBit(worldView);
		bs.WriteOneBit(tileMode);
		bs.WriteOneBit(pLimCheck);
		bs.WriteOneBit(visRetain);
		bs.WriteOneBit(dispSilh);
		bs.WriteOneBit(pEllipse);
		bs.WriteCompactSmallInt(proxyGraphics);
		bs.WriteCompactSmallInt(treeDepth);
		bs.WriteCompactSmallInt(lUnits);
		bs.WriteCompactSmallInt(luPrec);
		bs.WriteCompactSmallInt(aUnits);
		bs.WriteCompactSmallInt(auPrec);
		bs.WriteCompactSmallInt(attMode);
		bs.WriteCompactSmallInt(pdMode);
		// Zeros for the three values Process18 discards between pdMode and userI1.
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteCompactSmallInt(userI1);
		bs.WriteCompactSmallInt(userI2);
		bs.WriteCompactSmallInt(userI3);
		bs.WriteCompactSmallInt(userI4);
		bs.WriteCompactSmallInt(userI5);
		bs.WriteCompactSmallInt(splineSegs);
		bs.WriteCompactSmallInt(surfU);
		bs.WriteCompactSmallInt(surfV);
		bs.WriteCompactSmallInt(surfType);
		bs.WriteCompactSmallInt(surfTab1);
		bs.WriteCompactSmallInt(surfTab2);
		bs.WriteCompactSmallInt(splineType);
		bs.WriteCompactSmallInt(shadEdge);
		bs.WriteCompactSmallInt(shadeDif);
		bs.WriteCompactSmallInt(unitMode);
		bs.WriteCompactSmallInt(maxActVp);
		bs.WriteCompactSmallInt(isolines);
		bs.WriteCompactSmallInt(cmlJust);
		bs.WriteCompactSmallInt(textQlty);
		bs.WriteDoubleTagged(ltScale);
		bs.WriteDoubleTagged(textSize);
		bs.WriteDoubleTagged(traceWid);
		bs.WriteDoubleTagged(sketchInc);
		bs.WriteDoubleTagged(filletRad);
		bs.WriteDoubleTagged(thickness);
		bs.WriteDoubleTagged(angBase);
		bs.WriteDoubleTagged(pdSize);
		bs.WriteDoubleTagged(plineWid);
		bs.WriteDoubleTagged(userR1);
		bs.WriteDoubleTagged(userR2);
		bs.WriteDoubleTagged(userR3);
		bs.WriteDoubleTagged(userR4);
		bs.WriteDoubleTagged(userR5);
		bs.WriteDoubleTagged(chamferA);
		bs.WriteDoubleTagged(chamferB);
		bs.WriteDoubleTagged(chamferC);
		bs.WriteDoubleTagged(chamferD);
		bs.WriteDoubleTagged(facetRes);
		bs.WriteDoubleTagged(cmlScale);
		bs.WriteDoubleTagged(celtScale);
		bs.WriteLengthPrefixedString(menuName);

		double integerPart = Math.Floor(tdCreate);
		double fractionPart = tdCreate - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		integerPart = Math.Floor(tdUpdate);
		fractionPart = tdUpdate - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		// Zeros for the three values Process18 discards between tdUpdate and tdInDwg.
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		integerPart = Math.Floor(tdInDwg);
		fractionPart = tdInDwg - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		integerPart = Math.Floor(tdUsrTimer);
		fractionPart = tdUsrTimer - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		// Colour value and its name data, at the position where Process18 reads them.
		ceColor.WriteTo(bs);
		ceColor.WriteNames(bs, FileVersion.R18);
		this.handSeed.WriteValue(bs);
		this.cLayer.WriteValue(bs);
		this.textStyle.WriteValue(bs);
		this.celType.WriteValue(bs);
		this.dimStyle.WriteValue(bs);
		this.cmlStyle.WriteValue(bs);
		bs.WriteDoubleTagged(psVpScale);
		bs.WritePoint3dDouble(pInsBase);
		bs.WritePoint3dDouble(pExtMin);
		bs.WritePoint3dDouble(pExtMax);
		bs.WritePoint2dRaw(pLimMin);
		bs.WritePoint2dRaw(pLimMax);
		bs.WriteDoubleTagged(pElevation);
		bs.WritePoint3dDouble(pUcsOrg);
		bs.WritePoint3dDouble(pUcsXDir);
		bs.WritePoint3dDouble(pUcsYDir);
		this.pUcsName.WriteValue(bs);
		this.pUcsOrthoRef.WriteValue(bs);
		bs.WriteCompactSmallInt(pUcsOrthoView);
		this.pUcsBase.WriteValue(bs);
		bs.WritePoint3dDouble(pUcsOrgTop);
		bs.WritePoint3dDouble(pUcsOrgBottom);
		bs.WritePoint3dDouble(pUcsOrgLeft);
		bs.WritePoint3dDouble(pUcsOrgRight);
		bs.WritePoint3dDouble(pUcsOrgFront);
		bs.WritePoint3dDouble(pUcsOrgBack);
		bs.WritePoint3dDouble(insBase);
		bs.WritePoint3dDouble(extMin);
		bs.WritePoint3dDouble(extMax);
		bs.WritePoint2dRaw(limMin);
		bs.WritePoint2dRaw(limMax);
		bs.WriteDoubleTagged(elevation);
		bs.WritePoint3dDouble(ucsOrg);
		bs.WritePoint3dDouble(ucsXDir);
		bs.WritePoint3dDouble(ucsYDir);
		this.ucsName.WriteValue(bs);
		this.ucsOrthoRef.WriteValue(bs);
		bs.WriteCompactSmallInt(ucsOrthoView);
		this.ucsBase.WriteValue(bs);
		bs.WritePoint3dDouble(ucsOrgTop);
		bs.WritePoint3dDouble(ucsOrgBottom);
		bs.WritePoint3dDouble(ucsOrgLeft);
		bs.WritePoint3dDouble(ucsOrgRight);
		bs.WritePoint3dDouble(ucsOrgFront);
		bs.WritePoint3dDouble(ucsOrgBack);
		bs.WriteLengthPrefixedString(dimPost);
		bs.WriteLengthPrefixedString(dimAPost);
		bs.WriteDoubleTagged(dimScale);
		bs.WriteDoubleTagged(dimAsz);
		bs.WriteDoubleTagged(dimExo);
		bs.WriteDoubleTagged(dimDli);
		bs.WriteDoubleTagged(dimExe);
		bs.WriteDoubleTagged(dimRnd);
		bs.WriteDoubleTagged(dimDle);
		bs.WriteDoubleTagged(dimTp);
		bs.WriteDoubleTagged(dimTm);
		bs.WriteOneBit(dimTol);
		bs.WriteOneBit(dimLim);
		bs.WriteOneBit(dimTih);
		bs.WriteOneBit(dimToh);
		bs.WriteOneBit(dimSe1);
		bs.WriteOneBit(dimSe2);
		bs.WriteCompactSmallInt(dimTad);
		bs.WriteCompactSmallInt(dimZin);
		bs.WriteCompactSmallInt(dimAZin);
		bs.WriteDoubleTagged(dimTxt);
		bs.WriteDoubleTagged(dimCen);
		bs.WriteDoubleTagged(dimTsz);
		bs.WriteDoubleTagged(dimAltF);
		bs.WriteDoubleTagged(dimLFac);
		bs.WriteDoubleTagged(dimTvp);
		bs.WriteDoubleTagged(dimTFac);
		bs.WriteDoubleTagged(dimGap);
		bs.WriteDoubleTagged(dimAltRnd);
		bs.WriteOneBit(dimAlt);
		bs.WriteCompactSmallInt(dimAltD);
		bs.WriteOneBit(dimTofl);
		bs.WriteOneBit(dimSah);
		bs.WriteOneBit(dimTix);
		bs.WriteOneBit(dimSoxd);
		dimClrD.WriteTo(bs);
		dimClrD.WriteNames(bs, FileVersion.R18);
		dimClrE.WriteTo(bs);
		dimClrE.WriteNames(bs, FileVersion.R18);
		dimClrT.WriteTo(bs);
		dimClrT.WriteNames(bs, FileVersion.R18);
		bs.WriteCompactSmallInt(dimADec);
		bs.WriteCompactSmallInt(dimDec);
		bs.WriteCompactSmallInt(dimTDec);
		bs.WriteCompactSmallInt(dimAltU);
		bs.WriteCompactSmallInt(dimAltTD);
		bs.WriteCompactSmallInt(dimAUnit);
		bs.WriteCompactSmallInt(dimFrac);
		bs.WriteCompactSmallInt(dimLUnit);
		bs.WriteCompactSmallInt(dimDSep);
		bs.WriteCompactSmallInt(dimTMove);
		bs.WriteCompactSmallInt(dimJust);
		bs.WriteOneBit(dimSd1);
		bs.WriteOneBit(dimSd2);
		bs.WriteCompactSmallInt(dimTolJ);
		bs.WriteCompactSmallInt(dimTZin);
		bs.WriteCompactSmallInt(dimAltZ);
		bs.WriteCompactSmallInt(dimAltTZ);
		bs.WriteOneBit(dimUpt);
		bs.WriteCompactSmallInt(dimATFit);
		this.dimTxSty.WriteValue(bs);
		this.dimLdrBlk.WriteValue(bs);
		this.dimBlk.WriteValue(bs);
		this.dimBlk1.WriteValue(bs);
		this.dimBlk2.WriteValue(bs);
		bs.WriteCompactSmallInt(dimLwd);
		bs.WriteCompactSmallInt(dimLwe);
		this.blockControl.WriteValue(bs);
		this.layerControl.WriteValue(bs);
		this.styleControl.WriteValue(bs);
		this.lineTypeControl.WriteValue(bs);
		this.viewControl.WriteValue(bs);
		this.ucsControl.WriteValue(bs);
		this.vportControl.WriteValue(bs);
		this.appIdControl.WriteValue(bs);
		this.dimStyleControl.WriteValue(bs);
		// groupDictionary follows dimStyleControl with no viewportEntityHeaderControl in between,
		// matching the reader.
		this.groupDictionary.WriteValue(bs);
		this.mlineStyleDictionary.WriteValue(bs);
		this.namedObjectsDictionary.WriteValue(bs);
		bs.WriteCompactSmallInt(tStackAlign);
		bs.WriteCompactSmallInt(tStackSize);
		bs.WriteLengthPrefixedString(hyperlinkBase);
		bs.WriteLengthPrefixedString(styleSheet);
		this.layoutsDictionary.WriteValue(bs);
		this.plotSettingsDictionary.WriteValue(bs);
		this.plotStylesDictionary.WriteValue(bs);
		// The two dictionaries added in R18 go before the packed flags word.
		this.materialsDictionary.WriteValue(bs);
		this.colorsDictionary.WriteValue(bs);
		int flagsBits = 0;
		flagsBits |= celWeight & 31;
		if (extNames == 1) flagsBits |= 0x00000800;
		if (lwDisplay == 0) flagsBits |= 0x00000200;
		if (oleStartup == 1) flagsBits |= 0x00004000;
		flagsBits |= ((this.endCaps & 3) << 5);
		flagsBits |= ((this.joinStyle & 3) << 7);
		if (xEdit == 0) flagsBits |= 0x00000400;
		if (pStyleMode == 1) flagsBits |= 0x00002000;
		bs.WriteSmallTagged(flagsBits);
		bs.WriteCompactSmallInt(insUnits);
		bs.WriteCompactSmallInt(cePsnType);
		if (3 == cePsnType)
		{
			this.cPsnId.WriteValue(bs);
		}
		bs.WriteLengthPrefixedString(fingerprintGuid);
		bs.WriteLengthPrefixedString(versionGuid);
		// In the default unchecked context, (byte) keeps only the low 8 bits, so 300 would be
		// written as 44.
		bs.WriteByte((byte)sortEnts);
		bs.WriteByte((byte)indexCtl);
		bs.WriteByte((byte)hideText);
		bs.WriteByte((byte)xClipFrame);
		bs.WriteByte((byte)dimAssoc);
		bs.WriteByte((byte)haloGap);
		bs.WriteCompactSmallInt(obscuredColor);
		bs.WriteCompactSmallInt(intersectionColor);
		bs.WriteByte((byte)obscuredLType);
		bs.WriteByte((byte)intersectionDisplay);
		bs.WriteLengthPrefixedString(projectName);
		this.paperSpaceBlockRecord.WriteValue(bs);
		this.modelSpaceBlockRecord.WriteValue(bs);
		this.byLayerLineType.WriteValue(bs);
		this.byBlockLineType.WriteValue(bs);
		this.continuousLineType.WriteValue(bs);
		// Trailing values after the last handle: four -1 compact integers, two zero SmallTagged
		// values and one zero bit. Process18 reads none of them.
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteOneBit(0);
		byte[] body = bs.FinishWriting();
		bs = new BitStream();
		bs.StartWriting();
		bs.WriteInt32(body.Length - 4);
		byte[] sizeBytes = bs.FinishWriting();
		body[0] = sizeBytes[0];
		body[1] = sizeBytes[1];
		body[2] = sizeBytes[2];
		body[3] = sizeBytes[3];
		// Same checksum and framing steps as Write15.
		Crc16Calculator maCrc = new Crc16Calculator(body, body.Length, 0xc0c1);
		ushort crcValue = maCrc.ComputeSum();
		bs = new BitStream();
		bs.StartWriting();
		bs.WriteUInt16((int)crcValue);
		byte[] crcBytes = bs.FinishWriting();
		// Same array layout as Write15: leading bytes, body, checksum, trailing bytes.
		byte[] array = new byte[16 + body.Length + 2 + 16];
		array[0] = 207;
		array[1] = 123;
		array[2] = 31;
		array[3] = 35;
		array[4] = 253;
		array[5] = 222;
		array[6] = 56;
		array[7] = 169;
		array[8] = 95;
		array[9] = 124;
		array[10] = 104;
		array[11] = 184;
		array[12] = 78;
		array[13] = 109;
		array[14] = 51;
		array[15] = 95;
		for (int j = 0; j < body.Length; j++)
			array[16 + j] = body[j];
		array[body.Length + 16] = crcBytes[0];
		array[body.Length + 17] = crcBytes[1];
		array[body.Length + 18] = 48;
		array[body.Length + 19] = 132;
		array[body.Length + 20] = 224;
		array[body.Length + 21] = 220;
		array[body.Length + 22] = 2;
		array[body.Length + 23] = 33;
		array[body.Length + 24] = 199;
		array[body.Length + 25] = 86;
		array[body.Length + 26] = 160;
		array[body.Length + 27] = 131;
		array[body.Length + 28] = 151;
		array[body.Length + 29] = 71;
		array[body.Length + 30] = 177;
		array[body.Length + 31] = 146;
		array[body.Length + 32] = 204;
		array[body.Length + 33] = 160;

		return array;
	}

	/// <summary>
	/// Returns a stream positioned at the start of the string block for R21 and later. The block is
	/// found by counting backwards from the end of the data section. The last data bit is a flag,
	/// the 16 bits before it hold the block length in bits, and the strings end where that length
	/// field begins. dataBitSize is counted from startByte, which is 20 or 24 depending on the
	/// layout.
	/// </summary>
	private BitStream CreateStringStreamReader(int dataBitSize, int startByte, byte[] data)
	{
		BitStream bs = null;
		int byteIndex, bitIndex;
		// The flag is bit dataBitSize - 1 counted from startByte. For dataBitSize 1000 and
		// startByte 20, DivRem(999, 8) gives 124 with remainder 7, so the stream opens at byte 144
		// and skips 7 bits.
		byteIndex = Math.DivRem(dataBitSize - 1, 8, out bitIndex);
		byteIndex += startByte;
		// BitStream opens at a byte boundary, so the remaining bit offset is reached by reading
		// and discarding single bits.
		bs = new BitStream(data, byteIndex);
		int i = 0;
		for (; i < bitIndex; i++)
		{
			bs.ReadOneBit();
		}
		// A set flag means a string block exists. If the flag is clear, the stream is returned as
		// it is, positioned just after the flag.
		int hasStrings = bs.ReadOneBit();
		if (hasStrings > 0)
		{
			// The 16-bit length lies directly before the flag. In the example above this is bit
			// 983, that is byte 142 plus 7 bits.
			byteIndex = Math.DivRem(dataBitSize - 1 - 16, 8, out bitIndex);
			byteIndex += startByte;
			bs = new BitStream(data, byteIndex);
			i = 0;
			for (; i < bitIndex; i++)
			{
				bs.ReadOneBit();
			}
			int stringSize = bs.ReadUInt16();
			// With bit 15 clear, the value is the whole block size in bits, and the strings start
			// that many bits before the length field. A size of 400 gives bit 583, that is byte 72
			// + 20 = 92 plus 7 bits.
			if ((stringSize & 0x8000) == 0)
			{
				byteIndex = Math.DivRem(dataBitSize - 1 - 16 - stringSize, 8, out bitIndex);
				byteIndex += startByte;
				bs = new BitStream(data, byteIndex);
				i = 0;
				for (; i < bitIndex; i++)
				{
					bs.ReadOneBit();
				}
			}
			else
			{
				// With bit 15 set, a second 16-bit word sits before the first one and holds the
				// high part of a larger size.
				byteIndex = Math.DivRem(dataBitSize - 1 - 32, 8, out bitIndex);
				byteIndex += startByte;
				bs = new BitStream(data, byteIndex);
				i = 0;
				for (; i < bitIndex; i++)
				{
					bs.ReadOneBit();
				}
				int highSize = bs.ReadUInt16();
				// The high word is shifted by 15 and combined with the low 15 bits of the first
				// word. highSize 2 and stringSize 0x8005 give 2 << 15 | 5 = 65541 bits. Shift
				// binds tighter than &, and & tighter than |, so the expression groups as
				// intended.
				int totalSize = highSize << 15 | stringSize & 0x7fff;
				// The strings then begin totalSize bits before the 32 bits of length data.
				byteIndex = Math.DivRem(dataBitSize - 1 - 32 - totalSize, 8, out bitIndex);
				byteIndex += startByte;
				bs = new BitStream(data, byteIndex);
				i = 0;
				for (; i < bitIndex; i++)
				{
					bs.ReadOneBit();
				}
			}
		}
		return bs;
	}

	/// <summary>
	/// Returns a stream positioned at bit dataBitSize counted from startByte. That is the first bit
	/// after the string flag, where the handle values begin.
	/// </summary>
	private BitStream CreateHandleStreamReader(int dataBitSize, int startByte, byte[] data)
	{
		BitStream bs = null;
		int byteIndex, bitIndex;
		// For dataBitSize 1000 and startByte 20, DivRem gives 125 with remainder 0, so the stream
		// opens at byte 145 with no bits to skip.
		byteIndex = Math.DivRem(dataBitSize, 8, out bitIndex);
		byteIndex += startByte;
		bs = new BitStream(data, byteIndex);
		for (int i = 0; i < bitIndex; i++)
		{
			bs.ReadOneBit();
		}
		return bs;
	}

	/// <summary>
	/// Reads the R21 layout in three passes over the same array. The main stream holds numbers,
	/// colour values and points. CreateStringStreamReader then finds the string block, and
	/// CreateHandleStreamReader finds the handles. Both finders count from byte 20, just after the
	/// fixed leading bytes and the size field.
	/// </summary>
	private void Process21(byte[] data)
	{
		BitStream bs1;
		int dataBitSize, size;
		double afl, dividend;
		#region check Integrity
		if (this.checkLevel != IntegrityCheckLevel.None)
		{
			BitStream bs = new BitStream(data);
			bs.ReadUniqueId();
			int curpos = bs.ReadInt32();
			bs.SkipBytes(curpos);
			int checksum1 = bs.ReadUInt16();
			int checksum2;
			Crc16Calculator maCrc = new Crc16Calculator(data, 16L, curpos + 4, 0xc0c1);
			checksum2 = maCrc.ComputeSum();
			if (checksum1 != checksum2)
			{
				throw new FileCorruptException(StringLookup.GetString(-704704964));
			}
		}
		#endregion

		bs1 = new BitStream(data);
		bs1.ReadUniqueId();
		size = bs1.ReadInt32();
		// Marks the end of the data section relative to byte 20. Write21 stores it as handleStart
		// - 32.
		dataBitSize = bs1.ReadInt32();
		// There are no inline strings in R21: the four leading doubles are followed directly by
		// the two small values. The matching strings are read later from the string block.
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		this.dimAso = bs1.ReadOneBit();
		this.dimSho = bs1.ReadOneBit();
		this.plineGen = bs1.ReadOneBit();
		this.orthoMode = bs1.ReadOneBit();
		this.regenMode = bs1.ReadOneBit();
		this.fillMode = bs1.ReadOneBit();
		this.qTextMode = bs1.ReadOneBit();
		this.psLtScale = bs1.ReadOneBit();
		this.limCheck = bs1.ReadOneBit();
		bs1.ReadOneBit();
		this.usrTimer = bs1.ReadOneBit();
		this.skPoly = bs1.ReadOneBit();
		this.angDir = bs1.ReadOneBit();
		this.splFrame = bs1.ReadOneBit();
		this.mirrText = bs1.ReadOneBit();
		this.worldView = bs1.ReadOneBit();
		this.tileMode = bs1.ReadOneBit();
		this.pLimCheck = bs1.ReadOneBit();
		this.visRetain = bs1.ReadOneBit();
		this.dispSilh = bs1.ReadOneBit();
		this.pEllipse = bs1.ReadOneBit();
		this.proxyGraphics = bs1.ReadCompactSmallInt();
		this.treeDepth = bs1.ReadCompactSmallInt();
		this.lUnits = bs1.ReadCompactSmallInt();
		this.luPrec = bs1.ReadCompactSmallInt();
		this.aUnits = bs1.ReadCompactSmallInt();
		this.auPrec = bs1.ReadCompactSmallInt();
		this.attMode = bs1.ReadCompactSmallInt();
		this.pdMode = bs1.ReadCompactSmallInt();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		this.userI1 = bs1.ReadCompactSmallInt();
		this.userI2 = bs1.ReadCompactSmallInt();
		this.userI3 = bs1.ReadCompactSmallInt();
		this.userI4 = bs1.ReadCompactSmallInt();
		this.userI5 = bs1.ReadCompactSmallInt();
		this.splineSegs = bs1.ReadCompactSmallInt();
		this.surfU = bs1.ReadCompactSmallInt();
		this.surfV = bs1.ReadCompactSmallInt();
		this.surfType = bs1.ReadCompactSmallInt();
		this.surfTab1 = bs1.ReadCompactSmallInt();
		this.surfTab2 = bs1.ReadCompactSmallInt();
		this.splineType = bs1.ReadCompactSmallInt();
		this.shadEdge = bs1.ReadCompactSmallInt();
		this.shadeDif = bs1.ReadCompactSmallInt();
		this.unitMode = bs1.ReadCompactSmallInt();
		this.maxActVp = bs1.ReadCompactSmallInt();
		this.isolines = bs1.ReadCompactSmallInt();
		this.cmlJust = bs1.ReadCompactSmallInt();
		this.textQlty = bs1.ReadCompactSmallInt();
		this.ltScale = bs1.ReadDoubleTagged();
		this.textSize = bs1.ReadDoubleTagged();
		this.traceWid = bs1.ReadDoubleTagged();
		this.sketchInc = bs1.ReadDoubleTagged();
		this.filletRad = bs1.ReadDoubleTagged();
		this.thickness = bs1.ReadDoubleTagged();
		this.angBase = bs1.ReadDoubleTagged();
		this.pdSize = bs1.ReadDoubleTagged();
		this.plineWid = bs1.ReadDoubleTagged();
		this.userR1 = bs1.ReadDoubleTagged();
		this.userR2 = bs1.ReadDoubleTagged();
		this.userR3 = bs1.ReadDoubleTagged();
		this.userR4 = bs1.ReadDoubleTagged();
		this.userR5 = bs1.ReadDoubleTagged();
		this.chamferA = bs1.ReadDoubleTagged();
		this.chamferB = bs1.ReadDoubleTagged();
		this.chamferC = bs1.ReadDoubleTagged();
		this.chamferD = bs1.ReadDoubleTagged();
		this.facetRes = bs1.ReadDoubleTagged();
		this.cmlScale = bs1.ReadDoubleTagged();
		this.celtScale = bs1.ReadDoubleTagged();
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdCreate = afl + dividend;
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdUpdate = afl + dividend;
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdInDwg = afl + dividend;
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdUsrTimer = afl + dividend;
		// Only the colour value is read here. Its optional name data comes from the string block,
		// after menuName.
		this.ceColor.ReadFrom(bs1);
		// handSeed is the only handle left in the main stream. The other handles that R15 and R18
		// store inline come from the handle stream.
		this.handSeed = new CompactInteger();
		this.handSeed.ReadValue(bs1);
		this.psVpScale = bs1.ReadDoubleTagged();
		this.pInsBase = bs1.ReadPoint3dDouble();
		this.pExtMin = bs1.ReadPoint3dDouble();
		this.pExtMax = bs1.ReadPoint3dDouble();
		this.pLimMin = bs1.ReadPoint2dRaw();
		this.pLimMax = bs1.ReadPoint2dRaw();
		this.pElevation = bs1.ReadDoubleTagged();
		this.pUcsOrg = bs1.ReadPoint3dDouble();
		this.pUcsXDir = bs1.ReadPoint3dDouble();
		this.pUcsYDir = bs1.ReadPoint3dDouble();
		// Only this integer stays here. pUcsName, pUcsOrthoRef and pUcsBase are read from the
		// handle stream.
		this.pUcsOrthoView = bs1.ReadCompactSmallInt();
		this.pUcsOrgTop = bs1.ReadPoint3dDouble();
		this.pUcsOrgBottom = bs1.ReadPoint3dDouble();
		this.pUcsOrgLeft = bs1.ReadPoint3dDouble();
		this.pUcsOrgRight = bs1.ReadPoint3dDouble();
		this.pUcsOrgFront = bs1.ReadPoint3dDouble();
		this.pUcsOrgBack = bs1.ReadPoint3dDouble();
		this.insBase = bs1.ReadPoint3dDouble();
		this.extMin = bs1.ReadPoint3dDouble();
		this.extMax = bs1.ReadPoint3dDouble();
		this.limMin = bs1.ReadPoint2dRaw();
		this.limMax = bs1.ReadPoint2dRaw();
		this.elevation = bs1.ReadDoubleTagged();
		this.ucsOrg = bs1.ReadPoint3dDouble();
		this.ucsXDir = bs1.ReadPoint3dDouble();
		this.ucsYDir = bs1.ReadPoint3dDouble();
		this.ucsOrthoView = bs1.ReadCompactSmallInt();
		this.ucsOrgTop = bs1.ReadPoint3dDouble();
		this.ucsOrgBottom = bs1.ReadPoint3dDouble();
		this.ucsOrgLeft = bs1.ReadPoint3dDouble();
		this.ucsOrgRight = bs1.ReadPoint3dDouble();
		this.ucsOrgFront = bs1.ReadPoint3dDouble();
		this.ucsOrgBack = bs1.ReadPoint3dDouble();
		this.dimScale = bs1.ReadDoubleTagged();
		this.dimAsz = bs1.ReadDoubleTagged();
		this.dimExo = bs1.ReadDoubleTagged();
		this.dimDli = bs1.ReadDoubleTagged();
		this.dimExe = bs1.ReadDoubleTagged();
		this.dimRnd = bs1.ReadDoubleTagged();
		this.dimDle = bs1.ReadDoubleTagged();
		this.dimTp = bs1.ReadDoubleTagged();
		this.dimTm = bs1.ReadDoubleTagged();
		// dimFxl and dimJogAng are new in R21 and come right after dimTm.
		this.dimFxl = bs1.ReadDoubleTagged();
		this.dimJogAng = bs1.ReadDoubleTagged();
		this.dimTFill = bs1.ReadCompactSmallInt();
		// Only the colour value here. Its name data is read from the string block, after dimAPost.
		this.dimTFillClr.ReadFrom(bs1);
		this.dimTol = bs1.ReadOneBit();
		this.dimLim = bs1.ReadOneBit();
		this.dimTih = bs1.ReadOneBit();
		this.dimToh = bs1.ReadOneBit();
		this.dimSe1 = bs1.ReadOneBit();
		this.dimSe2 = bs1.ReadOneBit();
		this.dimTad = bs1.ReadCompactSmallInt();
		this.dimZin = bs1.ReadCompactSmallInt();
		this.dimAZin = bs1.ReadCompactSmallInt();
		// dimArcSym is new in R21 and comes right after dimAZin.
		this.dimArcSym = bs1.ReadCompactSmallInt();
		this.dimTxt = bs1.ReadDoubleTagged();
		this.dimCen = bs1.ReadDoubleTagged();
		this.dimTsz = bs1.ReadDoubleTagged();
		this.dimAltF = bs1.ReadDoubleTagged();
		this.dimLFac = bs1.ReadDoubleTagged();
		this.dimTvp = bs1.ReadDoubleTagged();
		this.dimTFac = bs1.ReadDoubleTagged();
		this.dimGap = bs1.ReadDoubleTagged();
		this.dimAltRnd = bs1.ReadDoubleTagged();
		this.dimAlt = bs1.ReadOneBit();
		this.dimAltD = bs1.ReadCompactSmallInt();
		this.dimTofl = bs1.ReadOneBit();
		this.dimSah = bs1.ReadOneBit();
		this.dimTix = bs1.ReadOneBit();
		this.dimSoxd = bs1.ReadOneBit();
		this.dimClrD.ReadFrom(bs1);
		this.dimClrE.ReadFrom(bs1);
		this.dimClrT.ReadFrom(bs1);
		this.dimADec = bs1.ReadCompactSmallInt();
		this.dimDec = bs1.ReadCompactSmallInt();
		this.dimTDec = bs1.ReadCompactSmallInt();
		this.dimAltU = bs1.ReadCompactSmallInt();
		this.dimAltTD = bs1.ReadCompactSmallInt();
		this.dimAUnit = bs1.ReadCompactSmallInt();
		this.dimFrac = bs1.ReadCompactSmallInt();
		this.dimLUnit = bs1.ReadCompactSmallInt();
		this.dimDSep = bs1.ReadCompactSmallInt();
		this.dimTMove = bs1.ReadCompactSmallInt();
		this.dimJust = bs1.ReadCompactSmallInt();
		this.dimSd1 = bs1.ReadOneBit();
		this.dimSd2 = bs1.ReadOneBit();
		this.dimTolJ = bs1.ReadCompactSmallInt();
		this.dimTZin = bs1.ReadCompactSmallInt();
		this.dimAltZ = bs1.ReadCompactSmallInt();
		this.dimAltTZ = bs1.ReadCompactSmallInt();
		this.dimUpt = bs1.ReadOneBit();
		this.dimATFit = bs1.ReadCompactSmallInt();
		// dimFxlOn is new in R21 and sits between dimATFit and dimLwd.
		this.dimFxlOn = bs1.ReadOneBit();
		// dimLwd and dimLwe follow the dimension integers directly. In R15 and R18 they come after
		// the inline dimension handles.
		this.dimLwd = bs1.ReadCompactSmallInt();
		this.dimLwe = bs1.ReadCompactSmallInt();
		// The two stacking values move ahead of the flags word here. In R15 and R18 they follow
		// namedObjectsDictionary.
		this.tStackAlign = bs1.ReadCompactSmallInt();
		this.tStackSize = bs1.ReadCompactSmallInt();
		this.flags = bs1.ReadSmallTagged();
		this.celWeight = this.flags & 31;
		this.extNames = (this.flags & 0x800) == 0 ? 0 : 1;
		this.lwDisplay = (this.flags & 0x200) == 0 ? 1 : 0;
		this.oleStartup = (this.flags & 0x4000) == 0 ? 0 : 1;
		this.endCaps = (this.flags & 0x60) >> 5;
		this.joinStyle = (this.flags & 0x180) >> 7;
		this.xEdit = (this.flags & 0x400) == 0 ? 1 : 0;
		this.pStyleMode = (this.flags & 0x2000) == 0 ? 0 : 1;
		this.insUnits = bs1.ReadCompactSmallInt();
		// cePsnType is read here, but the cPsnId handle it controls comes much later, from the
		// handle stream.
		this.cePsnType = bs1.ReadCompactSmallInt();
		this.sortEnts = bs1.ReadByte();
		this.indexCtl = bs1.ReadByte();
		this.hideText = bs1.ReadByte();
		this.xClipFrame = bs1.ReadByte();
		this.dimAssoc = bs1.ReadByte();
		this.haloGap = bs1.ReadByte();
		this.obscuredColor = bs1.ReadCompactSmallInt();
		this.intersectionColor = bs1.ReadCompactSmallInt();
		this.obscuredLType = bs1.ReadByte();
		this.intersectionDisplay = bs1.ReadByte();
		// After cameraDisplay, two SmallTagged values and one double are read and dropped. Write21
		// writes 0, 10 and 1.0 into these slots.
		this.cameraDisplay = bs1.ReadOneBit();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadDoubleTagged();
		this.stepsPerSec = bs1.ReadDoubleTagged();
		this.stepSize = bs1.ReadDoubleTagged();
		this.dwfPrecision = bs1.ReadDoubleTagged();
		this.lensLength = bs1.ReadDoubleTagged();
		this.cameraHeight = bs1.ReadDoubleTagged();
		this.solidHist = bs1.ReadByte();
		this.showHist = bs1.ReadByte();
		this.psolWidth = bs1.ReadDoubleTagged();
		this.psolHeight = bs1.ReadDoubleTagged();
		this.loftAng1 = bs1.ReadDoubleTagged();
		this.loftAng2 = bs1.ReadDoubleTagged();
		this.loftMag1 = bs1.ReadDoubleTagged();
		this.loftMag2 = bs1.ReadDoubleTagged();
		this.loftParam = bs1.ReadCompactSmallInt();
		this.loftNormals = bs1.ReadByte();
		this.latitude = bs1.ReadDoubleTagged();
		this.longitude = bs1.ReadDoubleTagged();
		this.northDirection = bs1.ReadDoubleTagged();
		this.timeZone = bs1.ReadSmallTagged();
		this.lightGlyphDisplay = bs1.ReadByte();
		this.tileModeLightSynch = bs1.ReadByte();
		this.dwfFrame = bs1.ReadByte();
		this.dgnFrame = bs1.ReadByte();
		// One bit before interfereColor is read and dropped. Write21 writes 1 here.
		bs1.ReadOneBit();
		this.interfereColor.ReadFrom(bs1);
		this.cShadow = bs1.ReadByte();
		this.shadowPlaneLocation = bs1.ReadDoubleTagged();

		// Switches to the string block. In this layout, dataBitSize is counted from byte 20.
		bs1 = CreateStringStreamReader(dataBitSize, 20, data);
		// Four leading strings are read and dropped. Write21 writes a fixed text and three empty
		// strings in these slots.
		bs1.ReadStringWide();
		bs1.ReadStringWide();
		bs1.ReadStringWide();
		bs1.ReadStringWide();
		this.menuName = bs1.ReadStringWide();
		// Name data is read in the same order the colours appeared in the main stream, and only
		// when a colour reports IsNamedColor. For that reason each colour's main-stream value must
		// already be loaded.
		if (ceColor.IsNamedColor)
		{
			ceColor.ReadNames(bs1, FileVersion.R21);
		}
		this.dimPost = bs1.ReadStringWide();
		this.dimAPost = bs1.ReadStringWide();
		if (dimTFillClr.IsNamedColor)
		{
			dimTFillClr.ReadNames(bs1, FileVersion.R21);
		}
		if (dimClrD.IsNamedColor)
		{
			dimClrD.ReadNames(bs1, FileVersion.R21);
		}
		if (dimClrE.IsNamedColor)
		{
			dimClrE.ReadNames(bs1, FileVersion.R21);
		}
		if (dimClrT.IsNamedColor)
		{
			dimClrT.ReadNames(bs1, FileVersion.R21);
		}
		// The remaining plain strings follow the dimension colour names. interfereColor names, if
		// any, come last.
		this.hyperlinkBase = bs1.ReadStringWide();
		this.styleSheet = bs1.ReadStringWide();
		this.fingerprintGuid = bs1.ReadStringWide();
		this.versionGuid = bs1.ReadStringWide();
		this.projectName = bs1.ReadStringWide();
		if (interfereColor.IsNamedColor)
		{
			interfereColor.ReadNames(bs1, FileVersion.R21);
		}

		// Switches to the handle stream, which starts right after the string flag bit.
		bs1 = CreateHandleStreamReader(dataBitSize, 20, data);
		this.cLayer = new CompactInteger();
		this.cLayer.ReadValue(bs1);
		this.textStyle = new CompactInteger();
		this.textStyle.ReadValue(bs1);
		this.celType = new CompactInteger();
		this.celType.ReadValue(bs1);
		// cMaterial first appears here, between celType and dimStyle.
		this.cMaterial = new CompactInteger();
		this.cMaterial.ReadValue(bs1);
		this.dimStyle = new CompactInteger();
		this.dimStyle.ReadValue(bs1);
		this.cmlStyle = new CompactInteger();
		this.cmlStyle.ReadValue(bs1);
		this.pUcsName = new CompactInteger();
		this.pUcsName.ReadValue(bs1);
		this.pUcsOrthoRef = new CompactInteger();
		this.pUcsOrthoRef.ReadValue(bs1);
		this.pUcsBase = new CompactInteger();
		this.pUcsBase.ReadValue(bs1);
		this.ucsName = new CompactInteger();
		this.ucsName.ReadValue(bs1);
		this.ucsOrthoRef = new CompactInteger();
		this.ucsOrthoRef.ReadValue(bs1);
		this.ucsBase = new CompactInteger();
		this.ucsBase.ReadValue(bs1);
		this.dimTxSty = new CompactInteger();
		this.dimTxSty.ReadValue(bs1);
		this.dimLdrBlk = new CompactInteger();
		this.dimLdrBlk.ReadValue(bs1);
		this.dimBlk = new CompactInteger();
		this.dimBlk.ReadValue(bs1);
		this.dimBlk1 = new CompactInteger();
		this.dimBlk1.ReadValue(bs1);
		this.dimBlk2 = new CompactInteger();
		this.dimBlk2.ReadValue(bs1);
		// These three dimension handles exist only in the R21 and later handle stream.
		this.dimLType = new CompactInteger();
		this.dimLType.ReadValue(bs1);
		this.dimLTex1 = new CompactInteger();
		this.dimLTex1.ReadValue(bs1);
		this.dimLTex2 = new CompactInteger();
		this.dimLTex2.ReadValue(bs1);
		this.blockControl = new CompactInteger();
		this.blockControl.ReadValue(bs1);
		this.layerControl = new CompactInteger();
		this.layerControl.ReadValue(bs1);
		this.styleControl = new CompactInteger();
		this.styleControl.ReadValue(bs1);
		this.lineTypeControl = new CompactInteger();
		this.lineTypeControl.ReadValue(bs1);
		this.viewControl = new CompactInteger();
		this.viewControl.ReadValue(bs1);
		this.ucsControl = new CompactInteger();
		this.ucsControl.ReadValue(bs1);
		this.vportControl = new CompactInteger();
		this.vportControl.ReadValue(bs1);
		this.appIdControl = new CompactInteger();
		this.appIdControl.ReadValue(bs1);
		this.dimStyleControl = new CompactInteger();
		this.dimStyleControl.ReadValue(bs1);
		this.groupDictionary = new CompactInteger();
		this.groupDictionary.ReadValue(bs1);
		this.mlineStyleDictionary = new CompactInteger();
		this.mlineStyleDictionary.ReadValue(bs1);
		this.namedObjectsDictionary = new CompactInteger();
		this.namedObjectsDictionary.ReadValue(bs1);
		this.layoutsDictionary = new CompactInteger();
		this.layoutsDictionary.ReadValue(bs1);
		this.plotSettingsDictionary = new CompactInteger();
		this.plotSettingsDictionary.ReadValue(bs1);
		this.plotStylesDictionary = new CompactInteger();
		this.plotStylesDictionary.ReadValue(bs1);
		this.materialsDictionary = new CompactInteger();
		this.materialsDictionary.ReadValue(bs1);
		this.colorsDictionary = new CompactInteger();
		this.colorsDictionary.ReadValue(bs1);
		// visualStyleDictionary is new in R21 and ends the dictionary list.
		this.visualStyleDictionary = new CompactInteger();
		this.visualStyleDictionary.ReadValue(bs1);
		// Uses the cePsnType value read earlier from the main stream.
		if (3 == this.cePsnType)
		{
			this.cPsnId = new CompactInteger();
			this.cPsnId.ReadValue(bs1);
		}
		this.paperSpaceBlockRecord = new CompactInteger();
		this.paperSpaceBlockRecord.ReadValue(bs1);
		this.modelSpaceBlockRecord = new CompactInteger();
		this.modelSpaceBlockRecord.ReadValue(bs1);
		this.byLayerLineType = new CompactInteger();
		this.byLayerLineType.ReadValue(bs1);
		this.byBlockLineType = new CompactInteger();
		this.byBlockLineType.ReadValue(bs1);
		this.continuousLineType = new CompactInteger();
		this.continuousLineType.ReadValue(bs1);
		// These three handles are the last values Process21 reads.
		this.interfereObjVs = new CompactInteger();
		this.interfereObjVs.ReadValue(bs1);
		this.interfereVpVs = new CompactInteger();
		this.interfereVpVs.ReadValue(bs1);
		this.dragVs = new CompactInteger();
		this.dragVs.ReadValue(bs1);
	}

	/// <summary>
	/// Writes the R21 layout in one stream: main values, then the string block, its 16-bit length
	/// and a set flag bit, then the handles. Two Int32 placeholders at the start receive the byte
	/// size and the data bit size once the body is complete. Checksum and fixed bytes are handled
	/// as in Write15.
	/// </summary>
	public byte[] Write21()
	{
		BitStream bs = new BitStream();
		bs.StartWriting();
		// Byte-size placeholder, patched at body bytes 0 to 3.
		bs.WriteInt32(0);
		// Bit-size placeholder, patched at body bytes 4 to 7.
		bs.WriteInt32(0);
		bs.WriteDoubleTagged(4.1214856408E+11);
		bs.WriteDoubleTagged(1.0);
		bs.WriteDoubleTagged(1.0);
		bs.WriteDoubleTagged(1.0);
		bs.WriteSmallTagged(24);
		bs.WriteSmallTagged(0);
		bs.WriteOneBit(dimAso);
		bs.WriteOneBit(dimSho);
		bs.WriteOneBit(plineGen);
		bs.WriteOneBit(orthoMode);
		bs.WriteOneBit(regenMode);
		bs.WriteOneBit(fillMode);
		bs.WriteOneBit(qTextMode);
		bs.WriteOneBit(psLtScale);
		bs.WriteOneBit(limCheck);
		bs.WriteOneBit(0);
		bs.WriteOneBit(usrTimer);
		bs.WriteOneBit(skPoly);
		bs.WriteOneBit(angDir);
		bs.WriteOneBit(splFrame);
		bs.WriteOneBit(mirrText);
		bs.WriteOneBit(worldView);
		bs.WriteOneBit(tileMode);
		bs.WriteOneBit(pLimCheck);
		bs.WriteOneBit(visRetain);
		bs.WriteOneBit(dispSilh);
		bs.WriteOneBit(pEllipse);
		bs.WriteCompactSmallInt(proxyGraphics);
		bs.WriteCompactSmallInt(treeDepth);
		bs.WriteCompactSmallInt(lUnits);
		bs.WriteCompactSmallInt(luPrec);
		bs.WriteCompactSmallInt(aUnits);
		bs.WriteCompactSmallInt(auPrec);
		bs.WriteCompactSmallInt(attMode);
		bs.WriteCompactSmallInt(pdMode);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteCompactSmallInt(userI1);
		bs.WriteCompactSmallInt(userI2);
		bs.WriteCompactSmallInt(userI3);
		bs.WriteCompactSmallInt(userI4);
		bs.WriteCompactSmallInt(userI5);
		bs.WriteCompactSmallInt(splineSegs);
		bs.WriteCompactSmallInt(surfU);
		bs.WriteCompactSmallInt(surfV);
		bs.WriteCompactSmallInt(surfType);
		bs.WriteCompactSmallInt(surfTab1);
		bs.WriteCompactSmallInt(surfTab2);
		bs.WriteCompactSmallInt(splineType);
		bs.WriteCompactSmallInt(shadEdge);
		bs.WriteCompactSmallInt(shadeDif);
		bs.WriteCompactSmallInt(unitMode);
		bs.WriteCompactSmallInt(maxActVp);
		bs.WriteCompactSmallInt(isolines);
		bs.WriteCompactSmallInt(cmlJust);
		bs.WriteCompactSmallInt(textQlty);
		bs.WriteDoubleTagged(ltScale);
		bs.WriteDoubleTagged(textSize);
		bs.WriteDoubleTagged(traceWid);
		bs.WriteDoubleTagged(sketchInc);
		bs.WriteDoubleTagged(filletRad);
		bs.WriteDoubleTagged(thickness);
		bs.WriteDoubleTagged(angBase);
		bs.WriteDoubleTagged(pdSize);
		bs.WriteDoubleTagged(plineWid);
		bs.WriteDoubleTagged(userR1);
		bs.WriteDoubleTagged(userR2);
		bs.WriteDoubleTagged(userR3);
		bs.WriteDoubleTagged(userR4);
		bs.WriteDoubleTagged(userR5);
		bs.WriteDoubleTagged(chamferA);
		bs.WriteDoubleTagged(chamferB);
		bs.WriteDoubleTagged(chamferC);
		bs.WriteDoubleTagged(chamferD);
		bs.WriteDoubleTagged(facetRes);
		bs.WriteDoubleTagged(cmlScale);
		bs.WriteDoubleTagged(celtScale);
		// stringStart, stringEnd and handleStart record bit positions. From them the method
		// derives the length field and the stored data bit size.
		int j, stringStart, stringEnd, stringLength, handleStart;

		double integerPart = Math.Floor(tdCreate);
		double fractionPart = tdCreate - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		integerPart = Math.Floor(tdUpdate);
		fractionPart = tdUpdate - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		integerPart = Math.Floor(tdInDwg);
		fractionPart = tdInDwg - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		integerPart = Math.Floor(tdUsrTimer);
		fractionPart = tdUsrTimer - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		// Only the colour value goes here. Its names go into the string block below.
		ceColor.WriteTo(bs);
		this.handSeed.WriteValue(bs);
		bs.WriteDoubleTagged(psVpScale);
		bs.WritePoint3dDouble(pInsBase);
		bs.WritePoint3dDouble(pExtMin);
		bs.WritePoint3dDouble(pExtMax);
		bs.WritePoint2dRaw(pLimMin);
		bs.WritePoint2dRaw(pLimMax);
		bs.WriteDoubleTagged(pElevation);
		bs.WritePoint3dDouble(pUcsOrg);
		bs.WritePoint3dDouble(pUcsXDir);
		bs.WritePoint3dDouble(pUcsYDir);
		bs.WriteCompactSmallInt(pUcsOrthoView);
		bs.WritePoint3dDouble(pUcsOrgTop);
		bs.WritePoint3dDouble(pUcsOrgBottom);
		bs.WritePoint3dDouble(pUcsOrgLeft);
		bs.WritePoint3dDouble(pUcsOrgRight);
		bs.WritePoint3dDouble(pUcsOrgFront);
		bs.WritePoint3dDouble(pUcsOrgBack);
		bs.WritePoint3dDouble(insBase);
		bs.WritePoint3dDouble(extMin);
		bs.WritePoint3dDouble(extMax);
		bs.WritePoint2dRaw(limMin);
		bs.WritePoint2dRaw(limMax);
		bs.WriteDoubleTagged(elevation);
		bs.WritePoint3dDouble(ucsOrg);
		bs.WritePoint3dDouble(ucsXDir);
		bs.WritePoint3dDouble(ucsYDir);
		bs.WriteCompactSmallInt(ucsOrthoView);
		bs.WritePoint3dDouble(ucsOrgTop);
		bs.WritePoint3dDouble(ucsOrgBottom);
		bs.WritePoint3dDouble(ucsOrgLeft);
		bs.WritePoint3dDouble(ucsOrgRight);
		bs.WritePoint3dDouble(ucsOrgFront);
		bs.WritePoint3dDouble(ucsOrgBack);
		bs.WriteDoubleTagged(dimScale);
		bs.WriteDoubleTagged(dimAsz);
		bs.WriteDoubleTagged(dimExo);
		bs.WriteDoubleTagged(dimDli);
		bs.WriteDoubleTagged(dimExe);
		bs.WriteDoubleTagged(dimRnd);
		bs.WriteDoubleTagged(dimDle);
		bs.WriteDoubleTagged(dimTp);
		bs.WriteDoubleTagged(dimTm);
		bs.WriteDoubleTagged(dimFxl);
		bs.WriteDoubleTagged(dimJogAng);
		bs.WriteCompactSmallInt(dimTFill);
		dimTFillClr.WriteTo(bs);
		bs.WriteOneBit(dimTol);
		bs.WriteOneBit(dimLim);
		bs.WriteOneBit(dimTih);
		bs.WriteOneBit(dimToh);
		bs.WriteOneBit(dimSe1);
		bs.WriteOneBit(dimSe2);
		bs.WriteCompactSmallInt(dimTad);
		bs.WriteCompactSmallInt(dimZin);
		bs.WriteCompactSmallInt(dimAZin);
		bs.WriteCompactSmallInt(dimArcSym);
		bs.WriteDoubleTagged(dimTxt);
		bs.WriteDoubleTagged(dimCen);
		bs.WriteDoubleTagged(dimTsz);
		bs.WriteDoubleTagged(dimAltF);
		bs.WriteDoubleTagged(dimLFac);
		bs.WriteDoubleTagged(dimTvp);
		bs.WriteDoubleTagged(dimTFac);
		bs.WriteDoubleTagged(dimGap);
		bs.WriteDoubleTagged(dimAltRnd);
		bs.WriteOneBit(dimAlt);
		bs.WriteCompactSmallInt(dimAltD);
		bs.WriteOneBit(dimTofl);
		bs.WriteOneBit(dimSah);
		bs.WriteOneBit(dimTix);
		bs.WriteOneBit(dimSoxd);
		dimClrD.WriteTo(bs);
		dimClrE.WriteTo(bs);
		dimClrT.WriteTo(bs);
		bs.WriteCompactSmallInt(dimADec);
		bs.WriteCompactSmallInt(dimDec);
		bs.WriteCompactSmallInt(dimTDec);
		bs.WriteCompactSmallInt(dimAltU);
		bs.WriteCompactSmallInt(dimAltTD);
		bs.WriteCompactSmallInt(dimAUnit);
		bs.WriteCompactSmallInt(dimFrac);
		bs.WriteCompactSmallInt(dimLUnit);
		bs.WriteCompactSmallInt(dimDSep);
		bs.WriteCompactSmallInt(dimTMove);
		bs.WriteCompactSmallInt(dimJust);
		bs.WriteOneBit(dimSd1);
		bs.WriteOneBit(dimSd2);
		bs.WriteCompactSmallInt(dimTolJ);
		bs.WriteCompactSmallInt(dimTZin);
		bs.WriteCompactSmallInt(dimAltZ);
		bs.WriteCompactSmallInt(dimAltTZ);
		bs.WriteOneBit(dimUpt);
		bs.WriteCompactSmallInt(dimATFit);
		bs.WriteOneBit(dimFxlOn);
		bs.WriteCompactSmallInt(dimLwd);
		bs.WriteCompactSmallInt(dimLwe);
		bs.WriteCompactSmallInt(tStackAlign);
		bs.WriteCompactSmallInt(tStackSize);
		int flagsBits = 0;
		flagsBits |= celWeight & 31;
		if (extNames == 1) flagsBits |= 0x00000800;
		if (lwDisplay == 0) flagsBits |= 0x00000200;
		if (oleStartup == 1) flagsBits |= 0x00004000;
		flagsBits |= ((this.endCaps & 3) << 5);
		flagsBits |= ((this.joinStyle & 3) << 7);
		if (xEdit == 0) flagsBits |= 0x00000400;
		if (pStyleMode == 1) flagsBits |= 0x00002000;
		bs.WriteSmallTagged(flagsBits);
		bs.WriteCompactSmallInt(insUnits);
		bs.WriteCompactSmallInt(cePsnType);
		bs.WriteByte((byte)sortEnts);
		bs.WriteByte((byte)indexCtl);
		bs.WriteByte((byte)hideText);
		bs.WriteByte((byte)xClipFrame);
		bs.WriteByte((byte)dimAssoc);
		bs.WriteByte((byte)haloGap);
		bs.WriteCompactSmallInt(obscuredColor);
		bs.WriteCompactSmallInt(intersectionColor);
		bs.WriteByte((byte)obscuredLType);
		bs.WriteByte((byte)intersectionDisplay);
		// The constants after cameraDisplay fill the three slots Process21 reads and drops.
		bs.WriteOneBit(cameraDisplay);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(10);
		bs.WriteDoubleTagged(1.0);
		bs.WriteDoubleTagged(stepsPerSec);
		bs.WriteDoubleTagged(stepSize);
		bs.WriteDoubleTagged(dwfPrecision);
		bs.WriteDoubleTagged(lensLength);
		bs.WriteDoubleTagged(cameraHeight);
		bs.WriteByte((byte)solidHist);
		bs.WriteByte((byte)showHist);
		bs.WriteDoubleTagged(psolWidth);
		bs.WriteDoubleTagged(psolHeight);
		bs.WriteDoubleTagged(loftAng1);
		bs.WriteDoubleTagged(loftAng2);
		bs.WriteDoubleTagged(loftMag1);
		bs.WriteDoubleTagged(loftMag2);
		bs.WriteCompactSmallInt(loftParam);
		bs.WriteByte((byte)loftNormals);
		bs.WriteDoubleTagged(latitude);
		bs.WriteDoubleTagged(longitude);
		bs.WriteDoubleTagged(northDirection);
		bs.WriteSmallTagged(timeZone);
		bs.WriteByte((byte)lightGlyphDisplay);
		bs.WriteByte((byte)tileModeLightSynch);
		bs.WriteByte((byte)dwfFrame);
		bs.WriteByte((byte)dgnFrame);
		// Fills the bit Process21 reads and drops before interfereColor.
		bs.WriteOneBit(1);
		interfereColor.WriteTo(bs);
		bs.WriteByte((byte)cShadow);
		bs.WriteDoubleTagged(shadowPlaneLocation);
		// Bit position where the string block starts. Everything written up to stringEnd counts
		// toward the length stored after it.
		stringStart = bs.GetBitPosition();
		// Fills the four leading string slots that the readers discard.
		bs.WriteStringWide(StringLookup.GetString(-704704917));
		bs.WriteStringWide(string.Empty);
		bs.WriteStringWide(string.Empty);
		bs.WriteStringWide(string.Empty);
		bs.WriteStringWide(menuName);
		// Name data goes at the same points where Process21 reads it: ceColor after menuName, the
		// four dimension colours after dimAPost, and interfereColor last.
		ceColor.WriteNames(bs, FileVersion.R21);
		bs.WriteStringWide(dimPost);
		bs.WriteStringWide(dimAPost);
		dimTFillClr.WriteNames(bs, FileVersion.R21);
		dimClrD.WriteNames(bs, FileVersion.R21);
		dimClrE.WriteNames(bs, FileVersion.R21);
		dimClrT.WriteNames(bs, FileVersion.R21);
		bs.WriteStringWide(hyperlinkBase);
		bs.WriteStringWide(styleSheet);
		bs.WriteStringWide(fingerprintGuid);
		bs.WriteStringWide(versionGuid);
		bs.WriteStringWide(projectName);
		interfereColor.WriteNames(bs, FileVersion.R21);
		// stringLength is in bits, the unit CreateStringStreamReader subtracts. Only the single
		// 16-bit form is written. The reader treats it as the full size whenever bit 15 is clear,
		// which holds for string blocks under 32768 bits.
		stringEnd = bs.GetBitPosition();
		stringLength = stringEnd - stringStart;
		bs.WriteUInt16(stringLength);
		// Flag set to 1 so that the reader looks for strings. It is the last bit of the data
		// section.
		bs.WriteOneBit(1);
		// The bit just after the flag, counted from the start of the body including both
		// placeholders.
		handleStart = bs.GetBitPosition();
		this.cLayer.WriteValue(bs);
		this.textStyle.WriteValue(bs);
		this.celType.WriteValue(bs);
		this.cMaterial.WriteValue(bs);
		this.dimStyle.WriteValue(bs);
		this.cmlStyle.WriteValue(bs);
		this.pUcsName.WriteValue(bs);
		this.pUcsOrthoRef.WriteValue(bs);
		this.pUcsBase.WriteValue(bs);
		this.ucsName.WriteValue(bs);
		this.ucsOrthoRef.WriteValue(bs);
		this.ucsBase.WriteValue(bs);
		this.dimTxSty.WriteValue(bs);
		this.dimLdrBlk.WriteValue(bs);
		this.dimBlk.WriteValue(bs);
		this.dimBlk1.WriteValue(bs);
		this.dimBlk2.WriteValue(bs);
		this.dimLType.WriteValue(bs);
		this.dimLTex1.WriteValue(bs);
		this.dimLTex2.WriteValue(bs);
		this.blockControl.WriteValue(bs);
		this.layerControl.WriteValue(bs);
		this.styleControl.WriteValue(bs);
		this.lineTypeControl.WriteValue(bs);
		this.viewControl.WriteValue(bs);
		this.ucsControl.WriteValue(bs);
		this.vportControl.WriteValue(bs);
		this.appIdControl.WriteValue(bs);
		this.dimStyleControl.WriteValue(bs);
		this.groupDictionary.WriteValue(bs);
		this.mlineStyleDictionary.WriteValue(bs);
		this.namedObjectsDictionary.WriteValue(bs);
		this.layoutsDictionary.WriteValue(bs);
		this.plotSettingsDictionary.WriteValue(bs);
		this.plotStylesDictionary.WriteValue(bs);
		this.materialsDictionary.WriteValue(bs);
		this.colorsDictionary.WriteValue(bs);
		this.visualStyleDictionary.WriteValue(bs);
		// Uses the same test as Process21, so the handle is written exactly when it will be read.
		if (3 == cePsnType)
		{
			this.cPsnId.WriteValue(bs);
		}
		this.paperSpaceBlockRecord.WriteValue(bs);
		this.modelSpaceBlockRecord.WriteValue(bs);
		this.byLayerLineType.WriteValue(bs);
		this.byBlockLineType.WriteValue(bs);
		this.continuousLineType.WriteValue(bs);
		this.interfereObjVs.WriteValue(bs);
		this.interfereVpVs.WriteValue(bs);
		this.dragVs.WriteValue(bs);
		// Trailing values that Process21 does not read, identical to those in Write18.
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteOneBit(0);
		byte[] body = bs.FinishWriting();
		bs = new BitStream();
		bs.StartWriting();
		// As in R15, the byte size leaves out only the first 4 bytes.
		bs.WriteInt32(body.Length - 4);
		byte[] sizeBytes = bs.FinishWriting();
		bs = new BitStream();
		bs.StartWriting();
		// Subtracting 32 makes the bit size relative to body byte 4, which is byte 20 of the final
		// array and the startByte Process21 passes to both finders. Example: handleStart 1032
		// stores 1000. The reader then finds the flag 999 bits after byte 20, at absolute bit
		// 1159, which is body bit 1031.
		bs.WriteInt32(handleStart - 32);
		byte[] bitSizeBytes = bs.FinishWriting();
		// Both patches must land before the CRC is computed, because the checksum covers these
		// bytes.
		body[0] = sizeBytes[0];
		body[1] = sizeBytes[1];
		body[2] = sizeBytes[2];
		body[3] = sizeBytes[3];
		body[4] = bitSizeBytes[0];
		body[5] = bitSizeBytes[1];
		body[6] = bitSizeBytes[2];
		body[7] = bitSizeBytes[3];
		// Computed after patching, so the checksum matches the final size values.
		Crc16Calculator maCrc = new Crc16Calculator(body, body.Length, 0xc0c1);
		ushort crcValue = maCrc.ComputeSum();
		bs = new BitStream();
		bs.StartWriting();
		bs.WriteUInt16((int)crcValue);
		byte[] crcBytes = bs.FinishWriting();
		// Same final layout as the other writers, with the checksum directly after the body.
		byte[] array = new byte[16 + body.Length + 2 + 16];
		array[0] = 207;
		array[1] = 123;
		array[2] = 31;
		array[3] = 35;
		array[4] = 253;
		array[5] = 222;
		array[6] = 56;
		array[7] = 169;
		array[8] = 95;
		array[9] = 124;
		array[10] = 104;
		array[11] = 184;
		array[12] = 78;
		array[13] = 109;
		array[14] = 51;
		array[15] = 95;
		for (j = 0; j < body.Length; j++)
			array[16 + j] = body[j];
		array[body.Length + 16] = crcBytes[0];
		array[body.Length + 17] = crcBytes[1];
		array[body.Length + 18] = 48;
		array[body.Length + 19] = 132;
		array[body.Length + 20] = 224;
		array[body.Length + 21] = 220;
		array[body.Length + 22] = 2;
		array[body.Length + 23] = 33;
		array[body.Length + 24] = 199;
		array[body.Length + 25] = 86;
		array[body.Length + 26] = 160;
		array[body.Length + 27] = 131;
		array[body.Length + 28] = 151;
		array[body.Length + 29] = 71;
		array[body.Length + 30] = 177;
		array[body.Length + 31] = 146;
		array[body.Length + 32] = 204;
		array[body.Length + 33] = 160;

		return array;
	}

	/// <summary>
	/// Reads the R24 layout: the R21 structure plus a few extra dimension values and strings. A
	/// maintenanceVersion above 3 adds a 4-byte word after the size field. That word shifts the
	/// checksum range, the position of dataBitSize and the startByte of both finders from 20 to 24.
	/// </summary>
	private void Process24(byte[] data, int maintenanceVersion)
	{
		BitStream bs1;
		int dataBitSize, size;
		double afl, dividend;
		#region check Integrity
		if (this.checkLevel != IntegrityCheckLevel.None)
		{
			BitStream bs = new BitStream(data);
			bs.ReadUniqueId();
			int curpos = bs.ReadInt32();
			// With the extra word, the body after the first 8 bytes is curpos long, so the
			// checksum lies curpos + 4 bytes past the size field.
			if (maintenanceVersion > 3)
			{
				bs.SkipBytes(curpos + 4);
			}
			else
			{
				bs.SkipBytes(curpos);
			}
			Crc16Calculator maCrc;
			int checksum1 = bs.ReadUInt16();
			if (maintenanceVersion > 3)
			{
				// The checksum range covers the size field, the extra word and the body: curpos +
				// 8 bytes from offset 16.
				maCrc = new Crc16Calculator(data, 16L, curpos + 8, 0xc0c1);
			}
			else
			{
				maCrc = new Crc16Calculator(data, 16L, curpos + 4, 0xc0c1);
			}
			int checksum2 = maCrc.ComputeSum();
			if (checksum1 != checksum2)
			{
				throw new FileCorruptException(StringLookup.GetString(-704704999));
			}
		}
		#endregion

		bs1 = new BitStream(data);
		bs1.ReadUniqueId();
		size = bs1.ReadInt32();
		if (maintenanceVersion > 3)
		{
			// The extra word is read and ignored. It only moves the stream past the slot.
			bs1.ReadInt32();
		}
		// Counted from byte 24 or 20, matching the startByte chosen below.
		dataBitSize = bs1.ReadInt32();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		this.dimAso = bs1.ReadOneBit();
		this.dimSho = bs1.ReadOneBit();
		this.plineGen = bs1.ReadOneBit();
		this.orthoMode = bs1.ReadOneBit();
		this.regenMode = bs1.ReadOneBit();
		this.fillMode = bs1.ReadOneBit();
		this.qTextMode = bs1.ReadOneBit();
		this.psLtScale = bs1.ReadOneBit();
		this.limCheck = bs1.ReadOneBit();
		bs1.ReadOneBit();
		this.usrTimer = bs1.ReadOneBit();
		this.skPoly = bs1.ReadOneBit();
		this.angDir = bs1.ReadOneBit();
		this.splFrame = bs1.ReadOneBit();
		this.mirrText = bs1.ReadOneBit();
		this.worldView = bs1.ReadOneBit();
		this.tileMode = bs1.ReadOneBit();
		this.pLimCheck = bs1.ReadOneBit();
		this.visRetain = bs1.ReadOneBit();
		this.dispSilh = bs1.ReadOneBit();
		this.pEllipse = bs1.ReadOneBit();
		this.proxyGraphics = bs1.ReadCompactSmallInt();
		this.treeDepth = bs1.ReadCompactSmallInt();
		this.lUnits = bs1.ReadCompactSmallInt();
		this.luPrec = bs1.ReadCompactSmallInt();
		this.aUnits = bs1.ReadCompactSmallInt();
		this.auPrec = bs1.ReadCompactSmallInt();
		this.attMode = bs1.ReadCompactSmallInt();
		this.pdMode = bs1.ReadCompactSmallInt();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		this.userI1 = bs1.ReadCompactSmallInt();
		this.userI2 = bs1.ReadCompactSmallInt();
		this.userI3 = bs1.ReadCompactSmallInt();
		this.userI4 = bs1.ReadCompactSmallInt();
		this.userI5 = bs1.ReadCompactSmallInt();
		this.splineSegs = bs1.ReadCompactSmallInt();
		this.surfU = bs1.ReadCompactSmallInt();
		this.surfV = bs1.ReadCompactSmallInt();
		this.surfType = bs1.ReadCompactSmallInt();
		this.surfTab1 = bs1.ReadCompactSmallInt();
		this.surfTab2 = bs1.ReadCompactSmallInt();
		this.splineType = bs1.ReadCompactSmallInt();
		this.shadEdge = bs1.ReadCompactSmallInt();
		this.shadeDif = bs1.ReadCompactSmallInt();
		this.unitMode = bs1.ReadCompactSmallInt();
		this.maxActVp = bs1.ReadCompactSmallInt();
		this.isolines = bs1.ReadCompactSmallInt();
		this.cmlJust = bs1.ReadCompactSmallInt();
		this.textQlty = bs1.ReadCompactSmallInt();
		this.ltScale = bs1.ReadDoubleTagged();
		this.textSize = bs1.ReadDoubleTagged();
		this.traceWid = bs1.ReadDoubleTagged();
		this.sketchInc = bs1.ReadDoubleTagged();
		this.filletRad = bs1.ReadDoubleTagged();
		this.thickness = bs1.ReadDoubleTagged();
		this.angBase = bs1.ReadDoubleTagged();
		this.pdSize = bs1.ReadDoubleTagged();
		this.plineWid = bs1.ReadDoubleTagged();
		this.userR1 = bs1.ReadDoubleTagged();
		this.userR2 = bs1.ReadDoubleTagged();
		this.userR3 = bs1.ReadDoubleTagged();
		this.userR4 = bs1.ReadDoubleTagged();
		this.userR5 = bs1.ReadDoubleTagged();
		this.chamferA = bs1.ReadDoubleTagged();
		this.chamferB = bs1.ReadDoubleTagged();
		this.chamferC = bs1.ReadDoubleTagged();
		this.chamferD = bs1.ReadDoubleTagged();
		this.facetRes = bs1.ReadDoubleTagged();
		this.cmlScale = bs1.ReadDoubleTagged();
		this.celtScale = bs1.ReadDoubleTagged();
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdCreate = afl + dividend;
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdUpdate = afl + dividend;
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdInDwg = afl + dividend;
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdUsrTimer = afl + dividend;
		this.ceColor.ReadFrom(bs1);
		this.handSeed = new CompactInteger();
		this.handSeed.ReadValue(bs1);
		this.psVpScale = bs1.ReadDoubleTagged();
		this.pInsBase = bs1.ReadPoint3dDouble();
		this.pExtMin = bs1.ReadPoint3dDouble();
		this.pExtMax = bs1.ReadPoint3dDouble();
		this.pLimMin = bs1.ReadPoint2dRaw();
		this.pLimMax = bs1.ReadPoint2dRaw();
		this.pElevation = bs1.ReadDoubleTagged();
		this.pUcsOrg = bs1.ReadPoint3dDouble();
		this.pUcsXDir = bs1.ReadPoint3dDouble();
		this.pUcsYDir = bs1.ReadPoint3dDouble();
		this.pUcsOrthoView = bs1.ReadCompactSmallInt();
		this.pUcsOrgTop = bs1.ReadPoint3dDouble();
		this.pUcsOrgBottom = bs1.ReadPoint3dDouble();
		this.pUcsOrgLeft = bs1.ReadPoint3dDouble();
		this.pUcsOrgRight = bs1.ReadPoint3dDouble();
		this.pUcsOrgFront = bs1.ReadPoint3dDouble();
		this.pUcsOrgBack = bs1.ReadPoint3dDouble();
		this.insBase = bs1.ReadPoint3dDouble();
		this.extMin = bs1.ReadPoint3dDouble();
		this.extMax = bs1.ReadPoint3dDouble();
		this.limMin = bs1.ReadPoint2dRaw();
		this.limMax = bs1.ReadPoint2dRaw();
		this.elevation = bs1.ReadDoubleTagged();
		this.ucsOrg = bs1.ReadPoint3dDouble();
		this.ucsXDir = bs1.ReadPoint3dDouble();
		this.ucsYDir = bs1.ReadPoint3dDouble();
		this.ucsOrthoView = bs1.ReadCompactSmallInt();
		this.ucsOrgTop = bs1.ReadPoint3dDouble();
		this.ucsOrgBottom = bs1.ReadPoint3dDouble();
		this.ucsOrgLeft = bs1.ReadPoint3dDouble();
		this.ucsOrgRight = bs1.ReadPoint3dDouble();
		this.ucsOrgFront = bs1.ReadPoint3dDouble();
		this.ucsOrgBack = bs1.ReadPoint3dDouble();
		this.dimScale = bs1.ReadDoubleTagged();
		this.dimAsz = bs1.ReadDoubleTagged();
		this.dimExo = bs1.ReadDoubleTagged();
		this.dimDli = bs1.ReadDoubleTagged();
		this.dimExe = bs1.ReadDoubleTagged();
		this.dimRnd = bs1.ReadDoubleTagged();
		this.dimDle = bs1.ReadDoubleTagged();
		this.dimTp = bs1.ReadDoubleTagged();
		this.dimTm = bs1.ReadDoubleTagged();
		this.dimFxl = bs1.ReadDoubleTagged();
		this.dimJogAng = bs1.ReadDoubleTagged();
		this.dimTFill = bs1.ReadCompactSmallInt();
		this.dimTFillClr.ReadFrom(bs1);
		this.dimTol = bs1.ReadOneBit();
		this.dimLim = bs1.ReadOneBit();
		this.dimTih = bs1.ReadOneBit();
		this.dimToh = bs1.ReadOneBit();
		this.dimSe1 = bs1.ReadOneBit();
		this.dimSe2 = bs1.ReadOneBit();
		this.dimTad = bs1.ReadCompactSmallInt();
		this.dimZin = bs1.ReadCompactSmallInt();
		this.dimAZin = bs1.ReadCompactSmallInt();
		this.dimArcSym = bs1.ReadCompactSmallInt();
		this.dimTxt = bs1.ReadDoubleTagged();
		this.dimCen = bs1.ReadDoubleTagged();
		this.dimTsz = bs1.ReadDoubleTagged();
		this.dimAltF = bs1.ReadDoubleTagged();
		this.dimLFac = bs1.ReadDoubleTagged();
		this.dimTvp = bs1.ReadDoubleTagged();
		this.dimTFac = bs1.ReadDoubleTagged();
		this.dimGap = bs1.ReadDoubleTagged();
		this.dimAltRnd = bs1.ReadDoubleTagged();
		this.dimAlt = bs1.ReadOneBit();
		this.dimAltD = bs1.ReadCompactSmallInt();
		this.dimTofl = bs1.ReadOneBit();
		this.dimSah = bs1.ReadOneBit();
		this.dimTix = bs1.ReadOneBit();
		this.dimSoxd = bs1.ReadOneBit();
		this.dimClrD.ReadFrom(bs1);
		this.dimClrE.ReadFrom(bs1);
		this.dimClrT.ReadFrom(bs1);
		this.dimADec = bs1.ReadCompactSmallInt();
		this.dimDec = bs1.ReadCompactSmallInt();
		this.dimTDec = bs1.ReadCompactSmallInt();
		this.dimAltU = bs1.ReadCompactSmallInt();
		this.dimAltTD = bs1.ReadCompactSmallInt();
		this.dimAUnit = bs1.ReadCompactSmallInt();
		this.dimFrac = bs1.ReadCompactSmallInt();
		this.dimLUnit = bs1.ReadCompactSmallInt();
		this.dimDSep = bs1.ReadCompactSmallInt();
		this.dimTMove = bs1.ReadCompactSmallInt();
		this.dimJust = bs1.ReadCompactSmallInt();
		this.dimSd1 = bs1.ReadOneBit();
		this.dimSd2 = bs1.ReadOneBit();
		this.dimTolJ = bs1.ReadCompactSmallInt();
		this.dimTZin = bs1.ReadCompactSmallInt();
		this.dimAltZ = bs1.ReadCompactSmallInt();
		this.dimAltTZ = bs1.ReadCompactSmallInt();
		this.dimUpt = bs1.ReadOneBit();
		this.dimATFit = bs1.ReadCompactSmallInt();
		// dimTxtDirection, dimAltMzf and dimMzf are new in R24 and sit between dimFxlOn and
		// dimLwd.
		this.dimFxlOn = bs1.ReadOneBit();
		this.dimTxtDirection = bs1.ReadOneBit();
		this.dimAltMzf = bs1.ReadDoubleTagged();
		this.dimMzf = bs1.ReadDoubleTagged();
		this.dimLwd = bs1.ReadCompactSmallInt();
		this.dimLwe = bs1.ReadCompactSmallInt();
		this.tStackAlign = bs1.ReadCompactSmallInt();
		this.tStackSize = bs1.ReadCompactSmallInt();
		this.flags = bs1.ReadSmallTagged();
		this.celWeight = this.flags & 31;
		this.extNames = (this.flags & 0x800) == 0 ? 0 : 1;
		this.lwDisplay = (this.flags & 0x200) == 0 ? 1 : 0;
		this.oleStartup = (this.flags & 0x4000) == 0 ? 0 : 1;
		this.endCaps = (this.flags & 0x60) >> 5;
		this.joinStyle = (this.flags & 0x180) >> 7;
		this.xEdit = (this.flags & 0x400) == 0 ? 1 : 0;
		this.pStyleMode = (this.flags & 0x2000) == 0 ? 0 : 1;
		this.insUnits = bs1.ReadCompactSmallInt();
		this.cePsnType = bs1.ReadCompactSmallInt();
		this.sortEnts = bs1.ReadByte();
		this.indexCtl = bs1.ReadByte();
		this.hideText = bs1.ReadByte();
		this.xClipFrame = bs1.ReadByte();
		this.dimAssoc = bs1.ReadByte();
		this.haloGap = bs1.ReadByte();
		this.obscuredColor = bs1.ReadCompactSmallInt();
		this.intersectionColor = bs1.ReadCompactSmallInt();
		this.obscuredLType = bs1.ReadByte();
		this.intersectionDisplay = bs1.ReadByte();
		this.cameraDisplay = bs1.ReadOneBit();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadDoubleTagged();
		this.stepsPerSec = bs1.ReadDoubleTagged();
		this.stepSize = bs1.ReadDoubleTagged();
		this.dwfPrecision = bs1.ReadDoubleTagged();
		this.lensLength = bs1.ReadDoubleTagged();
		this.cameraHeight = bs1.ReadDoubleTagged();
		this.solidHist = bs1.ReadByte();
		this.showHist = bs1.ReadByte();
		this.psolWidth = bs1.ReadDoubleTagged();
		this.psolHeight = bs1.ReadDoubleTagged();
		this.loftAng1 = bs1.ReadDoubleTagged();
		this.loftAng2 = bs1.ReadDoubleTagged();
		this.loftMag1 = bs1.ReadDoubleTagged();
		this.loftMag2 = bs1.ReadDoubleTagged();
		this.loftParam = bs1.ReadCompactSmallInt();
		this.loftNormals = bs1.ReadByte();
		this.latitude = bs1.ReadDoubleTagged();
		this.longitude = bs1.ReadDoubleTagged();
		this.northDirection = bs1.ReadDoubleTagged();
		this.timeZone = bs1.ReadSmallTagged();
		this.lightGlyphDisplay = bs1.ReadByte();
		this.tileModeLightSynch = bs1.ReadByte();
		this.dwfFrame = bs1.ReadByte();
		this.dgnFrame = bs1.ReadByte();
		bs1.ReadOneBit();
		this.interfereColor.ReadFrom(bs1);
		this.cShadow = bs1.ReadByte();
		this.shadowPlaneLocation = bs1.ReadDoubleTagged();

		// The string block is located from byte 24 when the extra header word is present,
		// otherwise from byte 20 as in R21.
		if (maintenanceVersion > 3)
		{
			bs1 = CreateStringStreamReader(dataBitSize, 24, data);
		}
		else
		{
			bs1 = CreateStringStreamReader(dataBitSize, 20, data);
		}
		bs1.ReadStringWide();
		bs1.ReadStringWide();
		bs1.ReadStringWide();
		bs1.ReadStringWide();
		this.menuName = bs1.ReadStringWide();
		if (ceColor.IsNamedColor)
		{
			ceColor.ReadNames(bs1, FileVersion.R24);
		}
		this.dimPost = bs1.ReadStringWide();
		this.dimAPost = bs1.ReadStringWide();
		if (dimTFillClr.IsNamedColor)
		{
			dimTFillClr.ReadNames(bs1, FileVersion.R24);
		}
		if (dimClrD.IsNamedColor)
		{
			dimClrD.ReadNames(bs1, FileVersion.R24);
		}
		if (dimClrE.IsNamedColor)
		{
			dimClrE.ReadNames(bs1, FileVersion.R24);
		}
		if (dimClrT.IsNamedColor)
		{
			dimClrT.ReadNames(bs1, FileVersion.R24);
		}
		// Two strings new in R24, placed after the name data of the dimension colours.
		this.dimAltMzs = bs1.ReadStringWide();
		this.dimMzs = bs1.ReadStringWide();
		this.hyperlinkBase = bs1.ReadStringWide();
		this.styleSheet = bs1.ReadStringWide();
		this.fingerprintGuid = bs1.ReadStringWide();
		this.versionGuid = bs1.ReadStringWide();
		this.projectName = bs1.ReadStringWide();
		if (interfereColor.IsNamedColor)
		{
			interfereColor.ReadNames(bs1, FileVersion.R24);
		}

		// Uses the same start byte as the string block, so both finders agree on where dataBitSize
		// begins.
		if (maintenanceVersion > 3)
		{
			bs1 = CreateHandleStreamReader(dataBitSize, 24, data);
		}
		else
		{
			bs1 = CreateHandleStreamReader(dataBitSize, 20, data);
		}
		this.cLayer = new CompactInteger();
		this.cLayer.ReadValue(bs1);
		this.textStyle = new CompactInteger();
		this.textStyle.ReadValue(bs1);
		this.celType = new CompactInteger();
		this.celType.ReadValue(bs1);
		this.cMaterial = new CompactInteger();
		this.cMaterial.ReadValue(bs1);
		this.dimStyle = new CompactInteger();
		this.dimStyle.ReadValue(bs1);
		this.cmlStyle = new CompactInteger();
		this.cmlStyle.ReadValue(bs1);
		this.pUcsName = new CompactInteger();
		this.pUcsName.ReadValue(bs1);
		this.pUcsOrthoRef = new CompactInteger();
		this.pUcsOrthoRef.ReadValue(bs1);
		this.pUcsBase = new CompactInteger();
		this.pUcsBase.ReadValue(bs1);
		this.ucsName = new CompactInteger();
		this.ucsName.ReadValue(bs1);
		this.ucsOrthoRef = new CompactInteger();
		this.ucsOrthoRef.ReadValue(bs1);
		this.ucsBase = new CompactInteger();
		this.ucsBase.ReadValue(bs1);
		this.dimTxSty = new CompactInteger();
		this.dimTxSty.ReadValue(bs1);
		this.dimLdrBlk = new CompactInteger();
		this.dimLdrBlk.ReadValue(bs1);
		this.dimBlk = new CompactInteger();
		this.dimBlk.ReadValue(bs1);
		this.dimBlk1 = new CompactInteger();
		this.dimBlk1.ReadValue(bs1);
		this.dimBlk2 = new CompactInteger();
		this.dimBlk2.ReadValue(bs1);
		this.dimLType = new CompactInteger();
		this.dimLType.ReadValue(bs1);
		this.dimLTex1 = new CompactInteger();
		this.dimLTex1.ReadValue(bs1);
		this.dimLTex2 = new CompactInteger();
		this.dimLTex2.ReadValue(bs1);
		this.blockControl = new CompactInteger();
		this.blockControl.ReadValue(bs1);
		this.layerControl = new CompactInteger();
		this.layerControl.ReadValue(bs1);
		this.styleControl = new CompactInteger();
		this.styleControl.ReadValue(bs1);
		this.lineTypeControl = new CompactInteger();
		this.lineTypeControl.ReadValue(bs1);
		this.viewControl = new CompactInteger();
		this.viewControl.ReadValue(bs1);
		this.ucsControl = new CompactInteger();
		this.ucsControl.ReadValue(bs1);
		this.vportControl = new CompactInteger();
		this.vportControl.ReadValue(bs1);
		this.appIdControl = new CompactInteger();
		this.appIdControl.ReadValue(bs1);
		this.dimStyleControl = new CompactInteger();
		this.dimStyleControl.ReadValue(bs1);
		this.groupDictionary = new CompactInteger();
		this.groupDictionary.ReadValue(bs1);
		this.mlineStyleDictionary = new CompactInteger();
		this.mlineStyleDictionary.ReadValue(bs1);
		this.namedObjectsDictionary = new CompactInteger();
		this.namedObjectsDictionary.ReadValue(bs1);
		this.layoutsDictionary = new CompactInteger();
		this.layoutsDictionary.ReadValue(bs1);
		this.plotSettingsDictionary = new CompactInteger();
		this.plotSettingsDictionary.ReadValue(bs1);
		this.plotStylesDictionary = new CompactInteger();
		this.plotStylesDictionary.ReadValue(bs1);
		this.materialsDictionary = new CompactInteger();
		this.materialsDictionary.ReadValue(bs1);
		this.colorsDictionary = new CompactInteger();
		this.colorsDictionary.ReadValue(bs1);
		this.visualStyleDictionary = new CompactInteger();
		this.visualStyleDictionary.ReadValue(bs1);
		if (3 == this.cePsnType)
		{
			this.cPsnId = new CompactInteger();
			this.cPsnId.ReadValue(bs1);
		}
		this.paperSpaceBlockRecord = new CompactInteger();
		this.paperSpaceBlockRecord.ReadValue(bs1);
		this.modelSpaceBlockRecord = new CompactInteger();
		this.modelSpaceBlockRecord.ReadValue(bs1);
		this.byLayerLineType = new CompactInteger();
		this.byLayerLineType.ReadValue(bs1);
		this.byBlockLineType = new CompactInteger();
		this.byBlockLineType.ReadValue(bs1);
		this.continuousLineType = new CompactInteger();
		this.continuousLineType.ReadValue(bs1);
		this.interfereObjVs = new CompactInteger();
		this.interfereObjVs.ReadValue(bs1);
		this.interfereVpVs = new CompactInteger();
		this.interfereVpVs.ReadValue(bs1);
		this.dragVs = new CompactInteger();
		this.dragVs.ReadValue(bs1);
	}

	/// <summary>
	/// Writes the R24 layout in the form Process24 reads when maintenanceVersion is above 3. Three
	/// Int32 placeholders (size, an extra zero word, bit size) come before the data. Otherwise the
	/// content matches Write21 plus the R24 dimension additions.
	/// </summary>
	public byte[] Write24()
	{
		BitStream bs = new BitStream();
		bs.StartWriting();
		// Body bytes 0 to 3 receive the size, 4 to 7 stay zero, and 8 to 11 receive the bit size.
		bs.WriteInt32(0);
		bs.WriteInt32(0);
		bs.WriteInt32(0);
		bs.WriteDoubleTagged(4.1214856408E+11);
		bs.WriteDoubleTagged(1.0);
		bs.WriteDoubleTagged(1.0);
		bs.WriteDoubleTagged(1.0);
		bs.WriteSmallTagged(24);
		bs.WriteSmallTagged(0);
		bs.WriteOneBit(dimAso);
		bs.WriteOneBit(dimSho);
		bs.WriteOneBit(plineGen);
		bs.WriteOneBit(orthoMode);
		bs.WriteOneBit(regenMode);
		bs.WriteOneBit(fillMode);
		bs.WriteOneBit(qTextMode);
		bs.WriteOneBit(psLtScale);
		bs.WriteOneBit(limCheck);
		bs.WriteOneBit(0);
		bs.WriteOneBit(usrTimer);
		bs.WriteOneBit(skPoly);
		bs.WriteOneBit(angDir);
		bs.WriteOneBit(splFrame);
		bs.WriteOneBit(mirrText);
		bs.WriteOneBit(worldView);
		bs.WriteOneBit(tileMode);
		bs.WriteOneBit(pLimCheck);
		bs.WriteOneBit(visRetain);
		bs.WriteOneBit(dispSilh);
		bs.WriteOneBit(pEllipse);
		bs.WriteCompactSmallInt(proxyGraphics);
		bs.WriteCompactSmallInt(treeDepth);
		bs.WriteCompactSmallInt(lUnits);
		bs.WriteCompactSmallInt(luPrec);
		bs.WriteCompactSmallInt(aUnits);
		bs.WriteCompactSmallInt(auPrec);
		bs.WriteCompactSmallInt(attMode);
		bs.WriteCompactSmallInt(pdMode);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteCompactSmallInt(userI1);
		bs.WriteCompactSmallInt(userI2);
		bs.WriteCompactSmallInt(userI3);
		bs.WriteCompactSmallInt(userI4);
		bs.WriteCompactSmallInt(userI5);
		bs.WriteCompactSmallInt(splineSegs);
		bs.WriteCompactSmallInt(surfU);
		bs.WriteCompactSmallInt(surfV);
		bs.WriteCompactSmallInt(surfType);
		bs.WriteCompactSmallInt(surfTab1);
		bs.WriteCompactSmallInt(surfTab2);
		bs.WriteCompactSmallInt(splineType);
		bs.WriteCompactSmallInt(shadEdge);
		bs.WriteCompactSmallInt(shadeDif);
		bs.WriteCompactSmallInt(unitMode);
		bs.WriteCompactSmallInt(maxActVp);
		bs.WriteCompactSmallInt(isolines);
		bs.WriteCompactSmallInt(cmlJust);
		bs.WriteCompactSmallInt(textQlty);
		bs.WriteDoubleTagged(ltScale);
		bs.WriteDoubleTagged(textSize);
		bs.WriteDoubleTagged(traceWid);
		bs.WriteDoubleTagged(sketchInc);
		bs.WriteDoubleTagged(filletRad);
		bs.WriteDoubleTagged(thickness);
		bs.WriteDoubleTagged(angBase);
		bs.WriteDoubleTagged(pdSize);
		bs.WriteDoubleTagged(plineWid);
		bs.WriteDoubleTagged(userR1);
		bs.WriteDoubleTagged(userR2);
		bs.WriteDoubleTagged(userR3);
		bs.WriteDoubleTagged(userR4);
		bs.WriteDoubleTagged(userR5);
		bs.WriteDoubleTagged(chamferA);
		bs.WriteDoubleTagged(chamferB);
		bs.WriteDoubleTagged(chamferC);
		bs.WriteDoubleTagged(chamferD);
		bs.WriteDoubleTagged(facetRes);
		bs.WriteDoubleTagged(cmlScale);
		bs.WriteDoubleTagged(celtScale);
		int j, stringStart, stringEnd, stringLength, handleStart;

		double integerPart = Math.Floor(tdCreate);
		double fractionPart = tdCreate - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		integerPart = Math.Floor(tdUpdate);
		fractionPart = tdUpdate - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		integerPart = Math.Floor(tdInDwg);
		fractionPart = tdInDwg - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		integerPart = Math.Floor(tdUsrTimer);
		fractionPart = tdUsrTimer - integerPart;
		fractionPart = fractionPart * 8.64e+7;
		bs.WriteSmallTagged((int)integerPart);
		bs.WriteSmallTagged((int)fractionPart);
		ceColor.WriteTo(bs);
		this.handSeed.WriteValue(bs);
		bs.WriteDoubleTagged(psVpScale);
		bs.WritePoint3dDouble(pInsBase);
		bs.WritePoint3dDouble(pExtMin);
		bs.WritePoint3dDouble(pExtMax);
		bs.WritePoint2dRaw(pLimMin);
		bs.WritePoint2dRaw(pLimMax);
		bs.WriteDoubleTagged(pElevation);
		bs.WritePoint3dDouble(pUcsOrg);
		bs.WritePoint3dDouble(pUcsXDir);
		bs.WritePoint3dDouble(pUcsYDir);
		bs.WriteCompactSmallInt(pUcsOrthoView);
		bs.WritePoint3dDouble(pUcsOrgTop);
		bs.WritePoint3dDouble(pUcsOrgBottom);
		bs.WritePoint3dDouble(pUcsOrgLeft);
		bs.WritePoint3dDouble(pUcsOrgRight);
		bs.WritePoint3dDouble(pUcsOrgFront);
		bs.WritePoint3dDouble(pUcsOrgBack);
		bs.WritePoint3dDouble(insBase);
		bs.WritePoint3dDouble(extMin);
		bs.WritePoint3dDouble(extMax);
		bs.WritePoint2dRaw(limMin);
		bs.WritePoint2dRaw(limMax);
		bs.WriteDoubleTagged(elevation);
		bs.WritePoint3dDouble(ucsOrg);
		bs.WritePoint3dDouble(ucsXDir);
		bs.WritePoint3dDouble(ucsYDir);
		bs.WriteCompactSmallInt(ucsOrthoView);
		bs.WritePoint3dDouble(ucsOrgTop);
		bs.WritePoint3dDouble(ucsOrgBottom);
		bs.WritePoint3dDouble(ucsOrgLeft);
		bs.WritePoint3dDouble(ucsOrgRight);
		bs.WritePoint3dDouble(ucsOrgFront);
		bs.WritePoint3dDouble(ucsOrgBack);
		bs.WriteDoubleTagged(dimScale);
		bs.WriteDoubleTagged(dimAsz);
		bs.WriteDoubleTagged(dimExo);
		bs.WriteDoubleTagged(dimDli);
		bs.WriteDoubleTagged(dimExe);
		bs.WriteDoubleTagged(dimRnd);
		bs.WriteDoubleTagged(dimDle);
		bs.WriteDoubleTagged(dimTp);
		bs.WriteDoubleTagged(dimTm);
		bs.WriteDoubleTagged(dimFxl);
		bs.WriteDoubleTagged(dimJogAng);
		bs.WriteCompactSmallInt(dimTFill);
		dimTFillClr.WriteTo(bs);
		bs.WriteOneBit(dimTol);
		bs.WriteOneBit(dimLim);
		bs.WriteOneBit(dimTih);
		bs.WriteOneBit(dimToh);
		bs.WriteOneBit(dimSe1);
		bs.WriteOneBit(dimSe2);
		bs.WriteCompactSmallInt(dimTad);
		bs.WriteCompactSmallInt(dimZin);
		bs.WriteCompactSmallInt(dimAZin);
		bs.WriteCompactSmallInt(dimArcSym);
		bs.WriteDoubleTagged(dimTxt);
		bs.WriteDoubleTagged(dimCen);
		bs.WriteDoubleTagged(dimTsz);
		bs.WriteDoubleTagged(dimAltF);
		bs.WriteDoubleTagged(dimLFac);
		bs.WriteDoubleTagged(dimTvp);
		bs.WriteDoubleTagged(dimTFac);
		bs.WriteDoubleTagged(dimGap);
		bs.WriteDoubleTagged(dimAltRnd);
		bs.WriteOneBit(dimAlt);
		bs.WriteCompactSmallInt(dimAltD);
		bs.WriteOneBit(dimTofl);
		bs.WriteOneBit(dimSah);
		bs.WriteOneBit(dimTix);
		bs.WriteOneBit(dimSoxd);
		dimClrD.WriteTo(bs);
		dimClrE.WriteTo(bs);
		dimClrT.WriteTo(bs);
		bs.WriteCompactSmallInt(dimADec);
		bs.WriteCompactSmallInt(dimDec);
		bs.WriteCompactSmallInt(dimTDec);
		bs.WriteCompactSmallInt(dimAltU);
		bs.WriteCompactSmallInt(dimAltTD);
		bs.WriteCompactSmallInt(dimAUnit);
		bs.WriteCompactSmallInt(dimFrac);
		bs.WriteCompactSmallInt(dimLUnit);
		bs.WriteCompactSmallInt(dimDSep);
		bs.WriteCompactSmallInt(dimTMove);
		bs.WriteCompactSmallInt(dimJust);
		bs.WriteOneBit(dimSd1);
		bs.WriteOneBit(dimSd2);
		bs.WriteCompactSmallInt(dimTolJ);
		bs.WriteCompactSmallInt(dimTZin);
		bs.WriteCompactSmallInt(dimAltZ);
		bs.WriteCompactSmallInt(dimAltTZ);
		bs.WriteOneBit(dimUpt);
		bs.WriteCompactSmallInt(dimATFit);
		bs.WriteOneBit(dimFxlOn);
		// The R24 additions go at the positions Process24 reads them.
		bs.WriteOneBit(dimTxtDirection);
		bs.WriteDoubleTagged(dimAltMzf);
		bs.WriteDoubleTagged(dimMzf);
		bs.WriteCompactSmallInt(dimLwd);
		bs.WriteCompactSmallInt(dimLwe);
		bs.WriteCompactSmallInt(tStackAlign);
		bs.WriteCompactSmallInt(tStackSize);
		int flagsBits = 0;
		flagsBits |= celWeight & 31;
		if (extNames == 1) flagsBits |= 0x00000800;
		if (lwDisplay == 0) flagsBits |= 0x00000200;
		if (oleStartup == 1) flagsBits |= 0x00004000;
		flagsBits |= ((this.endCaps & 3) << 5);
		flagsBits |= ((this.joinStyle & 3) << 7);
		if (xEdit == 0) flagsBits |= 0x00000400;
		if (pStyleMode == 1) flagsBits |= 0x00002000;
		bs.WriteSmallTagged(flagsBits);
		bs.WriteCompactSmallInt(insUnits);
		bs.WriteCompactSmallInt(cePsnType);
		bs.WriteByte((byte)sortEnts);
		bs.WriteByte((byte)indexCtl);
		bs.WriteByte((byte)hideText);
		bs.WriteByte((byte)xClipFrame);
		bs.WriteByte((byte)dimAssoc);
		bs.WriteByte((byte)haloGap);
		bs.WriteCompactSmallInt(obscuredColor);
		bs.WriteCompactSmallInt(intersectionColor);
		bs.WriteByte((byte)obscuredLType);
		bs.WriteByte((byte)intersectionDisplay);
		bs.WriteOneBit(cameraDisplay);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(10);
		bs.WriteDoubleTagged(1.0);
		bs.WriteDoubleTagged(stepsPerSec);
		bs.WriteDoubleTagged(stepSize);
		bs.WriteDoubleTagged(dwfPrecision);
		bs.WriteDoubleTagged(lensLength);
		bs.WriteDoubleTagged(cameraHeight);
		bs.WriteByte((byte)solidHist);
		bs.WriteByte((byte)showHist);
		bs.WriteDoubleTagged(psolWidth);
		bs.WriteDoubleTagged(psolHeight);
		bs.WriteDoubleTagged(loftAng1);
		bs.WriteDoubleTagged(loftAng2);
		bs.WriteDoubleTagged(loftMag1);
		bs.WriteDoubleTagged(loftMag2);
		bs.WriteCompactSmallInt(loftParam);
		bs.WriteByte((byte)loftNormals);
		bs.WriteDoubleTagged(latitude);
		bs.WriteDoubleTagged(longitude);
		bs.WriteDoubleTagged(northDirection);
		bs.WriteSmallTagged(timeZone);
		bs.WriteByte((byte)lightGlyphDisplay);
		bs.WriteByte((byte)tileModeLightSynch);
		bs.WriteByte((byte)dwfFrame);
		bs.WriteByte((byte)dgnFrame);
		bs.WriteOneBit(1);
		interfereColor.WriteTo(bs);
		bs.WriteByte((byte)cShadow);
		bs.WriteDoubleTagged(shadowPlaneLocation);
		stringStart = bs.GetBitPosition();
		bs.WriteStringWide(StringLookup.GetString(-704704917));
		bs.WriteStringWide(string.Empty);
		bs.WriteStringWide(string.Empty);
		bs.WriteStringWide(string.Empty);
		bs.WriteStringWide(menuName);
		ceColor.WriteNames(bs, FileVersion.R24);
		bs.WriteStringWide(dimPost);
		bs.WriteStringWide(dimAPost);
		dimTFillClr.WriteNames(bs, FileVersion.R24);
		dimClrD.WriteNames(bs, FileVersion.R24);
		dimClrE.WriteNames(bs, FileVersion.R24);
		dimClrT.WriteNames(bs, FileVersion.R24);
		// The two R24 strings, after the dimension colour names, as in the reader.
		bs.WriteStringWide(dimAltMzs);
		bs.WriteStringWide(dimMzs);
		bs.WriteStringWide(hyperlinkBase);
		bs.WriteStringWide(styleSheet);
		bs.WriteStringWide(fingerprintGuid);
		bs.WriteStringWide(versionGuid);
		bs.WriteStringWide(projectName);
		interfereColor.WriteNames(bs, FileVersion.R24);
		stringEnd = bs.GetBitPosition();
		stringLength = stringEnd - stringStart;
		bs.WriteUInt16(stringLength);
		bs.WriteOneBit(1);
		handleStart = bs.GetBitPosition();
		this.cLayer.WriteValue(bs);
		this.textStyle.WriteValue(bs);
		this.celType.WriteValue(bs);
		this.cMaterial.WriteValue(bs);
		this.dimStyle.WriteValue(bs);
		this.cmlStyle.WriteValue(bs);
		this.pUcsName.WriteValue(bs);
		this.pUcsOrthoRef.WriteValue(bs);
		this.pUcsBase.WriteValue(bs);
		this.ucsName.WriteValue(bs);
		this.ucsOrthoRef.WriteValue(bs);
		this.ucsBase.WriteValue(bs);
		this.dimTxSty.WriteValue(bs);
		this.dimLdrBlk.WriteValue(bs);
		this.dimBlk.WriteValue(bs);
		this.dimBlk1.WriteValue(bs);
		this.dimBlk2.WriteValue(bs);
		this.dimLType.WriteValue(bs);
		this.dimLTex1.WriteValue(bs);
		this.dimLTex2.WriteValue(bs);
		this.blockControl.WriteValue(bs);
		this.layerControl.WriteValue(bs);
		this.styleControl.WriteValue(bs);
		this.lineTypeControl.WriteValue(bs);
		this.viewControl.WriteValue(bs);
		this.ucsControl.WriteValue(bs);
		this.vportControl.WriteValue(bs);
		this.appIdControl.WriteValue(bs);
		this.dimStyleControl.WriteValue(bs);
		this.groupDictionary.WriteValue(bs);
		this.mlineStyleDictionary.WriteValue(bs);
		this.namedObjectsDictionary.WriteValue(bs);
		this.layoutsDictionary.WriteValue(bs);
		this.plotSettingsDictionary.WriteValue(bs);
		this.plotStylesDictionary.WriteValue(bs);
		this.materialsDictionary.WriteValue(bs);
		this.colorsDictionary.WriteValue(bs);
		this.visualStyleDictionary.WriteValue(bs);
		if (3 == cePsnType)
		{
			this.cPsnId.WriteValue(bs);
		}
		this.paperSpaceBlockRecord.WriteValue(bs);
		this.modelSpaceBlockRecord.WriteValue(bs);
		this.byLayerLineType.WriteValue(bs);
		this.byBlockLineType.WriteValue(bs);
		this.continuousLineType.WriteValue(bs);
		this.interfereObjVs.WriteValue(bs);
		this.interfereVpVs.WriteValue(bs);
		this.dragVs.WriteValue(bs);
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteCompactSmallInt(-1);
		bs.WriteSmallTagged(0);
		bs.WriteSmallTagged(0);
		bs.WriteOneBit(0);
		byte[] body = bs.FinishWriting();
		bs = new BitStream();
		bs.StartWriting();
		// Here the size leaves out the first 8 bytes. A 600-byte body stores 592, and the reader's
		// range of size + 8 bytes again covers the whole body.
		bs.WriteInt32(body.Length - 8);
		byte[] sizeBytes = bs.FinishWriting();
		bs = new BitStream();
		bs.StartWriting();
		// Subtracting 64 makes the bit size relative to body byte 8, which is byte 24 of the final
		// array. That is the startByte Process24 uses when maintenanceVersion is above 3.
		bs.WriteInt32(handleStart - 64);
		byte[] bitSizeBytes = bs.FinishWriting();
		body[0] = sizeBytes[0];
		body[1] = sizeBytes[1];
		body[2] = sizeBytes[2];
		body[3] = sizeBytes[3];
		// Bytes 4 to 7 keep the zero written as a placeholder.
		body[8] = bitSizeBytes[0];
		body[9] = bitSizeBytes[1];
		body[10] = bitSizeBytes[2];
		body[11] = bitSizeBytes[3];
		Crc16Calculator maCrc = new Crc16Calculator(body, body.Length, 0xc0c1);
		ushort crcValue = maCrc.ComputeSum();
		bs = new BitStream();
		bs.StartWriting();
		bs.WriteUInt16((int)crcValue);
		byte[] crcBytes = bs.FinishWriting();
		byte[] array = new byte[16 + body.Length + 2 + 16];
		array[0] = 207;
		array[1] = 123;
		array[2] = 31;
		array[3] = 35;
		array[4] = 253;
		array[5] = 222;
		array[6] = 56;
		array[7] = 169;
		array[8] = 95;
		array[9] = 124;
		array[10] = 104;
		array[11] = 184;
		array[12] = 78;
		array[13] = 109;
		array[14] = 51;
		array[15] = 95;
		for (j = 0; j < body.Length; j++)
			array[16 + j] = body[j];
		array[body.Length + 16] = crcBytes[0];
		array[body.Length + 17] = crcBytes[1];
		array[body.Length + 18] = 48;
		array[body.Length + 19] = 132;
		array[body.Length + 20] = 224;
		array[body.Length + 21] = 220;
		array[body.Length + 22] = 2;
		array[body.Length + 23] = 33;
		array[body.Length + 24] = 199;
		array[body.Length + 25] = 86;
		array[body.Length + 26] = 160;
		array[body.Length + 27] = 131;
		array[body.Length + 28] = 151;
		array[body.Length + 29] = 71;
		array[body.Length + 30] = 177;
		array[body.Length + 31] = 146;
		array[body.Length + 32] = 204;
		array[body.Length + 33] = 160;

		return array;
	}

	/// <summary>
	/// Reads the R27 layout. It matches Process24 except for one extra compact 64-bit value after
	/// dataBitSize in the main stream and one extra handle after visualStyleDictionary, which is
	/// read and discarded. The same maintenanceVersion rule moves the offsets by four bytes.
	/// </summary>
	private void Process27(byte[] data, int maintenanceVersion)
	{
		BitStream bs1;
		int dataBitSize, size;
		double afl, dividend;
		#region check Integrity
		if (this.checkLevel != IntegrityCheckLevel.None)
		{
			BitStream bs = new BitStream(data);
			bs.ReadUniqueId();
			int curpos = bs.ReadInt32();
			if (maintenanceVersion > 3)
			{
				bs.SkipBytes(curpos + 4);
			}
			else
			{
				bs.SkipBytes(curpos);
			}
			Crc16Calculator maCrc;
			int checksum1 = bs.ReadUInt16();
			if (maintenanceVersion > 3)
			{
				maCrc = new Crc16Calculator(data, 16L, curpos + 8, 0xc0c1);
			}
			else
			{
				maCrc = new Crc16Calculator(data, 16L, curpos + 4, 0xc0c1);
			}
			int checksum2 = maCrc.ComputeSum();
			if (checksum1 != checksum2)
			{
				throw new FileCorruptException(StringLookup.GetString(-704704999));
			}
		}
		#endregion

		bs1 = new BitStream(data);
		bs1.ReadUniqueId();
		size = bs1.ReadInt32();
		if (maintenanceVersion > 3)
		{
			bs1.ReadInt32();
		}
		dataBitSize = bs1.ReadInt32();
		// Read only to move the main stream past this slot. The value is not stored.
		bs1.ReadCompactInt64();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadDoubleTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		this.dimAso = bs1.ReadOneBit();
		this.dimSho = bs1.ReadOneBit();
		this.plineGen = bs1.ReadOneBit();
		this.orthoMode = bs1.ReadOneBit();
		this.regenMode = bs1.ReadOneBit();
		this.fillMode = bs1.ReadOneBit();
		this.qTextMode = bs1.ReadOneBit();
		this.psLtScale = bs1.ReadOneBit();
		this.limCheck = bs1.ReadOneBit();
		bs1.ReadOneBit();
		this.usrTimer = bs1.ReadOneBit();
		this.skPoly = bs1.ReadOneBit();
		this.angDir = bs1.ReadOneBit();
		this.splFrame = bs1.ReadOneBit();
		this.mirrText = bs1.ReadOneBit();
		this.worldView = bs1.ReadOneBit();
		this.tileMode = bs1.ReadOneBit();
		this.pLimCheck = bs1.ReadOneBit();
		this.visRetain = bs1.ReadOneBit();
		this.dispSilh = bs1.ReadOneBit();
		this.pEllipse = bs1.ReadOneBit();
		this.proxyGraphics = bs1.ReadCompactSmallInt();
		this.treeDepth = bs1.ReadCompactSmallInt();
		this.lUnits = bs1.ReadCompactSmallInt();
		this.luPrec = bs1.ReadCompactSmallInt();
		this.aUnits = bs1.ReadCompactSmallInt();
		this.auPrec = bs1.ReadCompactSmallInt();
		this.attMode = bs1.ReadCompactSmallInt();
		this.pdMode = bs1.ReadCompactSmallInt();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		this.userI1 = bs1.ReadCompactSmallInt();
		this.userI2 = bs1.ReadCompactSmallInt();
		this.userI3 = bs1.ReadCompactSmallInt();
		this.userI4 = bs1.ReadCompactSmallInt();
		this.userI5 = bs1.ReadCompactSmallInt();
		this.splineSegs = bs1.ReadCompactSmallInt();
		this.surfU = bs1.ReadCompactSmallInt();
		this.surfV = bs1.ReadCompactSmallInt();
		this.surfType = bs1.ReadCompactSmallInt();
		this.surfTab1 = bs1.ReadCompactSmallInt();
		this.surfTab2 = bs1.ReadCompactSmallInt();
		this.splineType = bs1.ReadCompactSmallInt();
		this.shadEdge = bs1.ReadCompactSmallInt();
		this.shadeDif = bs1.ReadCompactSmallInt();
		this.unitMode = bs1.ReadCompactSmallInt();
		this.maxActVp = bs1.ReadCompactSmallInt();
		this.isolines = bs1.ReadCompactSmallInt();
		this.cmlJust = bs1.ReadCompactSmallInt();
		this.textQlty = bs1.ReadCompactSmallInt();
		this.ltScale = bs1.ReadDoubleTagged();
		this.textSize = bs1.ReadDoubleTagged();
		this.traceWid = bs1.ReadDoubleTagged();
		this.sketchInc = bs1.ReadDoubleTagged();
		this.filletRad = bs1.ReadDoubleTagged();
		this.thickness = bs1.ReadDoubleTagged();
		this.angBase = bs1.ReadDoubleTagged();
		this.pdSize = bs1.ReadDoubleTagged();
		this.plineWid = bs1.ReadDoubleTagged();
		this.userR1 = bs1.ReadDoubleTagged();
		this.userR2 = bs1.ReadDoubleTagged();
		this.userR3 = bs1.ReadDoubleTagged();
		this.userR4 = bs1.ReadDoubleTagged();
		this.userR5 = bs1.ReadDoubleTagged();
		this.chamferA = bs1.ReadDoubleTagged();
		this.chamferB = bs1.ReadDoubleTagged();
		this.chamferC = bs1.ReadDoubleTagged();
		this.chamferD = bs1.ReadDoubleTagged();
		this.facetRes = bs1.ReadDoubleTagged();
		this.cmlScale = bs1.ReadDoubleTagged();
		this.celtScale = bs1.ReadDoubleTagged();
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdCreate = afl + dividend;
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdUpdate = afl + dividend;
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdInDwg = afl + dividend;
		afl = bs1.ReadSmallTagged();
		dividend = bs1.ReadSmallTagged();
		dividend = dividend / 8.64e7;
		this.tdUsrTimer = afl + dividend;
		this.ceColor.ReadFrom(bs1);
		this.handSeed = new CompactInteger();
		this.handSeed.ReadValue(bs1);
		this.psVpScale = bs1.ReadDoubleTagged();
		this.pInsBase = bs1.ReadPoint3dDouble();
		this.pExtMin = bs1.ReadPoint3dDouble();
		this.pExtMax = bs1.ReadPoint3dDouble();
		this.pLimMin = bs1.ReadPoint2dRaw();
		this.pLimMax = bs1.ReadPoint2dRaw();
		this.pElevation = bs1.ReadDoubleTagged();
		this.pUcsOrg = bs1.ReadPoint3dDouble();
		this.pUcsXDir = bs1.ReadPoint3dDouble();
		this.pUcsYDir = bs1.ReadPoint3dDouble();
		this.pUcsOrthoView = bs1.ReadCompactSmallInt();
		this.pUcsOrgTop = bs1.ReadPoint3dDouble();
		this.pUcsOrgBottom = bs1.ReadPoint3dDouble();
		this.pUcsOrgLeft = bs1.ReadPoint3dDouble();
		this.pUcsOrgRight = bs1.ReadPoint3dDouble();
		this.pUcsOrgFront = bs1.ReadPoint3dDouble();
		this.pUcsOrgBack = bs1.ReadPoint3dDouble();
		this.insBase = bs1.ReadPoint3dDouble();
		this.extMin = bs1.ReadPoint3dDouble();
		this.extMax = bs1.ReadPoint3dDouble();
		this.limMin = bs1.ReadPoint2dRaw();
		this.limMax = bs1.ReadPoint2dRaw();
		this.elevation = bs1.ReadDoubleTagged();
		this.ucsOrg = bs1.ReadPoint3dDouble();
		this.ucsXDir = bs1.ReadPoint3dDouble();
		this.ucsYDir = bs1.ReadPoint3dDouble();
		this.ucsOrthoView = bs1.ReadCompactSmallInt();
		this.ucsOrgTop = bs1.ReadPoint3dDouble();
		this.ucsOrgBottom = bs1.ReadPoint3dDouble();
		this.ucsOrgLeft = bs1.ReadPoint3dDouble();
		this.ucsOrgRight = bs1.ReadPoint3dDouble();
		this.ucsOrgFront = bs1.ReadPoint3dDouble();
		this.ucsOrgBack = bs1.ReadPoint3dDouble();
		this.dimScale = bs1.ReadDoubleTagged();
		this.dimAsz = bs1.ReadDoubleTagged();
		this.dimExo = bs1.ReadDoubleTagged();
		this.dimDli = bs1.ReadDoubleTagged();
		this.dimExe = bs1.ReadDoubleTagged();
		this.dimRnd = bs1.ReadDoubleTagged();
		this.dimDle = bs1.ReadDoubleTagged();
		this.dimTp = bs1.ReadDoubleTagged();
		this.dimTm = bs1.ReadDoubleTagged();
		this.dimFxl = bs1.ReadDoubleTagged();
		this.dimJogAng = bs1.ReadDoubleTagged();
		this.dimTFill = bs1.ReadCompactSmallInt();
		this.dimTFillClr.ReadFrom(bs1);
		this.dimTol = bs1.ReadOneBit();
		this.dimLim = bs1.ReadOneBit();
		this.dimTih = bs1.ReadOneBit();
		this.dimToh = bs1.ReadOneBit();
		this.dimSe1 = bs1.ReadOneBit();
		this.dimSe2 = bs1.ReadOneBit();
		this.dimTad = bs1.ReadCompactSmallInt();
		this.dimZin = bs1.ReadCompactSmallInt();
		this.dimAZin = bs1.ReadCompactSmallInt();
		this.dimArcSym = bs1.ReadCompactSmallInt();
		this.dimTxt = bs1.ReadDoubleTagged();
		this.dimCen = bs1.ReadDoubleTagged();
		this.dimTsz = bs1.ReadDoubleTagged();
		this.dimAltF = bs1.ReadDoubleTagged();
		this.dimLFac = bs1.ReadDoubleTagged();
		this.dimTvp = bs1.ReadDoubleTagged();
		this.dimTFac = bs1.ReadDoubleTagged();
		this.dimGap = bs1.ReadDoubleTagged();
		this.dimAltRnd = bs1.ReadDoubleTagged();
		this.dimAlt = bs1.ReadOneBit();
		this.dimAltD = bs1.ReadCompactSmallInt();
		this.dimTofl = bs1.ReadOneBit();
		this.dimSah = bs1.ReadOneBit();
		this.dimTix = bs1.ReadOneBit();
		this.dimSoxd = bs1.ReadOneBit();
		this.dimClrD.ReadFrom(bs1);
		this.dimClrE.ReadFrom(bs1);
		this.dimClrT.ReadFrom(bs1);
		this.dimADec = bs1.ReadCompactSmallInt();
		this.dimDec = bs1.ReadCompactSmallInt();
		this.dimTDec = bs1.ReadCompactSmallInt();
		this.dimAltU = bs1.ReadCompactSmallInt();
		this.dimAltTD = bs1.ReadCompactSmallInt();
		this.dimAUnit = bs1.ReadCompactSmallInt();
		this.dimFrac = bs1.ReadCompactSmallInt();
		this.dimLUnit = bs1.ReadCompactSmallInt();
		this.dimDSep = bs1.ReadCompactSmallInt();
		this.dimTMove = bs1.ReadCompactSmallInt();
		this.dimJust = bs1.ReadCompactSmallInt();
		this.dimSd1 = bs1.ReadOneBit();
		this.dimSd2 = bs1.ReadOneBit();
		this.dimTolJ = bs1.ReadCompactSmallInt();
		this.dimTZin = bs1.ReadCompactSmallInt();
		this.dimAltZ = bs1.ReadCompactSmallInt();
		this.dimAltTZ = bs1.ReadCompactSmallInt();
		this.dimUpt = bs1.ReadOneBit();
		this.dimATFit = bs1.ReadCompactSmallInt();
		this.dimFxlOn = bs1.ReadOneBit();
		this.dimTxtDirection = bs1.ReadOneBit();
		this.dimAltMzf = bs1.ReadDoubleTagged();
		this.dimMzf = bs1.ReadDoubleTagged();
		this.dimLwd = bs1.ReadCompactSmallInt();
		this.dimLwe = bs1.ReadCompactSmallInt();
		this.tStackAlign = bs1.ReadCompactSmallInt();
		this.tStackSize = bs1.ReadCompactSmallInt();
		this.flags = bs1.ReadSmallTagged();
		this.celWeight = this.flags & 31;
		this.extNames = (this.flags & 0x800) == 0 ? 0 : 1;
		this.lwDisplay = (this.flags & 0x200) == 0 ? 1 : 0;
		this.oleStartup = (this.flags & 0x4000) == 0 ? 0 : 1;
		this.endCaps = (this.flags & 0x60) >> 5;
		this.joinStyle = (this.flags & 0x180) >> 7;
		this.xEdit = (this.flags & 0x400) == 0 ? 1 : 0;
		this.pStyleMode = (this.flags & 0x2000) == 0 ? 0 : 1;
		this.insUnits = bs1.ReadCompactSmallInt();
		this.cePsnType = bs1.ReadCompactSmallInt();
		this.sortEnts = bs1.ReadByte();
		this.indexCtl = bs1.ReadByte();
		this.hideText = bs1.ReadByte();
		this.xClipFrame = bs1.ReadByte();
		this.dimAssoc = bs1.ReadByte();
		this.haloGap = bs1.ReadByte();
		this.obscuredColor = bs1.ReadCompactSmallInt();
		this.intersectionColor = bs1.ReadCompactSmallInt();
		this.obscuredLType = bs1.ReadByte();
		this.intersectionDisplay = bs1.ReadByte();
		this.cameraDisplay = bs1.ReadOneBit();
		bs1.ReadSmallTagged();
		bs1.ReadSmallTagged();
		bs1.ReadDoubleTagged();
		this.stepsPerSec = bs1.ReadDoubleTagged();
		this.stepSize = bs1.ReadDoubleTagged();
		this.dwfPrecision = bs1.ReadDoubleTagged();
		this.lensLength = bs1.ReadDoubleTagged();
		this.cameraHeight = bs1.ReadDoubleTagged();
		this.solidHist = bs1.ReadByte();
		this.showHist = bs1.ReadByte();
		this.psolWidth = bs1.ReadDoubleTagged();
		this.psolHeight = bs1.ReadDoubleTagged();
		this.loftAng1 = bs1.ReadDoubleTagged();
		this.loftAng2 = bs1.ReadDoubleTagged();
		this.loftMag1 = bs1.ReadDoubleTagged();
		this.loftMag2 = bs1.ReadDoubleTagged();
		this.loftParam = bs1.ReadCompactSmallInt();
		this.loftNormals = bs1.ReadByte();
		this.latitude = bs1.ReadDoubleTagged();
		this.longitude = bs1.ReadDoubleTagged();
		this.northDirection = bs1.ReadDoubleTagged();
		this.timeZone = bs1.ReadSmallTagged();
		this.lightGlyphDisplay = bs1.ReadByte();
		this.tileModeLightSynch = bs1.ReadByte();
		this.dwfFrame = bs1.ReadByte();
		this.dgnFrame = bs1.ReadByte();
		bs1.ReadOneBit();
		this.interfereColor.ReadFrom(bs1);
		this.cShadow = bs1.ReadByte();
		this.shadowPlaneLocation = bs1.ReadDoubleTagged();

		// Same startByte choice as in Process24.
		if (maintenanceVersion > 3)
		{
			bs1 = CreateStringStreamReader(dataBitSize, 24, data);
		}
		else
		{
			bs1 = CreateStringStreamReader(dataBitSize, 20, data);
		}
		bs1.ReadStringWide();
		bs1.ReadStringWide();
		bs1.ReadStringWide();
		bs1.ReadStringWide();
		this.menuName = bs1.ReadStringWide();
		if (ceColor.IsNamedColor)
		{
			ceColor.ReadNames(bs1, FileVersion.R27);
		}
		this.dimPost = bs1.ReadStringWide();
		this.dimAPost = bs1.ReadStringWide();
		if (dimTFillClr.IsNamedColor)
		{
			dimTFillClr.ReadNames(bs1, FileVersion.R27);
		}
		if (dimClrD.IsNamedColor)
		{
			dimClrD.ReadNames(bs1, FileVersion.R27);
		}
		if (dimClrE.IsNamedColor)
		{
			dimClrE.ReadNames(bs1, FileVersion.R27);
		}
		if (dimClrT.IsNamedColor)
		{
			dimClrT.ReadNames(bs1, FileVersion.R27);
		}
		this.dimAltMzs = bs1.ReadStringWide();
		this.dimMzs = bs1.ReadStringWide();
		this.hyperlinkBase = bs1.ReadStringWide();
		this.styleSheet = bs1.ReadStringWide();
		this.fingerprintGuid = bs1.ReadStringWide();
		this.versionGuid = bs1.ReadStringWide();
		this.projectName = bs1.ReadStringWide();
		if (interfereColor.IsNamedColor)
		{
			interfereColor.ReadNames(bs1, FileVersion.R27);
		}

		if (maintenanceVersion > 3)
		{
			bs1 = CreateHandleStreamReader(dataBitSize, 24, data);
		}
		else
		{
			bs1 = CreateHandleStreamReader(dataBitSize, 20, data);
		}
		this.cLayer = new CompactInteger();
		this.cLayer.ReadValue(bs1);
		this.textStyle = new CompactInteger();
		this.textStyle.ReadValue(bs1);
		this.celType = new CompactInteger();
		this.celType.ReadValue(bs1);
		this.cMaterial = new CompactInteger();
		this.cMaterial.ReadValue(bs1);
		this.dimStyle = new CompactInteger();
		this.dimStyle.ReadValue(bs1);
		this.cmlStyle = new CompactInteger();
		this.cmlStyle.ReadValue(bs1);
		this.pUcsName = new CompactInteger();
		this.pUcsName.ReadValue(bs1);
		this.pUcsOrthoRef = new CompactInteger();
		this.pUcsOrthoRef.ReadValue(bs1);
		this.pUcsBase = new CompactInteger();
		this.pUcsBase.ReadValue(bs1);
		this.ucsName = new CompactInteger();
		this.ucsName.ReadValue(bs1);
		this.ucsOrthoRef = new CompactInteger();
		this.ucsOrthoRef.ReadValue(bs1);
		this.ucsBase = new CompactInteger();
		this.ucsBase.ReadValue(bs1);
		this.dimTxSty = new CompactInteger();
		this.dimTxSty.ReadValue(bs1);
		this.dimLdrBlk = new CompactInteger();
		this.dimLdrBlk.ReadValue(bs1);
		this.dimBlk = new CompactInteger();
		this.dimBlk.ReadValue(bs1);
		this.dimBlk1 = new CompactInteger();
		this.dimBlk1.ReadValue(bs1);
		this.dimBlk2 = new CompactInteger();
		this.dimBlk2.ReadValue(bs1);
		this.dimLType = new CompactInteger();
		this.dimLType.ReadValue(bs1);
		this.dimLTex1 = new CompactInteger();
		this.dimLTex1.ReadValue(bs1);
		this.dimLTex2 = new CompactInteger();
		this.dimLTex2.ReadValue(bs1);
		this.blockControl = new CompactInteger();
		this.blockControl.ReadValue(bs1);
		this.layerControl = new CompactInteger();
		this.layerControl.ReadValue(bs1);
		this.styleControl = new CompactInteger();
		this.styleControl.ReadValue(bs1);
		this.lineTypeControl = new CompactInteger();
		this.lineTypeControl.ReadValue(bs1);
		this.viewControl = new CompactInteger();
		this.viewControl.ReadValue(bs1);
		this.ucsControl = new CompactInteger();
		this.ucsControl.ReadValue(bs1);
		this.vportControl = new CompactInteger();
		this.vportControl.ReadValue(bs1);
		this.appIdControl = new CompactInteger();
		this.appIdControl.ReadValue(bs1);
		this.dimStyleControl = new CompactInteger();
		this.dimStyleControl.ReadValue(bs1);
		this.groupDictionary = new CompactInteger();
		this.groupDictionary.ReadValue(bs1);
		this.mlineStyleDictionary = new CompactInteger();
		this.mlineStyleDictionary.ReadValue(bs1);
		this.namedObjectsDictionary = new CompactInteger();
		this.namedObjectsDictionary.ReadValue(bs1);
		this.layoutsDictionary = new CompactInteger();
		this.layoutsDictionary.ReadValue(bs1);
		this.plotSettingsDictionary = new CompactInteger();
		this.plotSettingsDictionary.ReadValue(bs1);
		this.plotStylesDictionary = new CompactInteger();
		this.plotStylesDictionary.ReadValue(bs1);
		this.materialsDictionary = new CompactInteger();
		this.materialsDictionary.ReadValue(bs1);
		this.colorsDictionary = new CompactInteger();
		this.colorsDictionary.ReadValue(bs1);
		this.visualStyleDictionary = new CompactInteger();
		this.visualStyleDictionary.ReadValue(bs1);
		// Read only so that cPsnId and the closing handles land on the right values. The result is
		// not kept.
		CompactInteger unknownHandle = new CompactInteger();
		unknownHandle.ReadValue(bs1);
		// Uses the cePsnType value read from the main stream, as in the other readers.
		if (3 == this.cePsnType)
		{
			this.cPsnId = new CompactInteger();
			this.cPsnId.ReadValue(bs1);
		}
		this.paperSpaceBlockRecord = new CompactInteger();
		this.paperSpaceBlockRecord.ReadValue(bs1);
		this.modelSpaceBlockRecord = new CompactInteger();
		this.modelSpaceBlockRecord.ReadValue(bs1);
		this.byLayerLineType = new CompactInteger();
		this.byLayerLineType.ReadValue(bs1);
		this.byBlockLineType = new CompactInteger();
		this.byBlockLineType.ReadValue(bs1);
		this.continuousLineType = new CompactInteger();
		this.continuousLineType.ReadValue(bs1);
		this.interfereObjVs = new CompactInteger();
		this.interfereObjVs.ReadValue(bs1);
		this.interfereVpVs = new CompactInteger();
		this.interfereVpVs.ReadValue(bs1);
		this.dragVs = new CompactInteger();
		this.dragVs.ReadValue(bs1);
	}
}
