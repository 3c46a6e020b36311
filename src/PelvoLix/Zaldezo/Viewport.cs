/*
 * Decodes one viewport object from a bit-packed byte record and exposes its view, grid, snap and
 * UCS settings as read-only properties. ReadFromBytes picks one of five decoders by FileVersion.
 * Each decoder reads fields in strict stream order from a BitStream and throws away values it does
 * not keep. It then opens a second reader over the same bytes, at a position it works out, to read
 * handles that decide the extension dictionary, the named UCS and the base UCS. NamedUCS and
 * BaseUCS turn those stored handles into UCS objects on first access through the drawing's object
 * table, so they give useful results only after decoding.
 */
namespace PelvoLix.Zaldezo
{
    using System.Diagnostics;

    /// <summary>
    /// In this class only the constructor and the Decode methods write the fields, and every
    /// property only reads them. Until ReadFromBytes has run, each property returns its field's
    /// default value.
    /// </summary>
    public class Viewport : DrawingObject
    {
        /// <summary>
        /// DebuggerBrowsable Never hides each backing field from the debugger's variable windows,
        /// so every value is shown once, through its matching property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double viewHeight;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double viewWidth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d viewCenter;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d viewTarget;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d viewDirection;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int arcSmoothness;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isGridOn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isUCSIconOn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isUCSIconAtOrigin;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isSnapOn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double snapAngle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d lowerLeftCorner;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d upperRightCorner;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d snapBasePoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d snapSpacing;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d gridSpacing;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double viewTwistAngle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double viewLensLength;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double viewFrontClip;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double viewBackClip;
        /// <summary>
        /// Built in the decoders from five separate stream bits worth 1, 2, 4, 16 and 8, so its
        /// value ranges from 0 to 31.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int viewMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RenderMode renderMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isUCSPerViewport;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d uCSOrigin;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d uCSXAxisVector;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d uCSYAxisVector;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double uCSElevation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OrthographicViewType orthographicViewType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isOrthographic;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UCSType uCSType;
        /// <summary>
        /// Written only when the named-UCS handle read in the handle section is nonzero, so it is
        /// meaningful only when uCSType is Named; namedUCS caches the object that NamedUCS resolves
        /// from it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong namedUCSHandle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UCS namedUCS;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BaseUCSType baseUCSType;
        /// <summary>
        /// Written only when the viewport is orthographic and its handle is nonzero; baseUCS caches
        /// the object that BaseUCS resolves from it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong baseUCSHandle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UCS baseUCS;
        /// <summary>
        /// Starts false in the constructor, and each decoder sets it true at the same point in the
        /// stream. It stays false only if ReadFromBytes received a version that has no decoder.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool hasAssociatedUCS;

        /// <summary>
        /// The drawing goes to the base class; NamedUCS and BaseUCS later reach its object table
        /// through this.drawing. The constructor reads no data, so the properties hold defaults
        /// until ReadFromBytes is called.
        /// </summary>
        internal Viewport(Drawing drawing) : base(drawing)
        {
            this.hasAssociatedUCS = false;
            this.objectKind = ObjectType.Viewport;
        }

        public bool HasAssociatedUCS
        {
            get
            {
                return this.hasAssociatedUCS;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public double ViewHeight
        {
            get
            {
                return this.viewHeight;
            }
        }

        public double ViewWidth
        {
            get
            {
                return this.viewWidth;
            }
        }

        public Point2d ViewCenter
        {
            get
            {
                return this.viewCenter;
            }
        }

        public Point3d ViewTarget
        {
            get
            {
                return this.viewTarget;
            }
        }

        public Point3d ViewDirection
        {
            get
            {
                return this.viewDirection;
            }
        }

        public int ArcSmoothness
        {
            get
            {
                return this.arcSmoothness;
            }
        }

        public bool IsGridOn
        {
            get
            {
                return this.isGridOn;
            }
        }

        public bool IsUCSIconOn
        {
            get
            {
                return this.isUCSIconOn;
            }
        }

        public bool IsUCSIconAtOrigin
        {
            get
            {
                return this.isUCSIconAtOrigin;
            }
        }

        public bool IsSnapOn
        {
            get
            {
                return this.isSnapOn;
            }
        }

        public double SnapAngle
        {
            get
            {
                return this.snapAngle;
            }
        }

        public Point2d LowerLeftCorner
        {
            get
            {
                return this.lowerLeftCorner;
            }
        }

        public Point2d UpperRightCorner
        {
            get
            {
                return this.upperRightCorner;
            }
        }

        public Point2d SnapBasePoint
        {
            get
            {
                return this.snapBasePoint;
            }
        }

        public Point2d SnapSpacing
        {
            get
            {
                return this.snapSpacing;
            }
        }

        public Point2d GridSpacing
        {
            get
            {
                return this.gridSpacing;
            }
        }

        public double ViewTwistAngle
        {
            get
            {
                return this.viewTwistAngle;
            }
        }

        public double ViewLensLength
        {
            get
            {
                return this.viewLensLength;
            }
        }

        public double ViewFrontClip
        {
            get
            {
                return this.viewFrontClip;
            }
        }

        public double ViewBackClip
        {
            get
            {
                return this.viewBackClip;
            }
        }

        /// <summary>
        /// A bit sum, not an enum. For example, if the first four mode bits are 1, 0, 1, 0 and the
        /// later fifth bit is 1, the value is 1 + 4 + 8 = 13.
        /// </summary>
        public int ViewMode
        {
            get
            {
                return this.viewMode;
            }
        }

        public RenderMode RenderMode
        {
            get
            {
                return this.renderMode;
            }
        }

        public bool IsUCSPerViewport
        {
            get
            {
                return this.isUCSPerViewport;
            }
        }

        public Point3d UCSOrigin
        {
            get
            {
                return this.uCSOrigin;
            }
        }

        public Point3d UCSXAxisVector
        {
            get
            {
                return this.uCSXAxisVector;
            }
        }

        public Point3d UCSYAxisVector
        {
            get
            {
                return this.uCSYAxisVector;
            }
        }

        public double UCSElevation
        {
            get
            {
                return this.uCSElevation;
            }
        }

        public OrthographicViewType OrthographicViewType
        {
            get
            {
                return this.orthographicViewType;
            }
        }

        /// <summary>
        /// True exactly when the decoder read a nonzero orthographicViewType. This flag also
        /// decides whether the last handle is read as a base UCS.
        /// </summary>
        public bool IsOrthographic
        {
            get
            {
                return this.isOrthographic;
            }
        }

        public UCSType UCSType
        {
            get
            {
                return this.uCSType;
            }
        }

        /// <summary>
        /// Resolves the handle only when uCSType is Named and nothing is cached yet, so an Unnamed
        /// viewport always returns null. A lookup that yields null leaves the cache empty, and the
        /// lookup runs again on the next access.
        /// </summary>
        public UCS NamedUCS
        {
            get
            {
                if ((this.uCSType == UCSType.Named) && (this.namedUCS == null))
                {
                    this.namedUCS = (UCS) this.drawing.GetObjectTable().GetObjectOfType(this.namedUCSHandle, ObjectType.UCS);
                }
                return this.namedUCS;
            }
        }

        public BaseUCSType BaseUCSType
        {
            get
            {
                return this.baseUCSType;
            }
        }

        /// <summary>
        /// Works like NamedUCS. It looks up a handle only when baseUCSType is UCS, so World and
        /// None both return null.
        /// </summary>
        public UCS BaseUCS
        {
            get
            {
                if ((this.baseUCSType == BaseUCSType.UCS) && (this.baseUCS == null))
                {
                    this.baseUCS = (UCS) this.drawing.GetObjectTable().GetObjectOfType(this.baseUCSHandle, ObjectType.UCS);
                }
                return this.baseUCS;
            }
        }

        /// <summary>
        /// Dispatches on exact version values. Any other FileVersion falls through all branches
        /// without throwing and leaves the object in its constructor state, with HasAssociatedUCS
        /// false.
        /// </summary>
        internal override void ReadFromBytes(byte[] abData, FileVersion enumFileVersion)
        {
            if (enumFileVersion == FileVersion.R15)
            {
                this.Decode15(abData);
            }
            else if (enumFileVersion == FileVersion.R18)
            {
                this.Decode18(abData);
            }
            else if (enumFileVersion == FileVersion.R21)
            {
                this.Decode21(abData);
            }
            else if (enumFileVersion == FileVersion.R24)
            {
                this.Decode24(abData);
            }
            else if (enumFileVersion == FileVersion.R27)
            {
                this.Decode27(abData);
            }
        }

        /// <summary>
        /// Layout: size prefix, a 32-bit seek value, the object handle and extended data, then the
        /// view, mode, grid, snap and UCS fields in order, then a jump to a handle section. In this
        /// version the name is stored inline, and the extension-dictionary handle is always present
        /// in the handle section.
        /// </summary>
        private void Decode15(byte[] abData)
        {
            int num;
            int num2;
            int num4;
            int num5;
            int num6;
            int num7;
            int num8;
            int num9;
            // Reading starts at bit 0 of abData; every read below advances the position, so
            // skipping or reordering any read shifts all later fields.
            BitStream reader = new BitStream(abData);
            int num11;
            // The decoded value itself is discarded. Only the prefix length in num11 is kept, and
            // it is passed to SeekBitPosition as its second argument.
            reader.ReadCompactInt32WithLength(out num11);
            reader.ReadCompactSmallInt();
            // num12 becomes the first argument to SeekBitPosition. It must still be read here so
            // that the handle after it starts at the right bit.
            int num12 = reader.ReadInt32();
            CompactInteger handle = new CompactInteger();
            // The first handle becomes uniqueId. The same CompactInteger is reused for every later
            // handle, so GetValue always returns the most recent ReadValue.
            handle.ReadValue(reader);
            this.uniqueId = handle.GetValue();
            // A zero count means no extended data follows. Otherwise ReadExtendedData consumes it
            // from the same reader before the next field.
            num = reader.ReadCompactSmallInt();
            if (num == 0)
            {
                this.hasXData = false;
            }
            else
            {
                this.ReadExtendedData(num, reader);
                this.hasXData = true;
            }
            // num2 is the number of handles in the handle section that sit between the first
            // handle and the extension-dictionary handle; the loop at the seek drops them all.
            num2 = reader.ReadSmallTagged();
            // In this version the name is an inline ReadString, placed right after the handle
            // count.
            this.name = reader.ReadString();
            // A bit, a compact integer and a bit are read only to reach the view height.
            reader.ReadOneBit();
            reader.ReadCompactSmallInt();
            reader.ReadOneBit();
            this.viewHeight = reader.ReadDoubleTagged();
            this.viewWidth = reader.ReadDoubleTagged();
            this.viewCenter = reader.ReadPoint2dRaw();
            this.viewTarget = reader.ReadPoint3dDouble();
            this.viewDirection = reader.ReadPoint3dDouble();
            this.viewTwistAngle = reader.ReadDoubleTagged();
            this.viewLensLength = reader.ReadDoubleTagged();
            this.viewFrontClip = reader.ReadDoubleTagged();
            this.viewBackClip = reader.ReadDoubleTagged();
            // num13 collects the view-mode bits. These four reads add 1, 2, 4 and 16, while bit 8
            // comes only after the render mode and corners, so it is added later.
            byte num13 = 0;
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 1);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 2);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 4);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 0x10);
            }
            // The byte is cast straight to RenderMode, so a value with no named member still
            // becomes that number.
            this.renderMode = (RenderMode) reader.ReadByte();
            this.lowerLeftCorner = reader.ReadPoint2dRaw();
            this.upperRightCorner = reader.ReadPoint2dRaw();
            // The fifth mode bit, worth 8, follows the corners in the stream. With earlier bits 0,
            // 1, 0, 1 and this bit 1, num13 becomes 2 + 16 + 8 = 26.
            num5 = reader.ReadOneBit();
            if (num5 == 1)
            {
                num13 = (byte) (num13 + 8);
            }
            // viewMode is assigned only once all five bits are known.
            this.viewMode = num13;
            this.arcSmoothness = reader.ReadCompactSmallInt();
            // This bit is skipped before the two UCS icon bits.
            reader.ReadOneBit();
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isUCSIconOn = false;
            }
            else
            {
                this.isUCSIconOn = true;
            }
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isUCSIconAtOrigin = false;
            }
            else
            {
                this.isUCSIconAtOrigin = true;
            }
            num6 = reader.ReadOneBit();
            if (num6 == 0)
            {
                this.isGridOn = false;
            }
            else
            {
                this.isGridOn = true;
            }
            this.gridSpacing = reader.ReadPoint2dRaw();
            num7 = reader.ReadOneBit();
            if (num7 == 0)
            {
                this.isSnapOn = false;
            }
            else
            {
                this.isSnapOn = true;
            }
            // A bit and a compact integer between the snap flag and the snap angle are read and
            // discarded.
            reader.ReadOneBit();
            reader.ReadCompactSmallInt();
            this.snapAngle = reader.ReadDoubleTagged();
            this.snapBasePoint = reader.ReadPoint2dRaw();
            this.snapSpacing = reader.ReadPoint2dRaw();
            // A discarded bit comes before the per-viewport UCS bit. hasAssociatedUCS is set at
            // this point regardless of any stream value.
            reader.ReadOneBit();
            this.hasAssociatedUCS = true;
            num8 = reader.ReadOneBit();
            if (num8 == 1)
            {
                this.isUCSPerViewport = true;
            }
            else
            {
                this.isUCSPerViewport = false;
            }
            this.uCSOrigin = reader.ReadPoint3dDouble();
            this.uCSXAxisVector = reader.ReadPoint3dDouble();
            this.uCSYAxisVector = reader.ReadPoint3dDouble();
            this.uCSElevation = reader.ReadDoubleTagged();
            // A zero orthographicViewType makes isOrthographic false, which later turns the last
            // handle's meaning into BaseUCSType.None.
            this.orthographicViewType = (OrthographicViewType) reader.ReadCompactSmallInt();
            if (((int) this.orthographicViewType) == 0)
            {
                this.isOrthographic = false;
            }
            else
            {
                this.isOrthographic = true;
            }
            // The reader is replaced by the stream that SeekBitPosition returns for num12 and
            // num11 over the same bytes, and every remaining read is a handle from that stream.
            reader = this.SeekBitPosition(num12, num11, abData);
            // The section's first handle is read and dropped, then num2 more are read and dropped,
            // so num2 must match the stream or all later handles shift.
            handle.ReadValue(reader);
            for (num9 = 0; num9 < num2; num9++)
            {
                handle.ReadValue(reader);
            }
            // In this version the extension-dictionary handle is always read. A zero value marks
            // its absence and leaves extensionDictionaryHandle unchanged.
            handle.ReadValue(reader);
            if (handle.GetValue() == 0UL)
            {
                this.hasExtensionDictionary = false;
            }
            else
            {
                this.extensionDictionaryHandle = handle.GetValue();
                this.hasExtensionDictionary = true;
            }
            // One handle is dropped, and the next decides the UCS type. A zero handle gives
            // Unnamed and does not touch namedUCSHandle.
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            if (handle.GetValue() == 0UL)
            {
                this.uCSType = UCSType.Unnamed;
            }
            else
            {
                this.uCSType = UCSType.Named;
                this.namedUCSHandle = handle.GetValue();
            }
            // The last handle is always read but is interpreted only for orthographic viewports.
            // For example, with orthographicViewType 0 the type is None even if this handle is
            // nonzero. With a nonzero type, a zero handle gives World and a nonzero one gives UCS.
            handle.ReadValue(reader);
            if (this.isOrthographic)
            {
                if (handle.GetValue() == 0UL)
                {
                    this.baseUCSType = BaseUCSType.World;
                }
                else
                {
                    this.baseUCSType = BaseUCSType.UCS;
                    this.baseUCSHandle = handle.GetValue();
                }
            }
            else
            {
                this.baseUCSType = BaseUCSType.None;
            }
        }

        /// <summary>
        /// Matches Decode15 except for one presence bit read right after the handle count. That bit
        /// decides whether the extension-dictionary handle exists in the handle section at all,
        /// instead of that handle being always present and zero when unused.
        /// </summary>
        private void Decode18(byte[] abData)
        {
            int num;
            int num2;
            int num4;
            int num5;
            int num6;
            int num7;
            int num8;
            int num9;
            bool flag;
            BitStream reader = new BitStream(abData);
            int num11;
            reader.ReadCompactInt32WithLength(out num11);
            reader.ReadCompactSmallInt();
            int num12 = reader.ReadInt32();
            CompactInteger handle = new CompactInteger();
            handle.ReadValue(reader);
            this.uniqueId = handle.GetValue();
            num = reader.ReadCompactSmallInt();
            if (num == 0)
            {
                this.hasXData = false;
            }
            else
            {
                this.ReadExtendedData(num, reader);
                this.hasXData = true;
            }
            num2 = reader.ReadSmallTagged();
            // A 0 bit sets flag, and the dictionary handle will be read after the dropped handles.
            // A 1 bit means no such handle is stored, so the next handle read is the one before
            // the named UCS.
            if (reader.ReadOneBit() == 0)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            // The name is still inline here, now after the presence bit.
            this.name = reader.ReadString();
            reader.ReadOneBit();
            reader.ReadCompactSmallInt();
            reader.ReadOneBit();
            this.viewHeight = reader.ReadDoubleTagged();
            this.viewWidth = reader.ReadDoubleTagged();
            this.viewCenter = reader.ReadPoint2dRaw();
            this.viewTarget = reader.ReadPoint3dDouble();
            this.viewDirection = reader.ReadPoint3dDouble();
            this.viewTwistAngle = reader.ReadDoubleTagged();
            this.viewLensLength = reader.ReadDoubleTagged();
            this.viewFrontClip = reader.ReadDoubleTagged();
            this.viewBackClip = reader.ReadDoubleTagged();
            byte num13 = 0;
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 1);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 2);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 4);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 0x10);
            }
            // Same bit order as Decode15: the render mode byte sits between the four early mode
            // bits and the corners.
            this.renderMode = (RenderMode) reader.ReadByte();
            this.lowerLeftCorner = reader.ReadPoint2dRaw();
            this.upperRightCorner = reader.ReadPoint2dRaw();
            num5 = reader.ReadOneBit();
            if (num5 == 1)
            {
                num13 = (byte) (num13 + 8);
            }
            this.viewMode = num13;
            this.arcSmoothness = reader.ReadCompactSmallInt();
            reader.ReadOneBit();
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isUCSIconOn = false;
            }
            else
            {
                this.isUCSIconOn = true;
            }
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isUCSIconAtOrigin = false;
            }
            else
            {
                this.isUCSIconAtOrigin = true;
            }
            num6 = reader.ReadOneBit();
            if (num6 == 0)
            {
                this.isGridOn = false;
            }
            else
            {
                this.isGridOn = true;
            }
            this.gridSpacing = reader.ReadPoint2dRaw();
            num7 = reader.ReadOneBit();
            if (num7 == 0)
            {
                this.isSnapOn = false;
            }
            else
            {
                this.isSnapOn = true;
            }
            reader.ReadOneBit();
            reader.ReadCompactSmallInt();
            this.snapAngle = reader.ReadDoubleTagged();
            this.snapBasePoint = reader.ReadPoint2dRaw();
            this.snapSpacing = reader.ReadPoint2dRaw();
            reader.ReadOneBit();
            this.hasAssociatedUCS = true;
            num8 = reader.ReadOneBit();
            if (num8 == 1)
            {
                this.isUCSPerViewport = true;
            }
            else
            {
                this.isUCSPerViewport = false;
            }
            this.uCSOrigin = reader.ReadPoint3dDouble();
            this.uCSXAxisVector = reader.ReadPoint3dDouble();
            this.uCSYAxisVector = reader.ReadPoint3dDouble();
            this.uCSElevation = reader.ReadDoubleTagged();
            this.orthographicViewType = (OrthographicViewType) reader.ReadCompactSmallInt();
            if (((int) this.orthographicViewType) == 0)
            {
                this.isOrthographic = false;
            }
            else
            {
                this.isOrthographic = true;
            }
            // From here on, handles come from the repositioned stream, exactly as in Decode15.
            reader = this.SeekBitPosition(num12, num11, abData);
            handle.ReadValue(reader);
            for (num9 = 0; num9 < num2; num9++)
            {
                handle.ReadValue(reader);
            }
            // When flag is false nothing is read, which keeps the following handle reads aligned
            // for records without a dictionary.
            if (flag)
            {
                handle.ReadValue(reader);
                this.extensionDictionaryHandle = handle.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            // One handle is dropped, and then the named-UCS handle is read, as in Decode15.
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            if (handle.GetValue() == 0UL)
            {
                this.uCSType = UCSType.Unnamed;
            }
            else
            {
                this.uCSType = UCSType.Named;
                this.namedUCSHandle = handle.GetValue();
            }
            // Same base-UCS rule as Decode15: only orthographic viewports read meaning from this
            // handle.
            handle.ReadValue(reader);
            if (this.isOrthographic)
            {
                if (handle.GetValue() == 0UL)
                {
                    this.baseUCSType = BaseUCSType.World;
                }
                else
                {
                    this.baseUCSType = BaseUCSType.UCS;
                    this.baseUCSHandle = handle.GetValue();
                }
            }
            else
            {
                this.baseUCSType = BaseUCSType.None;
            }
        }

        /// <summary>
        /// Follows Decode18's order with three changes. The name is not inline but comes from
        /// SeekRecordStart as a wide string. A bit, a byte, two doubles and a Color come between
        /// the render mode and the corners. Four handles, not one, are dropped before the named-UCS
        /// handle.
        /// </summary>
        private void Decode21(byte[] abData)
        {
            int num;
            int num2;
            int num4;
            int num5;
            int num6;
            int num7;
            int num8;
            int num9;
            bool flag;
            BitStream reader = new BitStream(abData);
            int num11;
            reader.ReadCompactInt32WithLength(out num11);
            reader.ReadCompactSmallInt();
            int num12 = reader.ReadInt32();
            CompactInteger handle = new CompactInteger();
            handle.ReadValue(reader);
            this.uniqueId = handle.GetValue();
            num = reader.ReadCompactSmallInt();
            if (num == 0)
            {
                this.hasXData = false;
            }
            else
            {
                this.ReadExtendedData(num, reader);
                this.hasXData = true;
            }
            num2 = reader.ReadSmallTagged();
            if (reader.ReadOneBit() == 0)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            // Only one compact integer comes before the view height here, where Decode18 has a
            // string and three other values.
            reader.ReadCompactSmallInt();
            this.viewHeight = reader.ReadDoubleTagged();
            this.viewWidth = reader.ReadDoubleTagged();
            this.viewCenter = reader.ReadPoint2dRaw();
            this.viewTarget = reader.ReadPoint3dDouble();
            this.viewDirection = reader.ReadPoint3dDouble();
            this.viewTwistAngle = reader.ReadDoubleTagged();
            this.viewLensLength = reader.ReadDoubleTagged();
            this.viewFrontClip = reader.ReadDoubleTagged();
            this.viewBackClip = reader.ReadDoubleTagged();
            byte num13 = 0;
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 1);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 2);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 4);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num13 = (byte) (num13 + 0x10);
            }
            this.renderMode = (RenderMode) reader.ReadByte();
            // These values and the Color are read only to move past them; Color.ReadFrom advances
            // this same reader.
            reader.ReadOneBit();
            reader.ReadByte();
            reader.ReadDoubleTagged();
            reader.ReadDoubleTagged();
            Color color = new Color();
            color.ReadFrom(reader);
            this.lowerLeftCorner = reader.ReadPoint2dRaw();
            this.upperRightCorner = reader.ReadPoint2dRaw();
            num5 = reader.ReadOneBit();
            if (num5 == 1)
            {
                num13 = (byte) (num13 + 8);
            }
            // Uses the same five-bit sum as the earlier decoders, with the fifth bit read after
            // the corners.
            this.viewMode = num13;
            this.arcSmoothness = reader.ReadCompactSmallInt();
            reader.ReadOneBit();
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isUCSIconOn = false;
            }
            else
            {
                this.isUCSIconOn = true;
            }
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isUCSIconAtOrigin = false;
            }
            else
            {
                this.isUCSIconAtOrigin = true;
            }
            num6 = reader.ReadOneBit();
            if (num6 == 0)
            {
                this.isGridOn = false;
            }
            else
            {
                this.isGridOn = true;
            }
            this.gridSpacing = reader.ReadPoint2dRaw();
            num7 = reader.ReadOneBit();
            if (num7 == 0)
            {
                this.isSnapOn = false;
            }
            else
            {
                this.isSnapOn = true;
            }
            reader.ReadOneBit();
            reader.ReadCompactSmallInt();
            this.snapAngle = reader.ReadDoubleTagged();
            this.snapBasePoint = reader.ReadPoint2dRaw();
            this.snapSpacing = reader.ReadPoint2dRaw();
            // A bit is discarded, and then hasAssociatedUCS is set, at the same point as in the
            // earlier decoders.
            reader.ReadOneBit();
            this.hasAssociatedUCS = true;
            num8 = reader.ReadOneBit();
            if (num8 == 1)
            {
                this.isUCSPerViewport = true;
            }
            else
            {
                this.isUCSPerViewport = false;
            }
            this.uCSOrigin = reader.ReadPoint3dDouble();
            this.uCSXAxisVector = reader.ReadPoint3dDouble();
            this.uCSYAxisVector = reader.ReadPoint3dDouble();
            this.uCSElevation = reader.ReadDoubleTagged();
            this.orthographicViewType = (OrthographicViewType) reader.ReadCompactSmallInt();
            if (((int) this.orthographicViewType) == 0)
            {
                this.isOrthographic = false;
            }
            else
            {
                this.isOrthographic = true;
            }
            // The name is read from a stream that SeekRecordStart builds from abData and the two
            // seek values. SeekBitPosition is then called again with the same inputs, so reading
            // the name cannot shift where the handles start.
            reader = this.SeekRecordStart(num12, num11, abData);
            this.name = reader.ReadStringWide();
            reader = this.SeekBitPosition(num12, num11, abData);
            // The first handle and the num2 handles are dropped as before.
            handle.ReadValue(reader);
            for (num9 = 0; num9 < num2; num9++)
            {
                handle.ReadValue(reader);
            }
            // The dictionary handle is read only when the presence bit was 0, as in Decode18.
            if (flag)
            {
                handle.ReadValue(reader);
                this.extensionDictionaryHandle = handle.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            // Four handles are dropped, and the fifth read decides the UCS type. Miscounting these
            // reads would treat an unrelated handle as the named UCS.
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            if (handle.GetValue() == 0UL)
            {
                this.uCSType = UCSType.Unnamed;
            }
            else
            {
                this.uCSType = UCSType.Named;
                this.namedUCSHandle = handle.GetValue();
            }
            // The base-UCS handle follows and is interpreted only when isOrthographic is true.
            handle.ReadValue(reader);
            if (this.isOrthographic)
            {
                if (handle.GetValue() == 0UL)
                {
                    this.baseUCSType = BaseUCSType.World;
                }
                else
                {
                    this.baseUCSType = BaseUCSType.UCS;
                    this.baseUCSHandle = handle.GetValue();
                }
            }
            else
            {
                this.baseUCSType = BaseUCSType.None;
            }
        }

        /// <summary>
        /// Uses the Decode21 field order, but derives both seek arguments from its header instead
        /// of reading a 32-bit value. The size and a handle bit count are read with their prefix
        /// lengths, and a tagged integer replaces the compact integer and Int32 of earlier headers.
        /// </summary>
        private void Decode24(byte[] abData)
        {
            int num;
            int num2;
            int num4;
            int num5;
            bool flag;
            BitStream reader = new BitStream(abData);
            int sizeLength;
            // objectSize is kept this time, and sizeLength records how long its encoding was.
            int objectSize = reader.ReadCompactInt32WithLength(out sizeLength);
            int handleLength;
            // The handle bit count is read with its own prefix length, in handleLength.
            int handleBits = (int) reader.ReadVarUInt64WithLength(out handleLength);
            // The two prefix lengths are added and passed to both seeks where num11 was used
            // before. For example, a 2-unit size prefix and a 1-unit handle prefix give 3.
            int total = sizeLength + handleLength;
            // objectSize times 8 minus the handle bits. For example, objectSize 120 and handleBits
            // 64 give 960 - 64 = 896, which is passed as the first seek argument.
            int num6 = objectSize * 8 - handleBits;
            // This tagged integer is read and discarded before the object handle.
            reader.ReadTaggedInt();
            CompactInteger handle = new CompactInteger();
            handle.ReadValue(reader);
            this.uniqueId = handle.GetValue();
            num = reader.ReadCompactSmallInt();
            if (num == 0)
            {
                this.hasXData = false;
            }
            else
            {
                this.ReadExtendedData(num, reader);
                this.hasXData = true;
            }
            num2 = reader.ReadSmallTagged();
            if (reader.ReadOneBit() == 0)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            // From here the field sequence matches Decode21, including the unnamed values and
            // Color after the render mode.
            reader.ReadCompactSmallInt();
            this.viewHeight = reader.ReadDoubleTagged();
            this.viewWidth = reader.ReadDoubleTagged();
            this.viewCenter = reader.ReadPoint2dRaw();
            this.viewTarget = reader.ReadPoint3dDouble();
            this.viewDirection = reader.ReadPoint3dDouble();
            this.viewTwistAngle = reader.ReadDoubleTagged();
            this.viewLensLength = reader.ReadDoubleTagged();
            this.viewFrontClip = reader.ReadDoubleTagged();
            this.viewBackClip = reader.ReadDoubleTagged();
            byte num7 = 0;
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num7 = (byte) (num7 + 1);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num7 = (byte) (num7 + 2);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num7 = (byte) (num7 + 4);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num7 = (byte) (num7 + 0x10);
            }
            // Same ordering constraint as before: the render mode byte comes between the early
            // mode bits and the discarded values.
            this.renderMode = (RenderMode) reader.ReadByte();
            reader.ReadOneBit();
            reader.ReadByte();
            reader.ReadDoubleTagged();
            reader.ReadDoubleTagged();
            Color color = new Color();
            color.ReadFrom(reader);
            this.lowerLeftCorner = reader.ReadPoint2dRaw();
            this.upperRightCorner = reader.ReadPoint2dRaw();
            num5 = reader.ReadOneBit();
            if (num5 == 1)
            {
                num7 = (byte) (num7 + 8);
            }
            this.viewMode = num7;
            this.arcSmoothness = reader.ReadCompactSmallInt();
            reader.ReadOneBit();
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isUCSIconOn = false;
            }
            else
            {
                this.isUCSIconOn = true;
            }
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isUCSIconAtOrigin = false;
            }
            else
            {
                this.isUCSIconAtOrigin = true;
            }
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isGridOn = false;
            }
            else
            {
                this.isGridOn = true;
            }
            this.gridSpacing = reader.ReadPoint2dRaw();
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isSnapOn = false;
            }
            else
            {
                this.isSnapOn = true;
            }
            reader.ReadOneBit();
            reader.ReadCompactSmallInt();
            this.snapAngle = reader.ReadDoubleTagged();
            this.snapBasePoint = reader.ReadPoint2dRaw();
            this.snapSpacing = reader.ReadPoint2dRaw();
            reader.ReadOneBit();
            this.hasAssociatedUCS = true;
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                this.isUCSPerViewport = true;
            }
            else
            {
                this.isUCSPerViewport = false;
            }
            this.uCSOrigin = reader.ReadPoint3dDouble();
            this.uCSXAxisVector = reader.ReadPoint3dDouble();
            this.uCSYAxisVector = reader.ReadPoint3dDouble();
            this.uCSElevation = reader.ReadDoubleTagged();
            this.orthographicViewType = (OrthographicViewType) reader.ReadCompactSmallInt();
            if (((int) this.orthographicViewType) == 0)
            {
                this.isOrthographic = false;
            }
            else
            {
                this.isOrthographic = true;
            }
            // Both seeks receive num6 and total. The name comes from the SeekRecordStart stream,
            // and the handles from a fresh SeekBitPosition stream.
            reader = this.SeekRecordStart(num6, total, abData);
            this.name = reader.ReadStringWide();
            reader = this.SeekBitPosition(num6, total, abData);
            handle.ReadValue(reader);
            // num2 handles are dropped after the first one, as in the other decoders.
            for (int i = 0; i < num2; i++)
            {
                handle.ReadValue(reader);
            }
            if (flag)
            {
                handle.ReadValue(reader);
                this.extensionDictionaryHandle = handle.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            // Four dropped handles come before the named-UCS handle, matching Decode21.
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            if (handle.GetValue() == 0UL)
            {
                this.uCSType = UCSType.Unnamed;
            }
            else
            {
                this.uCSType = UCSType.Named;
                this.namedUCSHandle = handle.GetValue();
            }
            // Same base-UCS rule: non-orthographic viewports get None whatever this handle holds.
            handle.ReadValue(reader);
            if (this.isOrthographic)
            {
                if (handle.GetValue() == 0UL)
                {
                    this.baseUCSType = BaseUCSType.World;
                }
                else
                {
                    this.baseUCSType = BaseUCSType.UCS;
                    this.baseUCSHandle = handle.GetValue();
                }
            }
            else
            {
                this.baseUCSType = BaseUCSType.None;
            }
        }

        /// <summary>
        /// Identical to Decode24 except for one extra bit, read and discarded right after the
        /// extension-dictionary presence bit.
        /// </summary>
        private void Decode27(byte[] abData)
        {
            int num;
            int num2;
            int num4;
            int num5;
            bool flag;
            BitStream reader = new BitStream(abData);
            int sizeLength;
            int objectSize = reader.ReadCompactInt32WithLength(out sizeLength);
            int handleLength;
            int handleBits = (int) reader.ReadVarUInt64WithLength(out handleLength);
            int total = sizeLength + handleLength;
            int num6 = objectSize * 8 - handleBits;
            reader.ReadTaggedInt();
            CompactInteger handle = new CompactInteger();
            handle.ReadValue(reader);
            this.uniqueId = handle.GetValue();
            num = reader.ReadCompactSmallInt();
            if (num == 0)
            {
                this.hasXData = false;
            }
            else
            {
                this.ReadExtendedData(num, reader);
                this.hasXData = true;
            }
            num2 = reader.ReadSmallTagged();
            if (reader.ReadOneBit() == 0)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            // This is the extra bit. Leaving it out would read every later field one bit early and
            // corrupt all values from the view height on.
            reader.ReadOneBit();
            reader.ReadCompactSmallInt();
            this.viewHeight = reader.ReadDoubleTagged();
            this.viewWidth = reader.ReadDoubleTagged();
            this.viewCenter = reader.ReadPoint2dRaw();
            this.viewTarget = reader.ReadPoint3dDouble();
            this.viewDirection = reader.ReadPoint3dDouble();
            this.viewTwistAngle = reader.ReadDoubleTagged();
            this.viewLensLength = reader.ReadDoubleTagged();
            this.viewFrontClip = reader.ReadDoubleTagged();
            this.viewBackClip = reader.ReadDoubleTagged();
            byte num7 = 0;
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num7 = (byte) (num7 + 1);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num7 = (byte) (num7 + 2);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num7 = (byte) (num7 + 4);
            }
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                num7 = (byte) (num7 + 0x10);
            }
            // From here on, the reads follow Decode24 exactly, through the seek and the handle
            // section.
            this.renderMode = (RenderMode) reader.ReadByte();
            reader.ReadOneBit();
            reader.ReadByte();
            reader.ReadDoubleTagged();
            reader.ReadDoubleTagged();
            Color color = new Color();
            color.ReadFrom(reader);
            this.lowerLeftCorner = reader.ReadPoint2dRaw();
            this.upperRightCorner = reader.ReadPoint2dRaw();
            num5 = reader.ReadOneBit();
            if (num5 == 1)
            {
                num7 = (byte) (num7 + 8);
            }
            this.viewMode = num7;
            this.arcSmoothness = reader.ReadCompactSmallInt();
            reader.ReadOneBit();
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isUCSIconOn = false;
            }
            else
            {
                this.isUCSIconOn = true;
            }
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isUCSIconAtOrigin = false;
            }
            else
            {
                this.isUCSIconAtOrigin = true;
            }
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isGridOn = false;
            }
            else
            {
                this.isGridOn = true;
            }
            this.gridSpacing = reader.ReadPoint2dRaw();
            num4 = reader.ReadOneBit();
            if (num4 == 0)
            {
                this.isSnapOn = false;
            }
            else
            {
                this.isSnapOn = true;
            }
            reader.ReadOneBit();
            reader.ReadCompactSmallInt();
            this.snapAngle = reader.ReadDoubleTagged();
            this.snapBasePoint = reader.ReadPoint2dRaw();
            this.snapSpacing = reader.ReadPoint2dRaw();
            reader.ReadOneBit();
            this.hasAssociatedUCS = true;
            num4 = reader.ReadOneBit();
            if (num4 == 1)
            {
                this.isUCSPerViewport = true;
            }
            else
            {
                this.isUCSPerViewport = false;
            }
            this.uCSOrigin = reader.ReadPoint3dDouble();
            this.uCSXAxisVector = reader.ReadPoint3dDouble();
            this.uCSYAxisVector = reader.ReadPoint3dDouble();
            this.uCSElevation = reader.ReadDoubleTagged();
            this.orthographicViewType = (OrthographicViewType) reader.ReadCompactSmallInt();
            if (((int) this.orthographicViewType) == 0)
            {
                this.isOrthographic = false;
            }
            else
            {
                this.isOrthographic = true;
            }
            // As in Decode24, the name and the handles are each read from their own stream built
            // from num6 and total.
            reader = this.SeekRecordStart(num6, total, abData);
            this.name = reader.ReadStringWide();
            reader = this.SeekBitPosition(num6, total, abData);
            handle.ReadValue(reader);
            for (int i = 0; i < num2; i++)
            {
                handle.ReadValue(reader);
            }
            if (flag)
            {
                handle.ReadValue(reader);
                this.extensionDictionaryHandle = handle.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            // Four handles are dropped before the named-UCS handle.
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            handle.ReadValue(reader);
            if (handle.GetValue() == 0UL)
            {
                this.uCSType = UCSType.Unnamed;
            }
            else
            {
                this.uCSType = UCSType.Named;
                this.namedUCSHandle = handle.GetValue();
            }
            // The final base-UCS handle is interpreted only when isOrthographic is true.
            handle.ReadValue(reader);
            if (this.isOrthographic)
            {
                if (handle.GetValue() == 0UL)
                {
                    this.baseUCSType = BaseUCSType.World;
                }
                else
                {
                    this.baseUCSType = BaseUCSType.UCS;
                    this.baseUCSHandle = handle.GetValue();
                }
            }
            else
            {
                this.baseUCSType = BaseUCSType.None;
            }
        }
    }
}
