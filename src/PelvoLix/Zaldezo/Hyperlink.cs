/*
 * Holds three text fields for a hyperlink: a URL, a description and a named location. All three
 * start as empty strings, so reading a property before its setter runs gives an empty string
 * rather than null. The setters store whatever value they receive.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class Hyperlink
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string url;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string description;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string namedLocation;

        internal Hyperlink()
        {
            this.url = string.Empty;
            this.description = string.Empty;
            this.namedLocation = string.Empty;
        }

        #region Properties

        public string Url
        {
            get
            {
                return this.url;
            }
        }
        public string Description
        {
            get
            {
                return this.description;
            }
        }
        public string NamedLocation
        {
            get
            {
                return this.namedLocation;
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Stored as given, with no trimming or format check.
        /// </summary>
        internal void SetUrl(string value)
        {
            this.url = value;
        }

        internal void SetDescription(string value)
        {
            this.description = value;
        }

        /// <summary>
        /// Overwrites the empty-string default.
        /// </summary>
        internal void SetNamedLocation(string value)
        {
            this.namedLocation = value;
        }

        #endregion

    }
}
