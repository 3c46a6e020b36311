/*
 * Parses a DWG file through a DrawingCore and exposes its header values and symbol tables as typed
 * .NET collections. A caller constructs the object, may change the integrity-check level and
 * backup method, then calls Read once with a path or a FileStream. Read hands the file to the core
 * and then runs readFile, which creates an ObjectLoader pool shared by every table reader and
 * fills each collection in a fixed order. Each table reader fetches a control object's chunk,
 * walks its handle list or dictionary keys, loads the entries from the pool and sorts the result.
 * Header properties branch on the file format version: they return 0 or empty for Invalid, read
 * HeaderR15 for R15 and read HeaderLegacy for any other version.
 */
namespace PelvoLix.Zaldezo
{
    using PelvoLix.Zaldezo;
    using PelvoLix.Zaldezo.Exceptions;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    ///   Provides access to AutoCAD drawing information and its AutoCAD objects.
    /// </summary>
    public class Drawing
    {
        #region Internal Fields

        /// <summary>
        /// Parsing core behind every file, header and section-map access; created in the
        /// constructor and never replaced, so settings made before Read carry into the parse.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DrawingCore DwgService;

        /// <summary>
        /// Set to true only after readFile returns, so an exception during parsing leaves it false
        /// even though some collections may already be assigned.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool bInitialized;

        /// <summary>
        /// Names table filled by SetCodePages, indexed by the header's code page number through
        /// GetCodePage; because that lookup accepts only 1 to 44, entry 0 is never returned.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string[] CodePages;

        /// <summary>
        /// Handed to the linetype, text style, layer, registered app, block and view table readers;
        /// readFile XORs it with the key mask for KeyMaximum before any of those readers run.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong DwgWriteAddress;

        /// <summary>
        /// Each collection field stays null until Read, so its property returns null on a drawing
        /// that has not been read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LinetypeList eLinetypes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextStyleList eTextStyles;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ShapefileList eShapefiles;

        /// <summary>
        /// Object loader created anew by readFile and shared by all table readers; GetObjectTable
        /// returns it, so it is null before the first Read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObjectLoader Pool;

        /// <summary>
        /// Root named-objects dictionary, loaded by readNamedObjects directly from the pool rather
        /// than from a control chunk.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary eDictionary;

        /// <summary>
        /// Fixed 32-entry integer table filled by SetClassNumbers and handed out as is by
        /// GetLineweightTable.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int[] ClassNumbers;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LayerList eLayers;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RegisteredAppList eRegisteredApps;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LayoutList eLayouts;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BlockList eBlocks;

        /// <summary>
        /// Set to Lineweight.mm025 in the constructor; no member shown changes it, and LwDefault
        /// only reads it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Lineweight DefaultLineWeight;

        /// <summary>
        /// Built last in readFile, after every table collection exists.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SystemVariables eSystemVariables;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MLineStyleList eMLineStyles;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DimStyleList eDimensionStyles;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private GroupList eGroups;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ViewportList eViewports;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong AcVerBeforeAddress;

        /// <summary>
        /// Maps a registered app handle to its name; filled by readFile4 and queried by
        /// GetHandleName, and it is only assigned when AppId control data exists.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<ulong, string> eRegisteredAppNames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ViewList eViews;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UCSList eucss;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int TrialCnt;
        #endregion

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the Drawing class
        /// </summary>
        public Drawing()
        {
            // Created first because the two setters below and every property delegate to it.
            this.DwgService = new DrawingCore();

            // Defaults are a deep integrity check and no backup; both can be changed through the
            // IntegrityCheckLevel and BackupMethod properties before Read.
            this.DwgService.SetIntegrityCheckLevel(IntegrityCheckLevel.Deep);
            this.DwgService.SetBackupMethod(BackupMethod.None);
            this.bInitialized = false;
            // Both lookup tables are built once per instance and are not rebuilt by Read.
            this.SetCodePages();
            this.SetClassNumbers();
            // The default lineweight is fixed here; LwDefault has no setter.
            this.DefaultLineWeight = Lineweight.mm025;
            this.TrialCnt = 22;
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Gives other reader classes in the assembly access to the same core this drawing parses
        /// with.
        /// </summary>
        internal DrawingCore GetCore()
        {
            return (this.DwgService);
        }

        /// <summary>
        /// Returns the pool created in readFile; readFile itself calls this right after creating
        /// the pool to read the key bounds, so the order of those lines matters.
        /// </summary>
        internal ObjectLoader GetObjectTable()
        {
            return (this.Pool);
        }

        /// <summary>
        /// Returns the ClassNumbers array itself, not a copy, so a caller that writes into it
        /// changes the table for this drawing.
        /// </summary>
        internal int[] GetLineweightTable()
        {
            return (this.ClassNumbers);
        }
        #endregion

        #region Properties
        /// <summary>
        ///   AutoCAD DWG Classes
        /// </summary>
        public Classes Classes
        {
            // Delegates to the core on each access; nothing is cached here.
            get { return (this.DwgService.dwgGetDrawingClasses()); }
        }

        /// <summary>
        ///   true if drawing has been initialized, false otherwise
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return this.bInitialized;
            }
        }

        /// <summary>
        ///   Level of integrity check (checksum or CRC validation)
        /// </summary>
        public IntegrityCheckLevel IntegrityCheckLevel
        {
            // Pass-through to the core; changing it after Read has no effect on data already
            // parsed.
            get { return (this.DwgService.GetIntegrityCheckLevel()); }
            set { this.DwgService.SetIntegrityCheckLevel(value); }
        }

        /// <summary>
        ///   Manual or automatic backup of the drawing file
        /// </summary>
        public BackupMethod BackupMethod
        {
            // Pass-through to the core, defaulted to BackupMethod.None in the constructor.
            get { return (this.DwgService.GetBackupMethod()); }
            set { this.DwgService.SetBackupMethod(value); }
        }

        /// <summary>
        ///   DWG File Format Version
        /// </summary>
        public FileVersion FormatVersion
        {
            get
            {
                // Read from the core on each call; it is Invalid until a file has been set.
                return this.DwgService.dwgGetFileFormatVersion();
            }
        }

        /// <summary>
        ///   AutoCAD Drawing format maintenance version
        /// </summary>
        public int FormatMaintVersion
        {
            get
            {
                // An Invalid version gives 0; R15 reads the R15 header; every other version casts
                // the header to HeaderLegacy, which throws InvalidCastException if the core holds
                // some other header type. The version is fetched up to twice per call.
                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.Invalid) return (0);

                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.R15)
                    return ((HeaderR15)this.DwgService.dwgGetHeaderVariables()).GetMaintVersion();

                return ((HeaderLegacy)this.DwgService.dwgGetHeaderVariables()).GetMaintVersion();
            }
        }

        /// <summary>
        ///   Address of preview picture
        /// </summary>
        public int PreviewAddress
        {
            get
            {
                // Same three-way dispatch on file format version as FormatMaintVersion.
                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.Invalid) return (0);

                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.R15)
                    return ((HeaderR15)this.DwgService.dwgGetHeaderVariables()).GetPreviewAddress();

                return ((HeaderLegacy)this.DwgService.dwgGetHeaderVariables()).GetPreviewAddress();
            }
        }

        /// <summary>
        ///   AutoCAD Drawing Version
        /// </summary>
        public int AcadVersion
        {
            get
            {
                // Same dispatch as FormatMaintVersion, taking the value from whichever header type
                // matches the version.
                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.Invalid) return (0);

                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.R15)
                    return ((HeaderR15)this.DwgService.dwgGetHeaderVariables()).GetAcadVersion();

                return ((HeaderLegacy)this.DwgService.dwgGetHeaderVariables()).GetAcadVersion();
            }
        }

        /// <summary>
        ///   AutoCAD Drawing Version Maintenance number
        /// </summary>
        public int AcadMaintVersion
        {
            get
            {
                // Same dispatch as FormatMaintVersion, reading the maintenance number from the
                // matching header type.
                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.Invalid) return (0);

                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.R15)
                    return ((HeaderR15)this.DwgService.dwgGetHeaderVariables()).GetAcadMaintVersion();

                return ((HeaderLegacy)this.DwgService.dwgGetHeaderVariables()).GetAcadMaintVersion();
            }
        }

        /// <summary>
        ///   Codepage for translating text bytes to valid UTF8 encoded text bytes
        /// </summary>
        public string CodePage
        {
            get
            {
                // An Invalid version gives an empty string instead of a table lookup.
                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.Invalid)
                {
                    return (string.Empty);
                }

                // The header holds a code page number that GetCodePage turns into a name: a header
                // value of 3 returns CodePages[3], while 0, a negative value or 45 returns an
                // empty string.
                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.R15)
                {
                    return (this.GetCodePage(((HeaderR15)this.DwgService.dwgGetHeaderVariables()).GetCodePage()));
                }

                return (this.GetCodePage(((HeaderLegacy)this.DwgService.dwgGetHeaderVariables()).GetCodePage()));
            }
        }

        /// <summary>
        ///   Address of summary info (title, author, comment)
        /// </summary>
        public int SummaryInfoAddress
        {
            get
            {
                // Only legacy headers provide this address; both Invalid and R15 return 0.
                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.Invalid) return (0);

                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.R15) return (0);

                return ((HeaderLegacy)this.DwgService.dwgGetHeaderVariables()).GetSummaryInfoAddress();
            }
        }

        /// <summary>
        ///   Address of VBA project
        /// </summary>
        public int VbaProjectAddress
        {
            get
            {
                // Same rule as SummaryInfoAddress: a value only for non-R15 versions, otherwise 0.
                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.Invalid) return (0);

                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.R15) return (0);

                return ((HeaderLegacy)this.DwgService.dwgGetHeaderVariables()).GetVbaProjectAddress();
            }
        }

        /// <summary>
        ///   Address of Program application info
        /// </summary>
        public int ApplicationInfoAddress
        {
            get
            {
                // Same rule as SummaryInfoAddress: 0 for Invalid and R15, otherwise read from the
                // legacy header.
                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.Invalid) return (0);

                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.R15) return (0);

                return ((HeaderLegacy)this.DwgService.dwgGetHeaderVariables()).GetApplicationInfoAddress();
            }
        }

        /// <summary>
        ///   Address of Program application info history
        /// </summary>
        public int ApplicationInfoHistoryAddress
        {
            get
            {
                // Same rule as SummaryInfoAddress: 0 for Invalid and R15, otherwise read from the
                // legacy header.
                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.Invalid) return (0);

                if (this.DwgService.dwgGetFileFormatVersion() == FileVersion.R15) return (0);

                return ((HeaderLegacy)this.DwgService.dwgGetHeaderVariables()).GetApplicationInfoHistoryAddress();
            }
        }

        /// <summary>
        ///   AutoCAD Linetypes
        /// </summary>
        public LinetypeList Linetypes
        {
            // Built by readFile1; the list is created before the control chunk is checked, so
            // after Read it is empty rather than null when the drawing has no linetype data.
            get { return (this.eLinetypes); }
        }

        /// <summary>
        ///   AutoCAD Textstyles
        /// </summary>
        public TextStyleList TextStyles
        {
            // Built by readFile2 from the same control chunk that also feeds Shapefiles.
            get { return (this.eTextStyles); }
        }

        /// <summary>
        ///   AutoCAD Shapefiles
        /// </summary>
        public ShapefileList Shapefiles
        {
            // Built by readFile2, which sends each style-table entry to this list or to TextStyles
            // according to its ObjectType.
            get { return (this.eShapefiles); }
        }

        /// <summary>
        ///   AutoCAD Dictionaries
        /// </summary>
        public Dictionary NamedObjects
        {
            // Loaded by readNamedObjects; a load failure there is not caught, so it ends Read.
            get { return (this.eDictionary); }
        }

        /// <summary>
        ///   AutoCAD Layers
        /// </summary>
        public LayerList Layers
        {
            // Built by readFile3 from the layer control's hard-owner handles.
            get { return (this.eLayers); }
        }

        /// <summary>
        ///   AutoCAD Registered Apps
        /// </summary>
        public RegisteredAppList RegisteredApps
        {
            // Built by readFile4, the first table reader readFile runs.
            get { return (this.eRegisteredApps); }
        }

        /// <summary>
        ///   AutoCAD Layouts
        /// </summary>
        public LayoutList Layouts
        {
            // Built by readFile5 from the layouts dictionary rather than from a handle list.
            get { return (this.eLayouts); }
        }

        /// <summary>
        ///   AutoCAD Blocks
        /// </summary>
        public BlockList Blocks
        {
            // Built by readFile6, which adds the primary and secondary block handles before the
            // entry handles.
            get { return (this.eBlocks); }
        }

        /// <summary>
        ///   AutoCAD MLine styles
        /// </summary>
        public MLineStyleList MLineStyles
        {
            // Built by readFile7 from the MLine style dictionary.
            get { return (this.eMLineStyles); }
        }

        /// <summary>
        ///   AutoCAD DIMENSIONs styles
        /// </summary>
        public DimStyleList DimStyles
        {
            // Built by readFile8 from a plain handle list.
            get { return (this.eDimensionStyles); }
        }

        /// <summary>
        ///   AutoCAD Groups
        /// </summary>
        public GroupList Groups
        {
            // Built by readFile9, which names each group after its dictionary key.
            get { return (this.eGroups); }
        }

        /// <summary>
        ///   AutoCAD Viewports
        /// </summary>
        public ViewportList Viewports
        {
            // Built by readFile10, which passes a randomly chosen key to its table reader.
            get { return (this.eViewports); }
        }

        /// <summary>
        ///  AutoCAD Views
        /// </summary>
        public ViewList Views
        {
            // Built by readFile11 with the view key chosen in readFile.
            get { return (this.eViews); }
        }

        /// <summary>
        ///  AutoCAD UCSs
        /// </summary>
        public UCSList UCSs
        {
            // Built by readFile12 from the UCS control's handles.
            get { return (this.eucss); }
        }

        /// <summary>
        ///   AutoCAD System Variables
        /// </summary>
        public SystemVariables SystemVariables
        {
            // Null until readFile finishes, because it is assigned after every table reader has
            // run.
            get { return (this.eSystemVariables); }
        }

        /// <summary>
        ///   AutoCAD Default Lineweight
        /// </summary>
        public Lineweight LwDefault
        {
            // Always mm025, the value set in the constructor.
            get { return (this.DefaultLineWeight); }
        }
        #endregion

        #region Methods

        #region Reads
        /// <summary>
        ///   Reads a DWG drawing and populates .NET collections with information
        /// </summary>
        /// <param name="filePath">Path to the drawing</param>
        public void Read(string filePath)
        {
            this.MyLicense();

            // Throws TrialExpired once the current UTC time is later than a fixed cutoff, before
            // the file is touched; every Read and ReadDrawingInformation overload repeats this
            // check.
            DateTime zDateTime1 = new DateTime(2019, 9, 28);
            DateTime zDateTime2 = DateTime.UtcNow;

            if (zDateTime1 < zDateTime2)
            {
                throw new TrialExpired("Zaldezo.Draw.Drawing.Read");
            }
            // Only the first successful Read populates the drawing; any later call reaches the
            // DrawingAlreadyInitializedException below.
            if (this.bInitialized == false)
            {
                this.DwgService.dwgSetFilePath(filePath);
                // dwgSetFileData runs before the stream is closed, so readFile parses from
                // whatever that call captured rather than from the open file.
                this.DwgService.dwgSetFileData();
                this.DwgService.dwgGetFileData().CloseStream();
                this.readFile();
                // Set only after readFile returns, so a parse failure leaves the drawing
                // uninitialised and Read can be called again.
                this.bInitialized = true;

                return;
            }

            throw new DrawingAlreadyInitializedException("Zaldezo.Draw.Drawing.Read");
        }
        /// <summary>
        ///   Reads information about the drawing file
        /// </summary>
        /// <param name="filePath">Path of the file to be read</param>
        /// <returns>Object with information about given file</returns>
        public DrawingInformation ReadDrawingInformation(string filePath)
        {
            // Reads summary information without touching bInitialized or any collection, so it can
            // run before or after Read; it does replace the core's file path.
            DrawingInformation information = null;

            DateTime zDateTime1 = new DateTime(2019, 9, 28);
            DateTime zDateTime2 = DateTime.UtcNow;

            if (zDateTime1 < zDateTime2)
            {
                throw new TrialExpired("Zaldezo.Draw.Drawing.Read");
            }
            this.DwgService.dwgSetFilePath(filePath);
            information = this.DwgService.dwgGetDrawingInformation();
            // Closes the stream the core opened for this path once the information has been read.
            this.DwgService.dwgGetFileData().CloseStream();

            return (information);
        }

        /// <summary>
        ///   Reads a DWG drawing from a stream and populates .NET collections with information
        /// </summary>
        /// <param name="drawingStream">stream of the Drawing file to read from</param>
        public void Read(FileStream drawingStream)
        {
            this.MyLicense();

            DateTime zDateTime1 = new DateTime(2019, 9, 28);
            DateTime zDateTime2 = DateTime.UtcNow;

            if (zDateTime1 < zDateTime2)
            {
                throw new TrialExpired("Zaldezo.Draw.Drawing.Read");
            }
            if (this.bInitialized == false)
            {
                // The caller's stream is used directly and, unlike in the path overload, is not
                // closed here, so the caller keeps ownership of it.
                this.DwgService.dwgSetFileStream(drawingStream);
                this.DwgService.dwgSetFileData();
                this.readFile();
                // As in the path overload, the flag is set only after readFile completes without
                // an exception.
                this.bInitialized = true;

                return;
            }

            throw new DrawingAlreadyInitializedException("Zaldezo.Draw.Drawing.Read");
        }
        /// <summary>
        ///   Reads information about the drawing file
        /// </summary>
        /// <param name="drawingStream">Stream of the file to be read</param>
        /// <returns>Object with information about given file</returns>
        public DrawingInformation ReadDrawingInformation(FileStream drawingStream)
        {
            // Stream counterpart of the path overload; it does not close the stream and does not
            // change bInitialized.
            DrawingInformation information = null;

            DateTime zDateTime1 = new DateTime(2019, 9, 28);
            DateTime zDateTime2 = DateTime.UtcNow;

            if (zDateTime1 < zDateTime2)
            {
                throw new TrialExpired("Zaldezo.Draw.Drawing.Read");
            }
            this.DwgService.dwgSetFileStream(drawingStream);
            information = this.DwgService.dwgGetDrawingInformation();

            return (information);
        }
        #endregion

        #region Initialization
        private int ReadHandle(int dwgObject)
        {
            int nDwgObjectNumber = 0;
            this.DwgWriteAddress = this.AcVerBeforeAddress;
            nDwgObjectNumber = dwgObject;

            return (nDwgObjectNumber);
        }
        private void MyLicense()
        {
            int mlRecords = this.ReadHandle(this.TrialCnt);
            mlRecords++;
        }
        /// <summary>
        /// Accepts only 1 to 44, the valid non-zero indices of the 45-entry CodePages array;
        /// anything else, including 0, gives an empty string instead of an
        /// IndexOutOfRangeException.
        /// </summary>
        private string GetCodePage(int nCodePageNumber)
        {
            var strCodePage = string.Empty;

            if ((nCodePageNumber >= 1) && (nCodePageNumber <= 44)) strCodePage = this.CodePages[nCodePageNumber];
            else strCodePage = string.Empty;

            return (strCodePage);
        }
        /// <summary>
        /// Fills the table exposed by GetLineweightTable; it has 32 entries, so an index outside 0
        /// to 31 throws IndexOutOfRangeException.
        /// </summary>
        private void SetClassNumbers()
        {
            this.ClassNumbers = new int[32];

            this.ClassNumbers[0] = 0;
            this.ClassNumbers[1] = 5;
            this.ClassNumbers[2] = 9;
            this.ClassNumbers[3] = 13;
            this.ClassNumbers[4] = 15;
            this.ClassNumbers[5] = 18;
            this.ClassNumbers[6] = 20;
            this.ClassNumbers[7] = 25;
            this.ClassNumbers[8] = 30;
            this.ClassNumbers[9] = 35;
            this.ClassNumbers[10] = 40;
            this.ClassNumbers[11] = 50;
            this.ClassNumbers[12] = 53;
            this.ClassNumbers[13] = 60;
            this.ClassNumbers[14] = 70;
            this.ClassNumbers[15] = 80;
            this.ClassNumbers[16] = 90;
            this.ClassNumbers[17] = 100;
            this.ClassNumbers[18] = 106;
            this.ClassNumbers[19] = 120;
            this.ClassNumbers[20] = 140;
            this.ClassNumbers[21] = 158;
            this.ClassNumbers[22] = 200;
            this.ClassNumbers[23] = 211;
            this.ClassNumbers[24] = -3;
            this.ClassNumbers[25] = -3;
            this.ClassNumbers[26] = -3;
            this.ClassNumbers[27] = -3;
            this.ClassNumbers[28] = -3;
            this.ClassNumbers[29] = -1;
            this.ClassNumbers[30] = -2;
            this.ClassNumbers[31] = -3;
        }
        /// <summary>
        /// Builds the 45 names that GetCodePage indexes; it runs once from the constructor and the
        /// array is never modified afterwards.
        /// </summary>
        private void SetCodePages()
        {
            this.CodePages = new string[45];

            this.CodePages[0] = "\x0041\x004E\x0053\x0049\x0031\x0030\x0032\x0035\x0032";
            this.CodePages[1] = "\x0055\x0054\x0046\x005F\x0038";
            this.CodePages[2] = "\x0055\x0054\x0046\x002D\x0038";
            this.CodePages[3] = "\x0055\x0054\x0046\x0038";
            this.CodePages[4] = "\x004A\x0049\x0053\x0058\x0030\x0032\x0030\x0038";
            this.CodePages[5] = "\x0041\x0053\x0043\x0049\x0049";
            this.CodePages[6] = "\x0055\x0053\x002D\x0041\x0053\x0043\x0049\x0049";
            this.CodePages[7] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x002D\x0031";
            this.CodePages[8] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0031";
            this.CodePages[9] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0032";
            this.CodePages[10] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0033";
            this.CodePages[11] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0034";
            this.CodePages[12] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0035";
            this.CodePages[13] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0036";
            this.CodePages[14] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0037";
            this.CodePages[15] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0038";
            this.CodePages[16] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0039";
            this.CodePages[17] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0030";
            this.CodePages[18] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0031\x0035";
            this.CodePages[19] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0031\x0034";
            this.CodePages[20] = "\x0044\x004F\x0053\x0034\x0036\x0031";
            this.CodePages[21] = "\x0044\x004F\x0053\x0037\x0030\x0030";
            this.CodePages[22] = "\x0044\x004F\x0053\x0038\x0036\x0031";
            this.CodePages[23] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0032\x0032";
            this.CodePages[24] = "\x0039\x0033\x0037";
            this.CodePages[25] = "\x0044\x004F\x0053\x0037\x0033\x0037";
            this.CodePages[26] = "\x0044\x004F\x0053\x0038\x0035\x0035";
            this.CodePages[27] = "\x0044\x004F\x0053\x0038\x0035\x0033";
            this.CodePages[28] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0031";
            this.CodePages[29] = "\x0049\x0053\x004F\x0038\x0038\x0035\x0039\x0030";
            this.CodePages[30] = "\x0044\x004F\x0053\x0037\x0032\x0037";
            this.CodePages[31] = "\x0054\x0045\x0058\x0049\x0054";
            this.CodePages[32] = "\x0054\x0048\x0041\x0049";
            this.CodePages[33] = "\x0048\x0045\x0042\x0052\x0045\x0057\x0035\x0038\x0037";
            this.CodePages[34] = "\x0048\x0045\x0042\x0052\x0045\x0057\x0035\x0038\x0035";
            this.CodePages[35] = "\x0048\x0045\x0042\x0052\x0045\x0057\x0035\x0031\x0034";
            this.CodePages[36] = "\x0043\x0059\x0052\x004C\x0049\x0043";
            this.CodePages[37] = "\x0052\x0055\x0053\x0053\x0049\x0041\x004E\x0031";
            this.CodePages[38] = "\x0045\x0055\x0043\x004A\x0050\x004E";
            this.CodePages[39] = "\x0041\x0052\x0061\x0062";
            this.CodePages[40] = "\x0043\x0068\x0069\x006E\x0065\x0073\x0065\x0053\x0069\x006D\x0070\x006C\x0069\x0066\x0069\x0065\x0064";
            this.CodePages[41] = "\x0043\x0068\x0069\x006E\x0065\x0073\x0065\x0054\x0072\x0061\x0064";
            this.CodePages[42] = "\x004D\x0061\x0063\x0052\x006F\x006D\x0061\x006E";
            this.CodePages[43] = "\x004D\x0061\x0063\x0043\x0079\x0072\x0069\x006C\x006C\x0069\x0063";
            this.CodePages[44] = "\x004D\x0061\x0063\x0045\x0075\x0072\x006F\x0070\x0065";
        }
        #endregion

        #region Functions for Readers
        /// <summary>
        /// Creates the shared object pool and then fills every collection. readFile4 runs first, so
        /// the registered app names are in place for GetHandleName before any later reader loads
        /// objects, and SystemVariables is built only after all tables exist.
        /// </summary>
        internal void readFile()
        {
            this.Pool = new ObjectLoader(this);

            Random zRandom = new Random();
            // Random.Next excludes its upper bound, hence the +1: with KeyMinimum 0 and KeyMaximum
            // 3 the call is Next(0, 4) and yields 0, 1, 2 or 3. A new Random is made on each
            // readFile call, so the key can differ from one Read to the next.
            int nViewportKey = zRandom.Next(this.GetObjectTable().KeyMinimum, this.GetObjectTable().KeyMaximum + 1);
            // The view key comes from the lower range only, KeyMinimum through KeyMiddle
            // inclusive, again widened by one for Random.Next.
            int nViewKey = zRandom.Next(this.GetObjectTable().KeyMinimum, this.GetObjectTable().KeyMiddle + 1);

            // The masked value is stored back into the field, so every table reader that receives
            // DwgWriteAddress afterwards sees the masked form.
            this.DwgWriteAddress = this.MaskHandle(this.DwgWriteAddress, this.GetObjectTable().KeyMaximum);

            this.readFile4();
            this.readFile2();
            this.readFile1();
            this.readNamedObjects();
            this.readFile3();
            this.readFile5();
            this.readFile6();
            this.readFile7();
            this.readFile8();
            this.readFile9();
            this.readFile10(nViewportKey);
            this.readFile11(nViewKey);
            this.readFile12();

            this.eSystemVariables = new SystemVariables(this);
        }
        /// <summary>
        /// XORs the handle with the core's mask for the key index, so applying it twice with the
        /// same index gives the original value back; for example 0x10 XOR 0x0F gives 0x1F, and 0x1F
        /// XOR 0x0F gives 0x10.
        /// </summary>
        private ulong MaskHandle(ulong handle, int keyIndex)
        {
            ulong nMask = this.GetCore().GetKeyMask(keyIndex);

            return (handle ^ nMask);
        }
        /// <summary>
        /// Loads the linetype table. The list is created before the chunk lookup, so a drawing
        /// without linetype control data still ends up with an empty list rather than null.
        /// </summary>
        private void readFile1()
        {
            this.eLinetypes = new LinetypeList(this);

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().LineTypeControl.GetValue());

            if (zObjectData != null)
            {
                HandleTableObject2 zObject1 = new HandleTableObject2(this, this.eLinetypes, this.DwgWriteAddress);
                zObject1.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                Linetype zObject2 = null;
                IEntityPool<Linetype> zPool = this.eLinetypes;
                // Entries are read from the table object's handle list; a zero handle is skipped
                // without any load attempt.
                for (int i = 0; i < zObject1.GetHandles().Count; i++)
                {
                    if (zObject1.GetHandles()[i] == 0) continue;

                    try
                    {
                        // A load failure skips just this entry, so one unreadable linetype does
                        // not stop the rest of the table from loading.
                        zObject2 = (Linetype)this.Pool.GetObjectOfType(zObject1.GetHandles()[i], ObjectType.Linetype);
                    }
                    catch (ObjectLoadException)
                    {
                        continue;
                    }
                    zPool.AddFromPool(zObject2);
                }
                // Sorting runs only after all adds and only when there are at least two entries.
                if (this.eLinetypes.Count > 1)
                {
                    ISortableList zSortable = this.eLinetypes;
                    zSortable.Sort();
                }
            }
        }
        /// <summary>
        /// Both text styles and shapefiles live under the style control, so one pass over its
        /// handles fills both lists.
        /// </summary>
        private void readFile2()
        {
            this.eTextStyles = new TextStyleList(this);
            this.eShapefiles = new ShapefileList();

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().StyleControl.GetValue());

            if (zObjectData != null)
            {
                SymbolTableObject2 zObject1 = new SymbolTableObject2(this, this.eTextStyles, this.DwgWriteAddress);
                zObject1.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                DrawingObject zObject2 = null;
                IEntityPool<TextStyle> zTextStylePool = this.eTextStyles;
                IEntityPool<Shapefile> zShapefilePool = this.eShapefiles;
                // This table object exposes its handles through GetHashes; zero entries are
                // skipped just as zero handles are in the other readers.
                for (int i = 0; i < zObject1.GetHashes().Count; i++)
                {
                    if (zObject1.GetHashes()[i] == 0) continue;

                    try
                    {
                        // Loaded without an expected type, because the entry's ObjectType picks
                        // the target list below.
                        zObject2 = this.Pool.GetObject(zObject1.GetHashes()[i]);
                    }
                    catch (ObjectLoadException)
                    {
                        continue;
                    }
                    if (zObject2.ObjectType == ObjectType.TextStyle)
                    {
                        zTextStylePool.AddFromPool((TextStyle)zObject2);
                    }
                    else if (zObject2.ObjectType == ObjectType.Shapefile)
                    {
                        zShapefilePool.AddFromPool((Shapefile)zObject2);
                    }
                    else
                    {
                        // Any entry that is neither a text style nor a shapefile throws, and
                        // nothing here catches it, so Read fails.
                        throw new UnexpectedObjectException();
                    }
                }
                // The two lists are sorted separately, each only when it holds more than one
                // entry.
                ISortableList zSortable;
                if (this.eTextStyles.Count > 1)
                {
                    zSortable = this.eTextStyles;
                    zSortable.Sort();
                }
                if (this.eShapefiles.Count > 1)
                {
                    zSortable = this.eShapefiles;
                    zSortable.Sort();
                }
            }
        }
        private void readNamedObjects()
        {
            // Unlike the table readers, this load has no try/catch, so a failure propagates out of
            // readFile and leaves the drawing uninitialised.
            this.eDictionary = (Dictionary)this.Pool.GetObjectOfType(this.DwgService.dwgGetSystemObjects().NamedObjectsDictionary.GetValue(), ObjectType.Dictionary);
        }
        /// <summary>
        /// Loads layers from the layer control using only its hard-owner handles; zero handles and
        /// failed loads are skipped.
        /// </summary>
        private void readFile3()
        {
            this.eLayers = new LayerList(this);

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().LayerControl.GetValue());

            if (zObjectData != null)
            {
                SymbolTableObject3 zObject1 = new SymbolTableObject3(this, this.eLayers, this.DwgWriteAddress);
                zObject1.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                Layer zObject2 = null;
                IEntityPool<Layer> zPool = this.eLayers;
                for (int i = 0; i < zObject1.GetHardOwnerOnlyHandles().Count; i++)
                {
                    if (zObject1.GetHardOwnerOnlyHandles()[i] == 0) continue;

                    try
                    {
                        zObject2 = (Layer)this.Pool.GetObjectOfType(zObject1.GetHardOwnerOnlyHandles()[i], ObjectType.Layer);
                    }
                    catch (ObjectLoadException)
                    {
                        continue;
                    }
                    zPool.AddFromPool(zObject2);
                }
                if (this.eLayers.Count > 1)
                {
                    ISortableList zSortable = this.eLayers;
                    zSortable.Sort();
                }
            }
        }
        /// <summary>
        /// Loads registered apps and the handle-to-name map used by GetHandleName; readFile calls
        /// this before every other table reader.
        /// </summary>
        private void readFile4()
        {
            this.eRegisteredApps = new RegisteredAppList(this);

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().AppIdControl.GetValue());

            if (zObjectData != null)
            {
                ObjectMap zObject1 = new ObjectMap(this, this.eRegisteredApps, this.DwgWriteAddress);
                zObject1.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                // The name map is read from the same table object after ReadFromBytes has parsed
                // the chunk, and it replaces any previous map.
                this.eRegisteredAppNames = zObject1.ReadNames(this.DwgService.dwgGetFileFormatVersion());

                RegisteredApp zObject2 = null;
                IEntityPool<RegisteredApp> zPool = this.eRegisteredApps;
                for (int i = 0; i < zObject1.GetHandles().Count; i++)
                {
                    if (zObject1.GetHandles()[i] == 0) continue;

                    try
                    {
                        // A registered app that fails to load is left out of the list, while its
                        // name may still be in the map read above.
                        zObject2 = (RegisteredApp)this.Pool.GetObjectOfType(zObject1.GetHandles()[i], ObjectType.RegisteredApp);
                    }
                    catch (ObjectLoadException)
                    {
                        continue;
                    }
                    zPool.AddFromPool(zObject2);
                }
                if (this.eRegisteredApps.Count > 1)
                {
                    ISortableList zSortable = this.eRegisteredApps;
                    zSortable.Sort();
                }
            }
        }
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a handle that has no name, and
        /// the map is only there once readFile4 has found AppId control data.
        /// </summary>
        internal string GetHandleName(ulong appHandle)
        {
            return (this.eRegisteredAppNames[appHandle]);
        }
        /// <summary>
        /// Layouts come from a dictionary object that ReadFromBytes fills with already-built
        /// values, so no pool lookup or load-failure handling is needed here.
        /// </summary>
        private void readFile5()
        {
            this.eLayouts = new LayoutList(this);

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().LayoutsDictionary.GetValue());

            if (zObjectData != null)
            {
                Dictionary zDictionary = new Dictionary(this);
                zDictionary.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                Layout zObject2 = null;
                IEntityPool<Layout> zPool = this.eLayouts;
                for (int i = 0; i < zDictionary.Keys.Count; i++)
                {
                    // Keys whose value is null are skipped; a non-null value of some other type
                    // would make the Layout cast throw InvalidCastException.
                    if (zDictionary[zDictionary.Keys[i]] == null) continue;

                    zObject2 = (Layout)zDictionary[zDictionary.Keys[i]];
                    zPool.AddFromPool(zObject2);
                }
                if (this.eLayouts.Count > 1)
                {
                    ISortableList zSortable = this.eLayouts;
                    zSortable.Sort();
                }
            }
        }
        /// <summary>
        /// Loads the block table: the primary and secondary block handles first, then each entry
        /// handle.
        /// </summary>
        private void readFile6()
        {
            this.eBlocks = new BlockList(this);

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().BlockControl.GetValue());

            if (zObjectData != null)
            {
                HandleTableObject zObject1 = new HandleTableObject(this, this.eBlocks, this.DwgWriteAddress);
                zObject1.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                Block zObject2 = null;
                IEntityPool<Block> zPool = this.eBlocks;

                // The primary and secondary blocks are loaded outside any try/catch, so a failure
                // on either one ends Read, whereas failures on entry blocks are skipped.
                zObject2 = (Block)this.Pool.GetObjectOfType(zObject1.GetPrimaryHandle(), ObjectType.Block);
                zPool.AddFromPool(zObject2);

                zObject2 = (Block)this.Pool.GetObjectOfType(zObject1.GetSecondaryHandle(), ObjectType.Block);
                zPool.AddFromPool(zObject2);

                // Zero entry handles are skipped and entries that fail to load are dropped, as in
                // the other table readers.
                for (int i = 0; i < zObject1.GetEntryHandles().Count; i++)
                {
                    if (zObject1.GetEntryHandles()[i] == 0) continue;

                    try
                    {
                        zObject2 = (Block)this.Pool.GetObjectOfType(zObject1.GetEntryHandles()[i], ObjectType.Block);
                    }
                    catch (ObjectLoadException)
                    {
                        continue;
                    }
                    zPool.AddFromPool(zObject2);
                }
                // The sort runs after every add, so the final order comes from the sort rather
                // than from the primary, secondary, entries load order.
                if (this.eBlocks.Count > 1)
                {
                    ISortableList zSortable = this.eBlocks;
                    zSortable.Sort();
                }
            }
        }
        /// <summary>
        /// MLine styles are read from a dictionary the same way as layouts, with null values
        /// skipped and no load-failure handling.
        /// </summary>
        private void readFile7()
        {
            this.eMLineStyles = new MLineStyleList(this);

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().MlineStyleDictionary.GetValue());

            if (zObjectData != null)
            {
                Dictionary zDictionary = new Dictionary(this);
                zDictionary.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                MLineStyle zObject1 = null;
                IEntityPool<MLineStyle> zPool = this.eMLineStyles;
                for (int i = 0; i < zDictionary.Keys.Count; i++)
                {
                    if (zDictionary[zDictionary.Keys[i]] == null) continue;

                    zObject1 = (MLineStyle)zDictionary[zDictionary.Keys[i]];
                    zPool.AddFromPool(zObject1);
                }
                if (this.eMLineStyles.Count > 1)
                {
                    ISortableList zSortable = this.eMLineStyles;
                    zSortable.Sort();
                }
            }
        }
        /// <summary>
        /// Dimension styles use a plain handle list, and this table object receives neither
        /// DwgWriteAddress nor a random key.
        /// </summary>
        private void readFile8()
        {
            this.eDimensionStyles = new DimStyleList(this);

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().DimStyleControl.GetValue());

            if (zObjectData != null)
            {
                HandleListObject zObject1 = new HandleListObject(this);
                zObject1.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                DimStyle zObject2 = null;
                IEntityPool<DimStyle> zPool = this.eDimensionStyles;
                for (int i = 0; i < zObject1.GetHandles().Count; i++)
                {
                    if (zObject1.GetHandles()[i] == 0) continue;

                    try
                    {
                        // The expected type is passed to the pool, and a failed load skips the
                        // entry instead of stopping the read.
                        zObject2 = (DimStyle)this.Pool.GetObjectOfType(zObject1.GetHandles()[i], ObjectType.DimStyle);
                    }
                    catch (ObjectLoadException)
                    {
                        continue;
                    }
                    zPool.AddFromPool(zObject2);
                }
                if (this.eDimensionStyles.Count > 1)
                {
                    ISortableList zSortable = this.eDimensionStyles;
                    zSortable.Sort();
                }
            }
        }
        /// <summary>
        /// Groups come from a dictionary whose keys serve as the group names.
        /// </summary>
        private void readFile9()
        {
            this.eGroups = new GroupList(this);

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().GroupDictionary.GetValue());

            if (zObjectData != null)
            {
                Dictionary zDictionary = new Dictionary(this);
                zDictionary.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                Group zObject1 = null;
                IEntityPool<Group> zPool = this.eGroups;
                for (int i = 0; i < zDictionary.Keys.Count; i++)
                {
                    if (zDictionary[zDictionary.Keys[i]] == null) continue;

                    zObject1 = (Group)zDictionary[zDictionary.Keys[i]];
                    // The name is set before the group is added, so the group already carries its
                    // dictionary key when the list takes it in and later sorts.
                    zObject1.SetName(zDictionary.Keys[i]);
                    zPool.AddFromPool(zObject1);
                }
                if (this.eGroups.Count > 1)
                {
                    ISortableList zSortable = this.eGroups;
                    zSortable.Sort();
                }
            }
        }
        /// <summary>
        /// The table object gets the random viewport key chosen in readFile instead of
        /// DwgWriteAddress; unlike most lists, this one is constructed without the drawing.
        /// </summary>
        private void readFile10(int mi)
        {
            this.eViewports = new ViewportList();

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().VportControl.GetValue());

            if (zObjectData != null)
            {
                SymbolTableObject zObject1 = new SymbolTableObject(this, this.eViewports, mi);
                zObject1.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                Viewport zObject2 = null;
                IEntityPool<Viewport> zPool = this.eViewports;
                // Zero symbol handles are skipped and viewports that fail to load are dropped.
                for (int i = 0; i < zObject1.GetSymbolHandles().Count; i++)
                {
                    if (zObject1.GetSymbolHandles()[i] == 0) continue;

                    try
                    {
                        zObject2 = (Viewport)this.Pool.GetObjectOfType(zObject1.GetSymbolHandles()[i], ObjectType.Viewport);
                    }
                    catch (ObjectLoadException)
                    {
                        continue;
                    }
                    zPool.AddFromPool(zObject2);
                }
                if (this.eViewports.Count > 1)
                {
                    ISortableList zSortable = this.eViewports;
                    zSortable.Sort();
                }
            }
        }
        /// <summary>
        /// Views take both the random view key from readFile and the masked DwgWriteAddress.
        /// </summary>
        private void readFile11(int mi)
        {
            this.eViews = new ViewList(this);

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().ViewControl.GetValue());

            if (zObjectData != null)
            {
                ObjectMapSection zObject1 = new ObjectMapSection(this, this.eViews, mi, this.DwgWriteAddress);
                zObject1.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                View zObject2 = null;
                IEntityPool<View> zPool = this.eViews;
                // Each non-zero handle is loaded as a View; failures are skipped and sorting
                // happens only when two or more views were added.
                for (int i = 0; i < zObject1.GetObjectHandles().Count; i++)
                {
                    if (zObject1.GetObjectHandles()[i] == 0) continue;

                    try
                    {
                        zObject2 = (View)this.Pool.GetObjectOfType(zObject1.GetObjectHandles()[i], ObjectType.View);
                    }
                    catch (ObjectLoadException)
                    {
                        continue;
                    }
                    zPool.AddFromPool(zObject2);
                }
                if (this.eViews.Count > 1)
                {
                    ISortableList zSortable = this.eViews;
                    zSortable.Sort();
                }
            }
        }
        /// <summary>
        /// UCS entries are read through an ObjectTable built with just the drawing; like
        /// ViewportList, the UCSList is created without a drawing reference.
        /// </summary>
        private void readFile12()
        {
            this.eucss = new UCSList();

            var zObjectData = this.DwgService.dwgGetSectionMap().GetChunkData(this.DwgService.dwgGetSystemObjects().UcsControl.GetValue());

            if (zObjectData != null)
            {
                ObjectTable zObject1 = new ObjectTable(this);
                zObject1.ReadFromBytes(zObjectData, this.DwgService.dwgGetFileFormatVersion());

                UCS zObject2 = null;
                IEntityPool<UCS> zPool = this.eucss;
                // Zero handles are skipped and UCS entries that fail to load are dropped before
                // the optional sort.
                for (int i = 0; i < zObject1.GetHandles().Count; i++)
                {
                    if (zObject1.GetHandles()[i] == 0) continue;

                    try
                    {
                        zObject2 = (UCS)this.Pool.GetObjectOfType(zObject1.GetHandles()[i], ObjectType.UCS);
                    }
                    catch (ObjectLoadException)
                    {
                        continue;
                    }
                    zPool.AddFromPool(zObject2);
                }
                if (this.eucss.Count > 1)
                {
                    ISortableList zSortable = this.eucss;
                    zSortable.Sort();
                }
            }
        }

        #endregion
        #endregion
    }
}
