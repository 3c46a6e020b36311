/*
 * Exposes a drawing's header settings as read-only properties, and each getter reaches through the
 * parent drawing's core to its system-object record on every call. Numbers, strings and points
 * come back as the core stores them, so for those this class keeps nothing but the parent
 * reference. Settings that refer to other objects by handle (current linetype, current layer,
 * dimension blocks, text styles) are different. They are resolved through the drawing's object
 * table on first use and then cached in fields, so later reads return the same object. Apart from
 * those caches, the order in which properties are called does not matter.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace PelvoLix.Zaldezo
{
	public class SystemVariables
	{
		/// <summary>
		/// Parent drawing passed to the constructor. Every getter dereferences it, so it must be
		/// set before any property is read.
		/// </summary>
		private Drawing drawing;
		/// <summary>
		/// Cache for CELTYPE. It stays null until a read resolves a non-null linetype, and after
		/// that it is never refreshed.
		/// </summary>
		private Linetype currentLinetype;
		/// <summary>
		/// Cache for CLAYER, filled and kept the same way as the linetype cache.
		/// </summary>
		private Layer currentLayer;
		/// <summary>
		/// Caches for DIMBLK, DIMBLK1, DIMBLK2 and DIMLDRBLK. Each is filled only when its stored
		/// handle is non-zero, so a zero handle leaves it null and its getter returns null.
		/// </summary>
		private Block dimBlock;
		private Block dimBlock1;
		private Block dimBlock2;
		private Block dimLeaderBlock;
		/// <summary>
		/// Cache for DIMTXSTY, filled under the same non-zero handle rule as the block caches.
		/// </summary>
		private TextStyle dimTextStyle;
		private bool isLoaded1;
		private string cachedName1;
		private bool isLoaded2;
		private string cachedName2;
		private bool isLoaded3;
		private string cachedName3;
		/// <summary>
		/// Cache for TEXTSTYLE. It is kept apart from the dimension text style cache, and each is
		/// filled by its own lookup even when both handles have the same value.
		/// </summary>
		private TextStyle textStyle;
		private bool isLoaded4;
		private string cachedName4;
		private int cachedValue;

		/// <summary>
		/// The constructor only stores the parent and sets flags. It reads nothing from the core,
		/// so no header data is touched until a property is accessed.
		/// </summary>
		internal SystemVariables(Drawing parent)
		{
			drawing = parent;
			isLoaded1 = false;
			isLoaded2 = false;
			isLoaded3 = false;
			isLoaded4 = false;
		}

		/// <summary>
		/// The handle seed is held as a compact value and unpacked with GetValue on each read,
		/// giving the full unsigned 64-bit number.
		/// </summary>
		public UInt64 HANDSEED
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().HandSeed.GetValue();
			}
		}

		/// <summary>
		/// Returned as the core's string; it is not parsed or checked as a Guid here.
		/// </summary>
		public String FINGERPRINTGUID
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().FingerprintGuid;
			}
		}

		/// <summary>
		/// Unlike every other getter here, this one asks the core directly rather than going
		/// through its system-object record.
		/// </summary>
		public int MEASUREMENT
		{
			get
			{
				return drawing.GetCore().dwgGetMeasurement();
			}
		}

		/// <summary>
		/// This getter and the other plain getters below re-read the core on each access, so they
		/// return its current value at call time and need no refresh after the core changes.
		/// </summary>
		public double ANGBASE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().AngBase;
			}
		}

		public int ANGDIR
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().AngDir;
			}
		}

		public int ATTMODE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().AttMode;
			}
		}

		public int AUNITS
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().AUnits;
			}
		}

		public int AUPREC
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().AUPrec;
			}
		}

		/// <summary>
		/// Returns only the ColorIndex of the stored color, as a raw int. The DIMCLR getters
		/// instead cast the index to EntityColor.
		/// </summary>
		public int CECOLOR
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().CEColor.ColorIndex;
			}
		}

		public double CELTSCALE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().CeltScale;
			}
		}

		/// <summary>
		/// The handle is read and looked up only while the cache is null. There is no zero-handle
		/// check here, unlike the dimension-block getters, so a zero handle is still passed to the
		/// object table. Once a linetype is cached, later changes to the stored handle are not
		/// seen.
		/// </summary>
		public Linetype CELTYPE
		{
			get
			{
				if (currentLinetype == null)
				{
					ulong handle = drawing.GetCore().dwgGetSystemObjects().CELType.GetValue();
					currentLinetype = (Linetype)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Linetype);
				}
				return currentLinetype;
			}
		}

		/// <summary>
		/// The stored CELWeight value is used as an index into the drawing's lineweight table, and
		/// the entry is cast to Lineweight. Nothing is cached, so the table is indexed again on
		/// every read.
		/// </summary>
		public Lineweight CELWEIGHT
		{
			get
			{
				return (Lineweight)drawing.GetLineweightTable()[drawing.GetCore().dwgGetSystemObjects().CELWeight];
			}
		}

		/// <summary>
		/// CHAMFERA through CHAMFERD each read their own separate field. Nothing here relates or
		/// validates the four distances.
		/// </summary>
		public double CHAMFERA
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().ChamferA;
			}
		}

		public double CHAMFERB
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().ChamferB;
			}
		}

		public double CHAMFERC
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().ChamferC;
			}
		}

		public double CHAMFERD
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().ChamferD;
			}
		}

		/// <summary>
		/// Uses the same lazy pattern as CELTYPE: the lookup runs while the cache is null, with no
		/// zero-handle check, and the cached layer is never refreshed afterwards.
		/// </summary>
		public Layer CLAYER
		{
			get
			{
				if (currentLayer == null)
				{
					ulong handle = drawing.GetCore().dwgGetSystemObjects().CLayer.GetValue();
					currentLayer = (Layer)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Layer);
				}
				return currentLayer;
			}
		}

		public int CMLJUST
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().CmlJust;
			}
		}

		public double CMLSCALE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().CmlScale;
			}
		}

		/// <summary>
		/// The DIM getters from here to DIMZIN are direct reads, except for five: DIMBLK, DIMBLK1,
		/// DIMBLK2, DIMLDRBLK and DIMTXSTY resolve handles to objects.
		/// </summary>
		public int DIMADEC
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimADec;
			}
		}

		public int DIMALT
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAlt;
			}
		}

		public int DIMALTD
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAltD;
			}
		}

		public double DIMALTF
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAltF;
			}
		}

		public double DIMALTRND
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAltRnd;
			}
		}

		public int DIMALTTD
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAltTD;
			}
		}

		public int DIMALTTZ
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAltTZ;
			}
		}

		public int DIMALTU
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAltU;
			}
		}

		public int DIMALTZ
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAltZ;
			}
		}

		/// <summary>
		/// The suffix string is passed through as stored. No null or empty value is replaced here.
		/// </summary>
		public String DIMAPOST
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAPost;
			}
		}

		public int DIMASO
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAso;
			}
		}

		public double DIMASZ
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimASZ;
			}
		}

		public int DIMAUNIT
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAUnit;
			}
		}

		public int DIMAZIN
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimAZin;
			}
		}

		/// <summary>
		/// The handle is read on every call, even when the cache is already set, but it is only
		/// used while the cache is empty. A zero handle skips the lookup and returns null, and a
		/// later non-zero handle is then resolved. Once a block is cached, later handle values are
		/// not compared against it.
		/// </summary>
		public Block DIMBLK
		{
			get
			{
				ulong handle = drawing.GetCore().dwgGetSystemObjects().DimBlk.GetValue();
				if ((dimBlock == null) && (handle != 0))
				{
					dimBlock = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
				}
				return dimBlock;
			}
		}

		/// <summary>
		/// Same rule as DIMBLK, with its own handle and cache field.
		/// </summary>
		public Block DIMBLK1
		{
			get
			{
				ulong handle = drawing.GetCore().dwgGetSystemObjects().DimBlk1.GetValue();
				if ((dimBlock1 == null) && (handle != 0))
				{
					dimBlock1 = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
				}
				return dimBlock1;
			}
		}

		/// <summary>
		/// Same rule as DIMBLK, with its own handle and cache field.
		/// </summary>
		public Block DIMBLK2
		{
			get
			{
				ulong handle = drawing.GetCore().dwgGetSystemObjects().DimBlk2.GetValue();
				if ((dimBlock2 == null) && (handle != 0))
				{
					dimBlock2 = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
				}
				return dimBlock2;
			}
		}

		public double DIMCEN
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimCEN;
			}
		}

		/// <summary>
		/// The color index is cast straight to EntityColor. An index with no named enum member
		/// still passes through as that numeric enum value.
		/// </summary>
		public EntityColor DIMCLRD
		{
			get
			{
				return (EntityColor)drawing.GetCore().dwgGetSystemObjects().DimClrD.ColorIndex;
			}
		}

		/// <summary>
		/// Same ColorIndex-to-EntityColor cast as DIMCLRD, for its own stored color.
		/// </summary>
		public EntityColor DIMCLRE
		{
			get
			{
				return (EntityColor)drawing.GetCore().dwgGetSystemObjects().DimClrE.ColorIndex;
			}
		}

		public EntityColor DIMCLRT
		{
			get
			{
				return (EntityColor)drawing.GetCore().dwgGetSystemObjects().DimClrT.ColorIndex;
			}
		}

		public int DIMDEC
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimDec;
			}
		}

		public double DIMDLE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimDLE;
			}
		}

		public double DIMDLI
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimDLI;
			}
		}

		public int DIMDSEP
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimDSep;
			}
		}

		public double DIMEXE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimExe;
			}
		}

		public double DIMEXO
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimEXO;
			}
		}

		public int DIMATFIT
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimATFit;
			}
		}

		public int DIMFRAC
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimFrac;
			}
		}

		public double DIMGAP
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimGap;
			}
		}

		public int DIMJUST
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimJust;
			}
		}

		/// <summary>
		/// Follows the DIMBLK rule: a zero handle gives null, and the first non-zero handle is
		/// resolved and kept.
		/// </summary>
		public Block DIMLDRBLK
		{
			get
			{
				ulong handle = drawing.GetCore().dwgGetSystemObjects().DimLdrBlk.GetValue();
				if ((dimLeaderBlock == null) && (handle != 0))
				{
					dimLeaderBlock = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
				}
				return dimLeaderBlock;
			}
		}

		public double DIMLFAC
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimLFac;
			}
		}

		public int DIMLIM
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimLim;
			}
		}

		public int DIMLUNIT
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimLUnit;
			}
		}

		public int DIMLWD
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimLwd;
			}
		}

		public int DIMLWE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimLwe;
			}
		}

		/// <summary>
		/// Passed through as stored, separately from DIMAPOST.
		/// </summary>
		public String DIMPOST
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimPost;
			}
		}

		public double DIMRND
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimRND;
			}
		}

		public int DIMSAH
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimSah;
			}
		}

		public double DIMSCALE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimScale;
			}
		}

		public int DIMSD1
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimSd1;
			}
		}

		public int DIMSD2
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimSd2;
			}
		}

		public int DIMSE1
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimSe1;
			}
		}

		public int DIMSE2
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimSe2;
			}
		}

		public int DIMSHO
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimSho;
			}
		}

		public int DIMSOXD
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimSoxd;
			}
		}

		public int DIMTAD
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTad;
			}
		}

		public int DIMTDEC
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTDec;
			}
		}

		public double DIMTFAC
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTFac;
			}
		}

		public int DIMTIH
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTih;
			}
		}

		public int DIMTIX
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTix;
			}
		}

		public double DIMTM
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTM;
			}
		}

		public int DIMTMOVE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTMove;
			}
		}

		public int DIMTOFL
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTofl;
			}
		}

		public int DIMTOH
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimToh;
			}
		}

		public int DIMTOL
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTol;
			}
		}

		public int DIMTOLJ
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTolJ;
			}
		}

		public double DIMTP
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTP;
			}
		}

		public double DIMTSZ
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTsz;
			}
		}

		public double DIMTVP
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTvp;
			}
		}

		public double DIMTXT
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTXT;
			}
		}

		/// <summary>
		/// Resolved as a TextStyle under the same zero-handle and caching rule as the dimension
		/// blocks.
		/// </summary>
		public TextStyle DIMTXSTY
		{
			get
			{
				ulong handle = drawing.GetCore().dwgGetSystemObjects().DimTXSty.GetValue();
				if ((dimTextStyle == null) && (handle != 0))
				{
					dimTextStyle = (TextStyle)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.TextStyle);
				}
				return dimTextStyle;
			}
		}

		public int DIMTZIN
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimTZin;
			}
		}

		public int DIMUPT
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimUpt;
			}
		}

		public int DIMZIN
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DimZin;
			}
		}

		/// <summary>
		/// From here on the getters again read single fields with no conversion. The one exception
		/// is TEXTSTYLE, which resolves a handle.
		/// </summary>
		public int DISPSILH
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().DispSilh;
			}
		}

		public int EXTNAMES
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().ExtNames;
			}
		}

		public double FACETRES
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().FacetRes;
			}
		}

		public double FILLETRAD
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().FilletRad;
			}
		}

		public int FILLMODE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().FillMode;
			}
		}

		/// <summary>
		/// The base string is returned as stored, with no normalisation.
		/// </summary>
		public String HYPERLINKBASE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().HyperlinkBase;
			}
		}

		public int INSUNITS
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().InsUnits;
			}
		}

		public int ISOLINES
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().Isolines;
			}
		}

		public int LIMCHECK
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().LimCheck;
			}
		}

		public double LTSCALE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().LtScale;
			}
		}

		public int LUNITS
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().LUnits;
			}
		}

		public int LUPREC
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().LUPrec;
			}
		}

		public int LWDISPLAY
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().LWDisplay;
			}
		}

		public int MAXACTVP
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().MaxActVp;
			}
		}

		/// <summary>
		/// Reads the core field MenuName, so the property name differs from the field it maps to.
		/// </summary>
		public String MENU
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().MenuName;
			}
		}

		public int MIRRTEXT
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().MirrText;
			}
		}

		public double ELEVATION
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().Elevation;
			}
		}

		/// <summary>
		/// Extents and base points are returned as Point3d. The two limit getters, LIMMAX and
		/// LIMMIN, return Point2d instead.
		/// </summary>
		public Point3d EXTMAX
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().ExtMax;
			}
		}

		public Point3d EXTMIN
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().ExtMin;
			}
		}

		public Point3d INSBASE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().InsBase;
			}
		}

		public Point2d LIMMAX
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().LimMax;
			}
		}

		public Point2d LIMMIN
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().LimMin;
			}
		}

		/// <summary>
		/// UCSORG, UCSXDIR and UCSYDIR are three independent reads. Nothing here checks that the
		/// two directions are unit length or perpendicular.
		/// </summary>
		public Point3d UCSORG
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UCSOrg;
			}
		}

		public Point3d UCSXDIR
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UCSXDir;
			}
		}

		public Point3d UCSYDIR
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UCSYDir;
			}
		}

		public int OLESTARTUP
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().OleStartup;
			}
		}

		public int ORTHOMODE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().OrthoMode;
			}
		}

		public int PDMODE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PdMode;
			}
		}

		public double PDSIZE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PDSize;
			}
		}

		public int PELLIPSE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PEllipse;
			}
		}

		public int PLINEGEN
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PlineGen;
			}
		}

		public double PLINEWID
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PlineWid;
			}
		}

		public int PROXYGRAPHICS
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().ProxyGraphics;
			}
		}

		public double PELEVATION
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PElevation;
			}
		}

		/// <summary>
		/// The P-prefixed points, limits and axes read their own core fields. They are independent
		/// of EXTMAX, LIMMAX and the UCS getters above.
		/// </summary>
		public Point3d PEXTMAX
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PExtMax;
			}
		}

		public Point3d PEXTMIN
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PExtMin;
			}
		}

		public Point3d PINSBASE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PInsBase;
			}
		}

		public Point2d PLIMMAX
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PLimMax;
			}
		}

		public Point2d PLIMMIN
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PLimMin;
			}
		}

		public int PSLTSCALE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PsLtScale;
			}
		}

		public Point3d PUCSORG
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PUCSOrg;
			}
		}

		public Point3d PUCSXDIR
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PUCSXDir;
			}
		}

		public Point3d PUCSYDIR
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PUCSYDir;
			}
		}

		public double PSVPSCALE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().PsVpScale;
			}
		}

		public int QTEXTMODE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().QTextMode;
			}
		}

		public int REGENMODE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().RegenMode;
			}
		}

		public int SHADEDGE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().ShadEdge;
			}
		}

		public int SHADEDIF
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().ShadeDif;
			}
		}

		public double SKETCHINC
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().SketchInc;
			}
		}

		public int SKPOLY
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().SkPoly;
			}
		}

		public int SPLFRAME
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().SplFrame;
			}
		}

		public int SPLINESEGS
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().SplineSegs;
			}
		}

		public int SPLINETYPE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().SplineType;
			}
		}

		public int SURFTAB1
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().SurfTab1;
			}
		}

		public int SURFTAB2
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().SurfTab2;
			}
		}

		public int SURFTYPE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().SurfType;
			}
		}

		public int SURFU
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().SurfU;
			}
		}

		public int SURFV
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().SurfV;
			}
		}

		/// <summary>
		/// TDCREATE, TDINDWG, TDUPDATE and TDUSRTIMER return raw doubles; none is converted to
		/// DateTime or TimeSpan here.
		/// </summary>
		public double TDCREATE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().TDCreate;
			}
		}

		public double TDINDWG
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().TDInDwg;
			}
		}

		public double TDUPDATE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().TDUpdate;
			}
		}

		public double TDUSRTIMER
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().TDUsrTimer;
			}
		}

		public int TEXTQLTY
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().TextQlty;
			}
		}

		public double TEXTSIZE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().TextSize;
			}
		}

		/// <summary>
		/// Uses the shared handle rule: a zero handle gives null, and otherwise the first resolved
		/// style is cached in textStyle, apart from the DIMTXSTY cache.
		/// </summary>
		public TextStyle TEXTSTYLE
		{
			get
			{
				ulong handle = drawing.GetCore().dwgGetSystemObjects().TextStyle.GetValue();
				if ((textStyle == null) && (handle != 0))
				{
					textStyle = (TextStyle)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.TextStyle);
				}
				return textStyle;
			}
		}

		public double THICKNESS
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().Thickness;
			}
		}

		public int TILEMODE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().TileMode;
			}
		}

		public double TRACEWID
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().TraceWid;
			}
		}

		public int TREEDEPTH
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().TreeDepth;
			}
		}

		public int UNITMODE
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UnitMode;
			}
		}

		/// <summary>
		/// The five integer slots and the five real slots each map one-to-one to a core field of
		/// the same index.
		/// </summary>
		public int USERI1
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UserI1;
			}
		}

		public int USERI2
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UserI2;
			}
		}

		public int USERI3
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UserI3;
			}
		}

		public int USERI4
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UserI4;
			}
		}

		public int USERI5
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UserI5;
			}
		}

		public double USERR1
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UserR1;
			}
		}

		public double USERR2
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UserR2;
			}
		}

		public double USERR3
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UserR3;
			}
		}

		public double USERR4
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UserR4;
			}
		}

		public double USERR5
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().UserR5;
			}
		}

		public int VISRETAIN
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().VisRetain;
			}
		}

		/// <summary>
		/// Like the other direct reads, this getter keeps no state in the class, so each call costs
		/// a fresh core lookup.
		/// </summary>
		public int WORLDVIEW
		{
			get
			{
				return drawing.GetCore().dwgGetSystemObjects().WorldView;
			}
		}
	}
}
