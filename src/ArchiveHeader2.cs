/// <summary>
/// Holds the name, version numbers and flags read from an archive header.
/// </summary>
internal sealed class ArchiveHeader2
{
        string name;
        string version;
        string product;
        string comment;
        int major;
        int minor;
        int build;
        bool isValid;
        int flags;

        /// <summary>
        /// Every field stays at its default until something sets it.
        /// </summary>
        public ArchiveHeader2()
        {
        }
}
