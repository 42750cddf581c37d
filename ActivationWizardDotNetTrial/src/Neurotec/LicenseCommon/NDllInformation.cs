using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Neurotec.LicenseCommon
{
    /// <summary>
    /// Collected details about one DLL. Error always exists and starts empty.
    /// </summary>
    [Serializable]
    public class NDllInformation : IComparable
    {
        public string Path { get; private set; }
        public NDllType Type { get; private set; }
        public List<string> Error { get; private set; }

        public ModuleInfo[] ModuleInfos { get; internal set; }
        /// <summary>
        /// Set only in the caller's own domain (unmanaged files); not carried across domains,
        /// since Mono will not serialize the type even when the value is null.
        /// </summary>
        [field: NonSerialized]
        public FileVersionInfo FileVersionInfo { get; internal set; }
        public DateTime CreationTime { get; internal set; }
        public string AssemblyTitle { get; internal set; }
        public Version AssemblyVersion { get; internal set; }
        public string AssemblyVersionAttribute { get; internal set; }
        public string AssemblyCopyrightAttribute { get; internal set; }

        internal NDllInformation(string path, NDllType type)
		{
            this.Error = new List<string>();

			// Time this record was made, not the file's creation time.
			this.CreationTime = DateTime.Now;
			this.Path = path;
            this.Type = type;
		}

        /// <summary>
        /// Non-NDllInformation arguments compare as equal instead of throwing. Otherwise ordering
        /// follows Path, using culture-sensitive string comparison.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is NDllInformation))
                return 0;

            NDllInformation other = (NDllInformation)obj;

            return this.Path.CompareTo(other.Path);
        }
    }
}
