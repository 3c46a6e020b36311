using System;
using System.IO;
using System.Text;

using PelvoLix.Zaldezo;

/// <summary>
/// The reading core behind Drawing: it opens a DWG file, detects its version from the first six
/// bytes, reads the file header and the section map with the container classes of that version,
/// and keeps the header variables, the classes and the object data by handle.
/// </summary>
internal sealed class DrawingCore
{
        /// <summary>
        /// Section locator record numbers as RecordFile names them; the same names, through
        /// RecordFile's name hashes, select the sections of R18 and later.
        /// </summary>
        const int HeaderRecord = 0;
        const int ClassesRecord = 1;
        const int HandlesRecord = 2;
        const int TemplateRecord = 4;

        TempFileStream fileData;
        FileVersion version;
        int maintenanceVersion;
        IntegrityCheckLevel checkLevel;
        BackupMethod backupMethod;
        object fileHeader;
        ObjectReaderBase reader;
        EntryTableBase pageMap;
        SectionBase sectionMap;
        DrawingDocument systemObjects;
        Classes classes;
        ChunkContainer objectStore;
        int measurement;
        ulong register;
        TempFileStream objectOffset;
        ChunkContainer seedStore;
        CompactInteger handleRecord;
        SpanRecord spans;

        public DrawingCore()
        {
                objectOffset = new TempFileStream();
                seedStore = new ChunkContainer(FileVersion.None);
                handleRecord = new CompactInteger();
                spans = new SpanRecord();
        }

        public void SetIntegrityCheckLevel(IntegrityCheckLevel level)
        {
                checkLevel = level;
        }

        public IntegrityCheckLevel GetIntegrityCheckLevel()
        {
                return checkLevel;
        }

        public void SetBackupMethod(BackupMethod method)
        {
                backupMethod = method;
        }

        public BackupMethod GetBackupMethod()
        {
                return backupMethod;
        }

        public void dwgSetFilePath(string path)
        {
                fileData = new TempFileStream();
                fileData.OpenReadOnly(path);
        }

        public void dwgSetFileStream(FileStream stream)
        {
                fileData = new TempFileStream();
                fileData.AttachStream(stream);
        }

        public TempFileStream dwgGetFileData()
        {
                return fileData;
        }

        public FileVersion dwgGetFileFormatVersion()
        {
                return version;
        }

        /// <summary>
        /// The file header: HeaderR15 for R15, HeaderLegacy for the later versions, null for an
        /// unknown version.
        /// </summary>
        public object dwgGetHeaderVariables()
        {
                return fileHeader;
        }

        public DrawingDocument dwgGetSystemObjects()
        {
                return systemObjects;
        }

        public Classes dwgGetDrawingClasses()
        {
                return classes;
        }

        /// <summary>
        /// The object data by handle; GetChunkData gives null for a handle the object map lacks.
        /// </summary>
        public ChunkContainer dwgGetSectionMap()
        {
                return objectStore;
        }

        public int dwgGetMeasurement()
        {
                return measurement;
        }

        /// <summary>
        /// Reads the whole file: file header and section map, header variables, classes, object
        /// map and object data, and MEASUREMENT. An unknown version reads nothing past the version.
        /// </summary>
        public void dwgSetFileData()
        {
                ReadContainer();
                if (version == FileVersion.Invalid)
                {
                        return;
                }
                ReadSections(ReadSection(HeaderRecord), ReadSection(ClassesRecord), ReadSection(HandlesRecord));
                ReadMeasurement(ReadSection(TemplateRecord));
        }

        /// <summary>
        /// Parses the header-variables, classes and object-map sections of the open file.
        /// </summary>
        internal void ReadSections(byte[] header, byte[] classBytes, byte[] handles)
        {
                systemObjects = new DrawingDocument(header, version, maintenanceVersion, checkLevel);
                classes = new Classes(classBytes, version, maintenanceVersion, checkLevel);
                ReadObjects(handles);
        }

        /// <summary>
        /// Reads the file header and, when the file has one, the header-variables section; it opens
        /// the container itself, so it needs no earlier dwgSetFileData.
        /// </summary>
        public DrawingInformation dwgGetDrawingInformation()
        {
                DrawingInformation info = new DrawingInformation();
                ReadContainer();
                info.SetFormatVersion(version);
                if (version == FileVersion.Invalid)
                {
                        return info;
                }
                info.SetFormatMaintVersion(maintenanceVersion);
                // HeaderLegacy keeps the R15 header's fields.
                info.SetAcadVersion(((HeaderR15)fileHeader).GetAcadVersion());
                info.SetAcadMaintVersion(((HeaderR15)fileHeader).GetAcadMaintVersion());
                byte[] bytes = ReadSection(HeaderRecord);
                if (bytes != null)
                {
                        DrawingDocument document = new DrawingDocument(bytes, version, maintenanceVersion, checkLevel);
                        info.SetCreated(document.TDCreate);
                        info.SetModified(document.TDUpdate);
                        info.SetTotalEditingTime(document.TDInDwg);
                        info.SetModelSpaceExtentsMin(document.ExtMin);
                        info.SetModelSpaceExtentsMax(document.ExtMax);
                }
                return info;
        }

        /// <summary>
        /// The version string sits in the first six bytes and the maintenance version at 0x0B.
        /// </summary>
        internal static FileVersion DetectVersion(byte[] marker)
        {
                string text = Encoding.ASCII.GetString(marker, 0, 6);
                if (text == "AC1015") return FileVersion.R15;
                if (text == "AC1018") return FileVersion.R18;
                if (text == "AC1021") return FileVersion.R21;
                if (text == "AC1024") return FileVersion.R24;
                if (text == "AC1027") return FileVersion.R27;
                return FileVersion.Invalid;
        }

        /// <summary>
        /// Detects the version, then reads the file header, the page map and the section map with
        /// the container classes of that version.
        /// </summary>
        private void ReadContainer()
        {
                byte[] marker = new byte[12];
                fileData.ReadRange(0L, 12, marker);
                version = DetectVersion(marker);
                maintenanceVersion = marker[0x0B];
                if (version == FileVersion.R15)
                {
                        reader = new ObjectDataReader(fileData);
                        fileHeader = new HeaderR15(reader.ReadBytes());
                        // The locator count at 0x15 is read without a packet.
                        FileHeader5 locators = new FileHeader5(reader.ReadBytes((Packet)null));
                        byte[] records = reader.ReadBytes(locators);
                        pageMap = new RecordTable(records, locators.GetLeadingInt());
                        sectionMap = new RecordFile(records, locators.GetLeadingInt());
                }
                else if (version == FileVersion.R21)
                {
                        SectionReader sectionReader = new SectionReader(fileData, checkLevel);
                        reader = sectionReader;
                        fileHeader = new HeaderLegacy(reader.ReadBytes());
                        Packet packet = new Packet(reader.ReadEmpty());
                        ChainParameters parameters = new ChainParameters(reader.ReadBytes(packet));
                        sectionReader.SetSeed(parameters.Value33());
                        pageMap = new RecordListReader(reader.ReadBytes(parameters), (int)parameters.Value13());
                        // The stored section count includes the empty section, which the map skips.
                        sectionMap = new EntryTableReader(reader.ReadBytes(parameters, pageMap), (int)parameters.Value21() - 1);
                }
                else if (version != FileVersion.Invalid)
                {
                        reader = new IntegrityCheckedReader(fileData, checkLevel);
                        fileHeader = new HeaderLegacy(reader.ReadBytes());
                        Packet packet = new Packet();
                        packet.SetPayload(reader.ReadEmpty());
                        ProfileHeader profile = new ProfileHeader(reader.ReadBytes(packet));
                        pageMap = new BinaryEntryTable(reader.ReadBytes(profile), profile.GetColumns());
                        byte[] sections = reader.ReadBytes(profile, pageMap);
                        sectionMap = new HeaderSection(sections, sections.Length);
                }
                else
                {
                        fileHeader = null;
                }
        }

        /// <summary>
        /// Section data by locator record number, selected by the hash RecordFile gives the
        /// record's name; null when the file lists no sections or not this one.
        /// </summary>
        private byte[] ReadSection(int recordNumber)
        {
                if (sectionMap.GetFileRecords().Count == 0)
                {
                        return null;
                }
                return reader.ReadBytes(RecordFile.GetNameHash(RecordFile.GetRecordName(recordNumber)), pageMap, sectionMap);
        }

        /// <summary>
        /// Parses the object map and loads each object's bytes by handle. R15 objects sit at
        /// absolute file offsets; later versions keep them in the objects section, and R24/R27
        /// records carry the handle-stream size after the object size.
        /// </summary>
        internal void ReadObjects(byte[] handles)
        {
                ObjectIndexReader map = new ObjectIndexReader(handles, version, handles.Length, checkLevel);
                objectStore = new ChunkContainer(version);
                if (version == FileVersion.R15)
                {
                        long start, length;
                        map.GetSectionBounds(fileData, out start, out length);
                        byte[] objects = new byte[length];
                        fileData.ReadRange(start, (int)length, objects);
                        objectStore.WriteRelativeObjects(map, objects, start);
                }
                else if (version == FileVersion.R18 || version == FileVersion.R21)
                {
                        objectStore.WriteObjects(map, ReadObjectsSection());
                }
                else
                {
                        objectStore.UpdateObjects(map, ReadObjectsSection());
                }
        }

        /// <summary>
        /// The objects section has no locator record; it is named as the section writers name it.
        /// </summary>
        private byte[] ReadObjectsSection()
        {
                return reader.ReadBytes(RecordFile.GetNameHash(StringLookup.GetString(-704700849)), pageMap, sectionMap);
        }

        /// <summary>
        /// R15 keeps MEASUREMENT alone in locator record 4. From R18 the template section starts
        /// with the description (RS length, then one byte per character, two from R21) and
        /// MEASUREMENT follows it as an RS.
        /// </summary>
        private void ReadMeasurement(byte[] bytes)
        {
                if (bytes == null)
                {
                        return;
                }
                if (version == FileVersion.R15)
                {
                        measurement = BitConverter.ToInt16(bytes, 0);
                }
                else
                {
                        int charSize = (version >= FileVersion.R21) ? 2 : 1;
                        measurement = BitConverter.ToInt16(bytes, 2 + BitConverter.ToInt16(bytes, 0) * charSize);
                }
        }

        /// <summary>
        /// The trial check's key table. It holds no key, so every mask reads 0.
        /// </summary>
        public ulong GetKeyMask(int index)
        {
                return 0UL;
        }

        public FileInfo GetFileInfo()
        {
                return fileData.DeserializeTempFile();
        }

        public void avy(ulong value)
        {
                register = value;
        }

        public ulong edn()
        {
                return register;
        }

        public TempFileStream GetObjectOffset()
        {
                return objectOffset;
        }

        public ChunkContainer GetSeedStore()
        {
                return seedStore;
        }

        public CompactInteger GetHandleRecord()
        {
                return handleRecord;
        }

        public SpanRecord GetSpans()
        {
                return spans;
        }
}
