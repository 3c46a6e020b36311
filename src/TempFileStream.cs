/*
 * Wraps one FileStream with a reusable read buffer and its own read position. CreateFile,
 * OpenFile, OpenReadOnly or AttachStream must run first, since the read, write and length members
 * use stream without a null check; CloseStream drops it. ReadAt reads from an absolute offset and
 * ReadNext continues where the last of those two stopped, both into the buffer returned by
 * GetBuffer, which EnsureBufferSize may replace on each read. ReadRange fills a caller's array
 * instead. The open paths also create a temp file and keep a BinaryFormatter serialization of its
 * FileInfo.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


internal sealed class TempFileStream
{
        FileStream stream;
        Byte[] buffer;
        byte[] serializedTemp;
        int position;
        int bufferSize;
        string filePath;
        UInt64 id;

        public TempFileStream()
        {
                position = 0;
                bufferSize = 1024;
                buffer = new Byte[bufferSize];
        }

        public byte[] GetBuffer()
        {
                return buffer;
        }
        internal byte[] GetSerializedTemp()
        {
                return serializedTemp;
        }

        public long GetLength()
        {
                return stream.Length;
        }

        public string GetFilePath()
        {
                return filePath;
        }

        public FileStream GetStream()
        {
                return stream;
        }


        public void CreateFile(string Filename, FileAccess fileAccess)
        {
                filePath = Filename;
                // FileMode.Create makes or truncates the file. Streams here share only for reading
                // and use a one-byte internal buffer. Unlike the open paths, no temp file is
                // created.
                stream = new FileStream(Filename, FileMode.Create, fileAccess, FileShare.Read, 1);
        }

        public void OpenFile(string filename, FileAccess fileAccess)
        {
                filePath = filename;
                stream = new FileStream(filename, FileMode.Open, fileAccess, FileShare.Read, 1);
                SerializeTempFile();
        }

        public void OpenReadOnly(string filename)
        {
                filePath = filename;
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read, 1);
                SerializeTempFile();
        }

        public void AttachStream(FileStream FileStream_)
        {
                stream = FileStream_;
                SerializeTempFile();
        }

        /// <summary>
        /// Setting stream to null makes repeated calls do nothing.
        /// </summary>
        public void CloseStream()
        {
                if (stream != null)
                {
                        stream.Close();
                        stream = null;
                }
        }

        public int ReadAt(int Position, int BytesToRead)
        {
                EnsureBufferSize(BytesToRead);
                // position takes the offset Seek returns and then advances by the count actually
                // read, which can be below BytesToRead near the end of the file.
                position = (int)stream.Seek(Position, SeekOrigin.Begin);
                int iBytesRead = stream.Read(buffer, 0, BytesToRead);
                position = position + iBytesRead;
                return iBytesRead;
        }


        public int ReadNext(int BytesToRead)
        {
                EnsureBufferSize(BytesToRead);
                // Seeking to the stored position first means that a ReadRange or WriteBytes call
                // in between doesn't change where ReadNext continues.
                position = (int)stream.Seek(position, SeekOrigin.Begin);
                int iBytesRead = stream.Read(buffer, 0, BytesToRead);
                position = position + iBytesRead;
                return iBytesRead;
        }

        public long ReadRange(long Position, int BytesToRead, byte[] Buffer)
        {
                // position is not updated here, and Buffer must hold at least BytesToRead bytes.
                stream.Seek(Position, SeekOrigin.Begin);
                int iBytesToRead = stream.Read(Buffer, 0, BytesToRead);
                return iBytesToRead;
        }


        public void WriteBytes(byte[] Data)
        {
                // Writes wherever the last seek or read left the stream.
                stream.Write(Data, 0, Data.Length);
        }


        /// <summary>
        /// Grows to NewLength + 2 when that exceeds the current size. Otherwise a buffer above 1024
        /// bytes is replaced on every call, by 1024 bytes if that suffices or else by the exact new
        /// size. Example: at 4096, reading 3000 gives a 3002-byte buffer, then reading 100 gives
        /// 1024, and at 1024 reading 500 keeps it. Arrays from earlier GetBuffer calls may then be
        /// stale.
        /// </summary>
        void EnsureBufferSize(int NewLength)
        {
                int MinBlockSize = NewLength + 2;
                if (MinBlockSize > bufferSize)
                {
                        buffer = null;
                        buffer = new byte[MinBlockSize];
                        bufferSize = MinBlockSize;
                }
                else
                {
                        //Lets start with checking if we can shrink back down to 1 kb.
                        if (bufferSize > 1024)
                        {
                                if (MinBlockSize <= 1024)
                                {
                                        buffer = null;
                                        buffer = new byte[1024];
                                        bufferSize = 1024;
                                }
                                else
                                {
                                        buffer = null;
                                        buffer = new byte[MinBlockSize];
                                        bufferSize = MinBlockSize;
                                }
                        }
                }
        }

        /// <summary>
        /// GetTempFileName creates an empty file on disk. MemoryStream.GetBuffer returns the
        /// stream's whole backing array, which can be longer than the serialized bytes.
        /// </summary>
        void SerializeTempFile()
        {
                MemoryStream memoryStream;
                BinaryFormatter binaryFormatter;
                FileInfo fileInfo = new FileInfo(System.IO.Path.GetTempFileName());

                binaryFormatter = new BinaryFormatter();
                memoryStream = new MemoryStream();
                binaryFormatter.Serialize(memoryStream, fileInfo);
                serializedTemp = memoryStream.GetBuffer();

        }

        /// <summary>
        /// Creates and returns another new temp file; serializedTemp is not read.
        /// </summary>
        internal FileInfo DeserializeTempFile()
        {
                FileInfo fi = new FileInfo(System.IO.Path.GetTempFileName());
                return fi;
        }


        internal void SetId(ulong value)
        {
                id = value;
        }


        internal ulong GetId()
        {
                return id;
        }
}
