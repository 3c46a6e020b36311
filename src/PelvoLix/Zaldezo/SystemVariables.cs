using System;
using System.Diagnostics.CodeAnalysis;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Exposes the drawing's header variables as read-only properties. Each getter reads through to
	/// the drawing core on every call, except the handle-based ones, which cache the object they
	/// resolve.
	/// </summary>
	public class SystemVariables
	{
		/// <summary>
		/// Owning drawing; every getter goes through its core and object table, so it must be set
		/// before any property is read.
		/// </summary>
		private Drawing drawing;
		private Linetype currentLinetype;
		private Layer currentLayer;
		private Block dimBlock;
		private Block dimBlock1;
		private Block dimBlock2;
		private Block dimLeaderBlock;
		private TextStyle dimTextStyle;
		/// <summary>
		/// Never read by the shown getters.
		/// </summary>
		private bool isLoaded1;
		private string cachedName1;
		private bool isLoaded2;
		private string cachedName2;
		private bool isLoaded3;
		private string cachedName3;
		private TextStyle textStyle;
		private bool isLoaded4;
		private string cachedName4;
		/// <summary>
		/// Never read by the shown getters.
		/// </summary>
		private int cachedValue;

		internal SystemVariables(Drawing parent)
		{
			drawing = parent;
			isLoaded1 = false;
			isLoaded2 = false;
			isLoaded3 = false;
			isLoaded4 = false;
		}

		public UInt64 HANDSEED
		{
			get
			{
				// Returned as the raw 64-bit handle value.
				return drawing.GetCore().ecy().dtm().GetValue();
			}
		}

		public String FINGERPRINTGUID
		{
			get
			{
				return drawing.GetCore().ecy().dux();
			}
		}

		public int MEASUREMENT
		{
			get
			{
				return drawing.GetCore().ede().mt();
			}
		}

		public double ANGBASE
		{
			get
			{
				return drawing.GetCore().ecy().duq();
			}
		}

		public int ANGDIR
		{
			get
			{
				return drawing.GetCore().ecy().ada();
			}
		}

		public int ATTMODE
		{
			get
			{
				return drawing.GetCore().ecy().adq();
			}
		}

		public int AUNITS
		{
			get
			{
				return drawing.GetCore().ecy().ado();
			}
		}

		public int AUPREC
		{
			get
			{
				return drawing.GetCore().ecy().adp();
			}
		}

		public int CECOLOR
		{
			get
			{
				// Only the color index is exposed; any other data in the stored color is dropped.
				return drawing.GetCore().ecy().dtg().ColorIndex;
			}
		}

		public double CELTSCALE
		{
			get
			{
				return drawing.GetCore().ecy().dwk();
			}
		}

		/// <summary>
		/// Resolved once and cached. Later changes to the stored handle are not seen after the
		/// first read.
		/// </summary>
		public Linetype CELTYPE
		{
			get
			{
				// No zero-handle check here, unlike DIMBLK and TEXTSTYLE, so a zero handle is
				// still passed to the object table.
				if (currentLinetype == null)
				{
					ulong handle = drawing.GetCore().ecy().duh().GetValue();
					// The cast throws InvalidCastException if the table returns an object of
					// another type.
					currentLinetype = (Linetype)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Linetype);
				}
				return currentLinetype;
			}
		}

		public Lineweight CELWEIGHT
		{
			get
			{
				// The stored value is used as an index into the lineweight table, so it must fall
				// within that table's range.
				return (Lineweight)drawing.GetLineweightTable()[drawing.GetCore().ecy().age()];
			}
		}

		public double CHAMFERA
		{
			get
			{
				return drawing.GetCore().ecy().dvs();
			}
		}

		public double CHAMFERB
		{
			get
			{
				return drawing.GetCore().ecy().dvv();
			}
		}

		public double CHAMFERC
		{
			get
			{
				return drawing.GetCore().ecy().dvy();
			}
		}

		public double CHAMFERD
		{
			get
			{
				return drawing.GetCore().ecy().dwb();
			}
		}

		/// <summary>
		/// Resolved once and cached, like CELTYPE, with no zero-handle check.
		/// </summary>
		public Layer CLAYER
		{
			get
			{
				if (currentLayer == null)
				{
					ulong handle = drawing.GetCore().ecy().dtt().GetValue();
					currentLayer = (Layer)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Layer);
				}
				return currentLayer;
			}
		}

		public int CMLJUST
		{
			get
			{
				return drawing.GetCore().ecy().aej();
			}
		}

		public double CMLSCALE
		{
			get
			{
				return drawing.GetCore().ecy().dwh();
			}
		}

		public int DIMADEC
		{
			get
			{
				return drawing.GetCore().ecy().afe();
			}
		}

		public int DIMALT
		{
			get
			{
				return drawing.GetCore().ecy().aey();
			}
		}

		public int DIMALTD
		{
			get
			{
				return drawing.GetCore().ecy().aez();
			}
		}

		public double DIMALTF
		{
			get
			{
				return drawing.GetCore().ecy().dyg();
			}
		}

		public double DIMALTRND
		{
			get
			{
				return drawing.GetCore().ecy().dyq();
			}
		}

		public int DIMALTTD
		{
			get
			{
				return drawing.GetCore().ecy().afi();
			}
		}

		public int DIMALTTZ
		{
			get
			{
				return drawing.GetCore().ecy().afu();
			}
		}

		public int DIMALTU
		{
			get
			{
				return drawing.GetCore().ecy().afh();
			}
		}

		public int DIMALTZ
		{
			get
			{
				return drawing.GetCore().ecy().aft();
			}
		}

		public String DIMAPOST
		{
			get
			{
				return drawing.GetCore().ecy().dtw();
			}
		}

		public int DIMASO
		{
			get
			{
				return drawing.GetCore().ecy().dtd();
			}
		}

		public double DIMASZ
		{
			get
			{
				return drawing.GetCore().ecy().dxg();
			}
		}

		public int DIMAUNIT
		{
			get
			{
				return drawing.GetCore().ecy().afj();
			}
		}

		public int DIMAZIN
		{
			get
			{
				return drawing.GetCore().ecy().aew();
			}
		}

		/// <summary>
		/// A zero handle means no block is set, and the getter returns null.
		/// </summary>
		public Block DIMBLK
		{
			get
			{
				// The handle is read on every call, but it is only used while nothing is cached
				// yet.
				ulong handle = drawing.GetCore().ecy().dwa().GetValue();
				// The null result for a zero handle is not cached, so the handle is checked again
				// on the next read.
				if ((dimBlock == null) && (handle != 0))
				{
					dimBlock = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
				}
				return dimBlock;
			}
		}

		public Block DIMBLK1
		{
			get
			{
				ulong handle = drawing.GetCore().ecy().dwd().GetValue();
				if ((dimBlock1 == null) && (handle != 0))
				{
					dimBlock1 = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
				}
				return dimBlock1;
			}
		}

		public Block DIMBLK2
		{
			get
			{
				ulong handle = drawing.GetCore().ecy().dwg().GetValue();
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
				return drawing.GetCore().ecy().dyc();
			}
		}

		/// <summary>
		/// The color index is cast to EntityColor without a range check. Values the enum does not
		/// define pass through unchanged.
		/// </summary>
		public EntityColor DIMCLRD
		{
			get
			{
				return (EntityColor)drawing.GetCore().ecy().dtx().ColorIndex;
			}
		}

		public EntityColor DIMCLRE
		{
			get
			{
				return (EntityColor)drawing.GetCore().ecy().dud().ColorIndex;
			}
		}

		public EntityColor DIMCLRT
		{
			get
			{
				return (EntityColor)drawing.GetCore().ecy().duj().ColorIndex;
			}
		}

		public int DIMDEC
		{
			get
			{
				return drawing.GetCore().ecy().aff();
			}
		}

		public double DIMDLE
		{
			get
			{
				return drawing.GetCore().ecy().dxq();
			}
		}

		public double DIMDLI
		{
			get
			{
				return drawing.GetCore().ecy().dxk();
			}
		}

		public int DIMDSEP
		{
			get
			{
				return drawing.GetCore().ecy().afm();
			}
		}

		public double DIMEXE
		{
			get
			{
				return drawing.GetCore().ecy().dxm();
			}
		}

		public double DIMEXO
		{
			get
			{
				return drawing.GetCore().ecy().dxi();
			}
		}

		public int DIMATFIT
		{
			get
			{
				return drawing.GetCore().ecy().afw();
			}
		}

		public int DIMFRAC
		{
			get
			{
				return drawing.GetCore().ecy().afk();
			}
		}

		public double DIMGAP
		{
			get
			{
				return drawing.GetCore().ecy().dyo();
			}
		}

		public int DIMJUST
		{
			get
			{
				return drawing.GetCore().ecy().afo();
			}
		}

		public Block DIMLDRBLK
		{
			get
			{
				ulong handle = drawing.GetCore().ecy().dvx().GetValue();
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
				return drawing.GetCore().ecy().dyi();
			}
		}

		public int DIMLIM
		{
			get
			{
				return drawing.GetCore().ecy().aep();
			}
		}

		public int DIMLUNIT
		{
			get
			{
				return drawing.GetCore().ecy().afl();
			}
		}

		public int DIMLWD
		{
			get
			{
				return drawing.GetCore().ecy().afz();
			}
		}

		public int DIMLWE
		{
			get
			{
				return drawing.GetCore().ecy().aga();
			}
		}

		public String DIMPOST
		{
			get
			{
				return drawing.GetCore().ecy().dtp();
			}
		}

		public double DIMRND
		{
			get
			{
				return drawing.GetCore().ecy().dxo();
			}
		}

		public int DIMSAH
		{
			get
			{
				return drawing.GetCore().ecy().afb();
			}
		}

		public double DIMSCALE
		{
			get
			{
				return drawing.GetCore().ecy().dxe();
			}
		}

		public int DIMSD1
		{
			get
			{
				return drawing.GetCore().ecy().afp();
			}
		}

		public int DIMSD2
		{
			get
			{
				return drawing.GetCore().ecy().afq();
			}
		}

		public int DIMSE1
		{
			get
			{
				return drawing.GetCore().ecy().aes();
			}
		}

		public int DIMSE2
		{
			get
			{
				return drawing.GetCore().ecy().aet();
			}
		}

		public int DIMSHO
		{
			get
			{
				return drawing.GetCore().ecy().acq();
			}
		}

		public int DIMSOXD
		{
			get
			{
				return drawing.GetCore().ecy().afd();
			}
		}

		public int DIMTAD
		{
			get
			{
				return drawing.GetCore().ecy().aeu();
			}
		}

		public int DIMTDEC
		{
			get
			{
				return drawing.GetCore().ecy().afg();
			}
		}

		public double DIMTFAC
		{
			get
			{
				return drawing.GetCore().ecy().dym();
			}
		}

		public int DIMTIH
		{
			get
			{
				return drawing.GetCore().ecy().aeq();
			}
		}

		public int DIMTIX
		{
			get
			{
				return drawing.GetCore().ecy().afc();
			}
		}

		public double DIMTM
		{
			get
			{
				return drawing.GetCore().ecy().dxu();
			}
		}

		public int DIMTMOVE
		{
			get
			{
				return drawing.GetCore().ecy().afn();
			}
		}

		public int DIMTOFL
		{
			get
			{
				return drawing.GetCore().ecy().afa();
			}
		}

		public int DIMTOH
		{
			get
			{
				return drawing.GetCore().ecy().aer();
			}
		}

		public int DIMTOL
		{
			get
			{
				return drawing.GetCore().ecy().aeo();
			}
		}

		public int DIMTOLJ
		{
			get
			{
				return drawing.GetCore().ecy().afr();
			}
		}

		public double DIMTP
		{
			get
			{
				return drawing.GetCore().ecy().dxs();
			}
		}

		public double DIMTSZ
		{
			get
			{
				return drawing.GetCore().ecy().dye();
			}
		}

		public double DIMTVP
		{
			get
			{
				return drawing.GetCore().ecy().dyk();
			}
		}

		public double DIMTXT
		{
			get
			{
				return drawing.GetCore().ecy().dya();
			}
		}

		/// <summary>
		/// Returns null when the stored handle is zero.
		/// </summary>
		public TextStyle DIMTXSTY
		{
			get
			{
				ulong handle = drawing.GetCore().ecy().dvu().GetValue();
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
				return drawing.GetCore().ecy().afs();
			}
		}

		public int DIMUPT
		{
			get
			{
				return drawing.GetCore().ecy().afv();
			}
		}

		public int DIMZIN
		{
			get
			{
				return drawing.GetCore().ecy().aev();
			}
		}

		public int DISPSILH
		{
			get
			{
				return drawing.GetCore().ecy().adi();
			}
		}

		public int EXTNAMES
		{
			get
			{
				return drawing.GetCore().ecy().agf();
			}
		}

		public double FACETRES
		{
			get
			{
				return drawing.GetCore().ecy().dwe();
			}
		}

		public double FILLETRAD
		{
			get
			{
				return drawing.GetCore().ecy().dug();
			}
		}

		public int FILLMODE
		{
			get
			{
				return drawing.GetCore().ecy().acu();
			}
		}

		public String HYPERLINKBASE
		{
			get
			{
				return drawing.GetCore().ecy().duo();
			}
		}

		public int INSUNITS
		{
			get
			{
				return drawing.GetCore().ecy().agm();
			}
		}

		public int ISOLINES
		{
			get
			{
				return drawing.GetCore().ecy().aei();
			}
		}

		public int LIMCHECK
		{
			get
			{
				return drawing.GetCore().ecy().acx();
			}
		}

		public double LTSCALE
		{
			get
			{
				return drawing.GetCore().ecy().dte();
			}
		}

		public int LUNITS
		{
			get
			{
				return drawing.GetCore().ecy().adm();
			}
		}

		public int LUPREC
		{
			get
			{
				return drawing.GetCore().ecy().adn();
			}
		}

		public int LWDISPLAY
		{
			get
			{
				return drawing.GetCore().ecy().agg();
			}
		}

		public int MAXACTVP
		{
			get
			{
				return drawing.GetCore().ecy().aeh();
			}
		}

		public String MENU
		{
			get
			{
				return drawing.GetCore().ecy().dtf();
			}
		}

		public int MIRRTEXT
		{
			get
			{
				return drawing.GetCore().ecy().adc();
			}
		}

		public double ELEVATION
		{
			get
			{
				return drawing.GetCore().ecy().dxc();
			}
		}

		public Point3d EXTMAX
		{
			get
			{
				return drawing.GetCore().ecy().dvt();
			}
		}

		public Point3d EXTMIN
		{
			get
			{
				return drawing.GetCore().ecy().dvq();
			}
		}

		public Point3d INSBASE
		{
			get
			{
				return drawing.GetCore().ecy().dvn();
			}
		}

		public Point2d LIMMAX
		{
			get
			{
				return drawing.GetCore().ecy().duc();
			}
		}

		public Point2d LIMMIN
		{
			get
			{
				return drawing.GetCore().ecy().dtv();
			}
		}

		public Point3d UCSORG
		{
			get
			{
				return drawing.GetCore().ecy().dvw();
			}
		}

		public Point3d UCSXDIR
		{
			get
			{
				return drawing.GetCore().ecy().dvz();
			}
		}

		public Point3d UCSYDIR
		{
			get
			{
				return drawing.GetCore().ecy().dwc();
			}
		}

		public int OLESTARTUP
		{
			get
			{
				return drawing.GetCore().ecy().agh();
			}
		}

		public int ORTHOMODE
		{
			get
			{
				return drawing.GetCore().ecy().acs();
			}
		}

		public int PDMODE
		{
			get
			{
				return drawing.GetCore().ecy().adr();
			}
		}

		public double PDSIZE
		{
			get
			{
				return drawing.GetCore().ecy().duu();
			}
		}

		public int PELLIPSE
		{
			get
			{
				return drawing.GetCore().ecy().adj();
			}
		}

		public int PLINEGEN
		{
			get
			{
				return drawing.GetCore().ecy().acr();
			}
		}

		public double PLINEWID
		{
			get
			{
				return drawing.GetCore().ecy().duy();
			}
		}

		public int PROXYGRAPHICS
		{
			get
			{
				return drawing.GetCore().ecy().adk();
			}
		}

		public double PELEVATION
		{
			get
			{
				return drawing.GetCore().ecy().dxa();
			}
		}

		public Point3d PEXTMAX
		{
			get
			{
				return drawing.GetCore().ecy().dtu();
			}
		}

		public Point3d PEXTMIN
		{
			get
			{
				return drawing.GetCore().ecy().dtn();
			}
		}

		public Point3d PINSBASE
		{
			get
			{
				return drawing.GetCore().ecy().dth();
			}
		}

		public Point2d PLIMMAX
		{
			get
			{
				return drawing.GetCore().ecy().dto();
			}
		}

		public Point2d PLIMMIN
		{
			get
			{
				return drawing.GetCore().ecy().dti();
			}
		}

		public int PSLTSCALE
		{
			get
			{
				return drawing.GetCore().ecy().acw();
			}
		}

		public Point3d PUCSORG
		{
			get
			{
				return drawing.GetCore().ecy().dub();
			}
		}

		public Point3d PUCSXDIR
		{
			get
			{
				return drawing.GetCore().ecy().dui();
			}
		}

		public Point3d PUCSYDIR
		{
			get
			{
				return drawing.GetCore().ecy().dun();
			}
		}

		public double PSVPSCALE
		{
			get
			{
				return drawing.GetCore().ecy().dwy();
			}
		}

		public int QTEXTMODE
		{
			get
			{
				return drawing.GetCore().ecy().acv();
			}
		}

		public int REGENMODE
		{
			get
			{
				return drawing.GetCore().ecy().act();
			}
		}

		public int SHADEDGE
		{
			get
			{
				return drawing.GetCore().ecy().aee();
			}
		}

		public int SHADEDIF
		{
			get
			{
				return drawing.GetCore().ecy().aef();
			}
		}

		public double SKETCHINC
		{
			get
			{
				return drawing.GetCore().ecy().dtz();
			}
		}

		public int SKPOLY
		{
			get
			{
				return drawing.GetCore().ecy().acz();
			}
		}

		public int SPLFRAME
		{
			get
			{
				return drawing.GetCore().ecy().adb();
			}
		}

		public int SPLINESEGS
		{
			get
			{
				return drawing.GetCore().ecy().adx();
			}
		}

		public int SPLINETYPE
		{
			get
			{
				return drawing.GetCore().ecy().aed();
			}
		}

		public int SURFTAB1
		{
			get
			{
				return drawing.GetCore().ecy().aeb();
			}
		}

		public int SURFTAB2
		{
			get
			{
				return drawing.GetCore().ecy().aec();
			}
		}

		public int SURFTYPE
		{
			get
			{
				return drawing.GetCore().ecy().aea();
			}
		}

		public int SURFU
		{
			get
			{
				return drawing.GetCore().ecy().ady();
			}
		}

		public int SURFV
		{
			get
			{
				return drawing.GetCore().ecy().adz();
			}
		}

		public double TDCREATE
		{
			get
			{
				return drawing.GetCore().ecy().dwn();
			}
		}

		public double TDINDWG
		{
			get
			{
				return drawing.GetCore().ecy().dwt();
			}
		}

		public double TDUPDATE
		{
			get
			{
				return drawing.GetCore().ecy().dwq();
			}
		}

		public double TDUSRTIMER
		{
			get
			{
				return drawing.GetCore().ecy().dww();
			}
		}

		public int TEXTQLTY
		{
			get
			{
				return drawing.GetCore().ecy().aek();
			}
		}

		public double TEXTSIZE
		{
			get
			{
				return drawing.GetCore().ecy().dtl();
			}
		}

		/// <summary>
		/// Returns null when the stored handle is zero; after the first non-zero lookup, the cached
		/// style is returned.
		/// </summary>
		public TextStyle TEXTSTYLE
		{
			get
			{
				ulong handle = drawing.GetCore().ecy().dua().GetValue();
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
				return drawing.GetCore().ecy().dul();
			}
		}

		public int TILEMODE
		{
			get
			{
				return drawing.GetCore().ecy().adf();
			}
		}

		public double TRACEWID
		{
			get
			{
				return drawing.GetCore().ecy().dts();
			}
		}

		public int TREEDEPTH
		{
			get
			{
				return drawing.GetCore().ecy().adl();
			}
		}

		public int UNITMODE
		{
			get
			{
				return drawing.GetCore().ecy().aeg();
			}
		}

		public int USERI1
		{
			get
			{
				return drawing.GetCore().ecy().ads();
			}
		}

		public int USERI2
		{
			get
			{
				return drawing.GetCore().ecy().adt();
			}
		}

		public int USERI3
		{
			get
			{
				return drawing.GetCore().ecy().adu();
			}
		}

		public int USERI4
		{
			get
			{
				return drawing.GetCore().ecy().adv();
			}
		}

		public int USERI5
		{
			get
			{
				return drawing.GetCore().ecy().adw();
			}
		}

		public double USERR1
		{
			get
			{
				return drawing.GetCore().ecy().dvc();
			}
		}

		public double USERR2
		{
			get
			{
				return drawing.GetCore().ecy().dvg();
			}
		}

		public double USERR3
		{
			get
			{
				return drawing.GetCore().ecy().dvj();
			}
		}

		public double USERR4
		{
			get
			{
				return drawing.GetCore().ecy().dvm();
			}
		}

		public double USERR5
		{
			get
			{
				return drawing.GetCore().ecy().dvp();
			}
		}

		public int VISRETAIN
		{
			get
			{
				return drawing.GetCore().ecy().adh();
			}
		}

		public int WORLDVIEW
		{
			get
			{
				return drawing.GetCore().ecy().ade();
			}
		}
	}
}
