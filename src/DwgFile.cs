/// <summary>
/// The writers' context: the open file stream every writer seeks in and writes to.
/// </summary>
internal sealed class DwgFile
{
        TempFileStream reader;

        /// <summary>
        /// The stream is kept as given; the writers position it themselves before each write.
        /// </summary>
        public DwgFile(TempFileStream reader)
        {
                this.reader = reader;
        }

        public TempFileStream GetReader()
        {
                return reader;
        }
}
