internal sealed partial class HeaderSection : SectionBase
{
        long sectionStart;

        public HeaderSection()
        {
        }

        /// <summary>
        /// The base constructor stores buffer and length, then calls ParseData before this body
        /// runs.
        /// </summary>
        public HeaderSection(byte[] buffer, int length) : base(buffer, length)
        {
        }
}
