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

        // The accessors share names across types: hk/hl/hm/hn set the four strings and, with an
        // int or bool argument, major, minor, build, isValid and flags; without an argument they
        // return the strings, and dqo/dqq/dqr/dqp/dqs return the numbers and the flag.

        public string hk()
        {
                return name;
        }

        public void hk(string value)
        {
                name = value;
        }

        public string hl()
        {
                return version;
        }

        public void hl(string value)
        {
                version = value;
        }

        public string hm()
        {
                return product;
        }

        public void hm(string value)
        {
                product = value;
        }

        public string hn()
        {
                return comment;
        }

        public void hn(string value)
        {
                comment = value;
        }

        public int dqo()
        {
                return major;
        }

        public void hk(int value)
        {
                major = value;
        }

        public int dqq()
        {
                return minor;
        }

        public void hl(int value)
        {
                minor = value;
        }

        public int dqr()
        {
                return build;
        }

        public void hm(int value)
        {
                build = value;
        }

        public bool dqp()
        {
                return isValid;
        }

        public void hk(bool value)
        {
                isValid = value;
        }

        public int dqs()
        {
                return flags;
        }

        public void hn(int value)
        {
                flags = value;
        }
}
