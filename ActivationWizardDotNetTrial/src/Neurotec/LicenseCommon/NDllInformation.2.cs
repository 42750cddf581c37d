/*
 * A serializable record for one DLL found at a path with a given NDllType. Its module list, file
 * version info, timestamps, assembly attributes and error list are filled in through internal
 * setters by code in the same assembly. CompareTo orders records by path so they can be sorted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace Neurotec.LicenseCommon
{
    [System.Serializable]
    public class NDllInformation : IComparable
    {
        readonly NDllType _dllType;
        readonly string _path;
        ModuleInfo[] _moduleInfos;

        FileVersionInfo _fileVersionInfo;
        /// <summary>
        /// The list is created once and never replaced, so errors are added through the Error
        /// getter rather than by assigning a new list.
        /// </summary>
        readonly List<string> _error = new List<string>();

        /// <summary>
        /// This defaults to the moment the object was created, until CreationTime is set.
        /// </summary>
        DateTime _creationTime = DateTime.Now;
        String _assemblyTitle;
        Version _assemblyVersion;
        string _versionAttribute;
        string _copyrightAttribute;

        internal NDllInformation(string path, NDllType type)
        {
            _path = path;
            _dllType = type;
        }

        public string Path
        {
            get { return _path; }
        }

        public NDllType Type
        {
            get { return _dllType; }
        }

        public List<string> Error
        {
            get { return _error; }
        }

        public ModuleInfo[] ModuleInfos
        {
            get { return _moduleInfos; }
            internal set { _moduleInfos = value; }
        }

        public FileVersionInfo FileVersionInfo
        {
            get { return _fileVersionInfo; }
            internal set { _fileVersionInfo = value; }
        }

        public DateTime CreationTime
        {
            get { return _creationTime; }
            internal set { _creationTime = value; }
        }

        public String AssemblyTitle
        {
            get { return _assemblyTitle; }
            internal set { _assemblyTitle = value; }
        }

        public Version AssemblyVersion
        {
            get { return _assemblyVersion; }
            internal set { _assemblyVersion = value; }
        }

        public String AssemblyVersionAttribute
        {
            get { return _versionAttribute; }
            internal set { _versionAttribute = value; }
        }

        public String AssemblyCopyrightAttribute
        {
            get { return _copyrightAttribute; }
            internal set { _copyrightAttribute = value; }
        }

        public int CompareTo(object obj)
        {
            // A null argument or an object of any other type compares as equal (0).
            NDllInformation info = obj as NDllInformation;
            if (info == null)
            {
                return 0;
            }
            // string.CompareTo uses the current culture, so for example "a.dll" sorts before
            // "b.dll" and the result depends on culture rules.
            return Path.CompareTo(info.Path);
        }
    }
}
