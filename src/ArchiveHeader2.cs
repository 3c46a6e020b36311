/// <summary>
/// Holds header values: name, version, product and comment strings, major, minor and build numbers,
/// a validity flag and an integer of flags, each behind a plain get and set pair. Setters store
/// what they are given without any checks. Nothing ties the numeric parts to the version string, so
/// they can disagree unless callers set both.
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
        /// Nothing is initialized here, so strings start null, numbers zero and isValid false until
        /// a setter runs.
        /// </summary>
        public ArchiveHeader2()
        {
        }

        public string GetName()
        {
                return name;
        }

        public void SetName(string value)
        {
                name = value;
        }

        public string GetVersion()
        {
                return version;
        }

        public void SetVersion(string value)
        {
                version = value;
        }

        public string GetProduct()
        {
                return product;
        }

        public void SetProduct(string value)
        {
                product = value;
        }

        public string GetComment()
        {
                return comment;
        }

        public void SetComment(string value)
        {
                comment = value;
        }

        public int GetMajor()
        {
                return major;
        }

        public void SetMajor(int value)
        {
                major = value;
        }

        public int GetMinor()
        {
                return minor;
        }

        public void SetMinor(int value)
        {
                minor = value;
        }

        public int GetBuild()
        {
                return build;
        }

        public void SetBuild(int value)
        {
                build = value;
        }

        public bool GetIsValid()
        {
                return isValid;
        }

        public void SetIsValid(bool value)
        {
                isValid = value;
        }

        public int GetFlags()
        {
                return flags;
        }

        public void SetFlags(int value)
        {
                flags = value;
        }
}
