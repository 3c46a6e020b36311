/*
 * Holds read-only header facts about a loaded drawing: the file format and its maintenance number,
 * two application version numbers, three time values kept as doubles, the model-space extents and
 * an application comment. Public getters only read these values. They come in through internal Set
 * methods, so only code in this assembly fills an instance after creating it with the internal
 * constructor. The setters are independent of each other, so any subset may be called in any
 * order. Fields that are never set keep their constructor or default values.
 */
namespace PelvoLix.Zaldezo
{
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    public class DrawingInformation
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FileVersion formatVersion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int formatMaintVersion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int acadVersion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int acadMaintVersion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double created;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double modified;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double totalEditingTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d modelSpaceExtentsMax;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d modelSpaceExtentsMin;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string appInfoComment;

        internal DrawingInformation()
        {
            // AppInfoComment starts as an empty string rather than null, but SetAppInfoComment
            // stores whatever it gets, null included.
            this.appInfoComment = string.Empty;
            this.formatVersion = FileVersion.None;
        }

        public FileVersion FormatVersion
        {
            get
            {
                return this.formatVersion;
            }
        }

        public int FormatMaintVersion
        {
            get
            {
                return this.formatMaintVersion;
            }
        }

        public int AcadVersion
        {
            get
            {
                return this.acadVersion;
            }
        }

        public int AcadMaintVersion
        {
            get
            {
                return this.acadMaintVersion;
            }
        }

        public double Created
        {
            get
            {
                return this.created;
            }
        }

        public double Modified
        {
            get
            {
                return this.modified;
            }
        }

        public double TotalEditingTime
        {
            get
            {
                return this.totalEditingTime;
            }
        }

        public Point3d ModelSpaceExtentsMax
        {
            get
            {
                return this.modelSpaceExtentsMax;
            }
        }

        public Point3d ModelSpaceExtentsMin
        {
            get
            {
                return this.modelSpaceExtentsMin;
            }
        }

        public string AppInfoComment
        {
            get
            {
                return this.appInfoComment;
            }
        }

        internal void SetFormatVersion(FileVersion value)
        {
            this.formatVersion = value;
        }

        internal void SetFormatMaintVersion(int value)
        {
            this.formatMaintVersion = value;
        }

        internal void SetAcadVersion(int value)
        {
            this.acadVersion = value;
        }

        internal void SetAcadMaintVersion(int value)
        {
            this.acadMaintVersion = value;
        }

        /// <summary>
        /// Like every setter here, this stores the value as given, with no range check.
        /// </summary>
        internal void SetCreated(double value)
        {
            this.created = value;
        }

        internal void SetModified(double value)
        {
            this.modified = value;
        }

        internal void SetTotalEditingTime(double value)
        {
            this.totalEditingTime = value;
        }

        internal void SetModelSpaceExtentsMax(Point3d value)
        {
            this.modelSpaceExtentsMax = value;
        }

        internal void SetModelSpaceExtentsMin(Point3d value)
        {
            this.modelSpaceExtentsMin = value;
        }

        internal void SetAppInfoComment(string value)
        {
            this.appInfoComment = value;
        }
    }
}
