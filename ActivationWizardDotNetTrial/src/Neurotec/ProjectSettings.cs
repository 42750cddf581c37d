/*
 * Holds the application's constant file names and messages and its per-user settings, which are
 * read from and written to an XML file named after the executable. The constructor creates the
 * settings store and loads it at once. After that, the proxy and product properties read and write
 * keys in that store, while the product folder list lives in memory and is written only by Save.
 * Program reaches the shared instance through Singleton<ProjectSettings>.Instance and calls Save
 * at shutdown.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Neurotec.LicenseCommon;

namespace Neurotec
{
    public class ProjectSettings : Singleton<ProjectSettings>
    {
        public const string LOCATION_PATH_PREFIX_X86 = "Win32_x86";
        public const string LOCATION_PATH_PREFIX_X64 = "Win64_x64";

        public const string DESCRIPTION_PG_TRIAL = "Briradex Activation Service (Trial)";
        public const string DESCRIPTION_PG_PC = "Briradex Activation Service (PC)";
        public const string DESCRIPTION_PG_OLD = "Briradex Activation Service (OLD)";

        public const string LOCATION_PGD = "pgd.conf";
        public const string LOCATION_PG = "pg.exe";

        public const string LOCATION_LOG = "ActivationWizardDotNet.log";
        public const string LICENSE_PREFIX = "SingleComputerLicense:";

        public const string LOCATION_N_LICENSE_MANAGER = "NLicenseManager.dll";
        public const string LOCATION_N_LICENSING = "NLicensing.dll";
        public const string LOCATION_NEUROTEC = "Neurotec.dll";
        public const string LOCATION_NEUROTEC_LICENSE_MANAGER = "Neurotec.LicenseManager.dll";
        public const string LOCATION_NEUROTEC_LICENSING = "Neurotec.Licensing.dll";
        public const string LOCATION_N_CORE = "NCore.dll";

        public const string N_COMPANY_NAME = "Briradex";
        public const string N_SERVICE_NAME = "Briradex";
        public const string N_SERVICE_NAME_OLD = "Lorrozo";
        public const string N_SERVICE_DESCRIPTION = "Briradex activation service";

        public const string FILE_SAVED = "File saved. Please email this file to Briradex or your distributor.";
        public const string TEXT_COPIED = "Text copied. Please email this text to Briradex or your distributor.";

        public const string STATUS_UPDATING_PG = "Updating license manager information...";
        public const string STATUS_GENERATING_DIAGNOSTICS = "Generating diagnostics...";

        /// <summary>
        /// Both placeholders are {0}, so a single format argument fills both positions.
        /// </summary>
        public const string FAILED_DIAGNOSTIC_GENERATION = "Failed to generate diagnostic information.{0}Details: {0}";
        public const string FAILED_TO_READ_FILE = "Failed to read file. Details: {0}.";
        public const string FAILED_TO_PARSE_RESPONCE = "Failed to parse responce. Please try again.";
        public const string FAILED_TO_DO_THE_START_PG = "Failed to install Briradex licensing service.{0}Details: {0}.";
        public const string FAILED_TO_DO_THE_STOP_PG = "Failed to stop Briradex licensing service.{0}Details: {0}.";
        public const string FAILED_TO_LOAD_APPLICATION = "Failed to load application.{0}Another instance is already running.";

        public const string FAILED_TO_OPEN_SM = "could not open service manager.{0}You need to run application with administrator rights to install license manager service";
        public const string FAILED_TO_CREATE_SERVICE = "could not create service";
        public const string FAILED_TO_START_SERVICE = "could not start service";
        public const string FAILED_TO_GET_SERVICE_HANDLE = "could not get service handle";
        public const string FAILED_TO_DELETE_SERVICE = "could not delete the service";

        public const string FAILED_NO_RIGHTS = "You do not have rights to write to disk. \n(.NET Framework permissions)";

        /// <summary>
        /// Uses a case-sensitive substring test on the executable's full path. The x64 prefix is
        /// chosen only when the path contains "Win64_x64"; any other path, including one with
        /// neither prefix, gets "Win32_x86".
        /// </summary>
        public string GetLocationPathPrefix()
        {
            if (!Utilities.GetCurrentApplicationFilePath().Contains(LOCATION_PATH_PREFIX_X64))
            {
                return LOCATION_PATH_PREFIX_X86;
            }
            else
            {
                return LOCATION_PATH_PREFIX_X64;
            }
        }

        /// <summary>
        /// Returned by the getters when a key is absent from the file; a port of -1 marks that no
        /// port is stored.
        /// </summary>
        private const bool DefaultUseProxy = false;
        private const string DefaultProxyAddress = "";
        private const string DefaultProxyDomain = "";
        private const string DefaultProxyUsername = "";
        private const string DefaultProxyPassword = "";
        private const int DefaultProxyPort = -1;

        /// <summary>
        /// Field initializers run before the constructor body, so this name is ready when _props is
        /// created. It is the application name followed by ".Settings.xml".
        /// </summary>
        public readonly string LOCATION_SETTINGS = Utilities.GetCurrentApplicationName() + ".Settings.xml";
        /// <summary>
        /// Makes Load run only once and makes Save do nothing until a Load has completed.
        /// </summary>
        private bool _isLoaded = false;
        private readonly AppSettingsWriter _props;
        /// <summary>
        /// Only Save persists this list. Because the ProductFolders property returns this same
        /// instance, callers' edits are written at the next Save.
        /// </summary>
        private readonly System.Collections.Generic.List<string> _productFolders = new System.Collections.Generic.List<string>();

        public ProjectSettings()
        {
            _props = new AppSettingsWriter(LOCATION_SETTINGS);
            Load();
        }

        /// <summary>
        /// Splits the stored value on ';' and drops empty entries, so "C:\A;;C:\B;" yields C:\A and
        /// C:\B. It then appends the application directory unless an exactly matching,
        /// case-sensitive string is already in the list, so the list is never empty after Load.
        /// </summary>
        public virtual void Load()
        {
            if (_isLoaded)
            {
                return;
            }

            _props.Load();

            _productFolders.Clear();
            string paths = _props.GetProperty("ProductFolders", string.Empty);
            if (paths != string.Empty)
            {
                string[] folders = paths.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

                _productFolders.AddRange(folders);
            }
            if (!_productFolders.Contains(Utilities.GetCurrentApplicationLocation()))
            {
                _productFolders.Add(Utilities.GetCurrentApplicationLocation());
            }

            _isLoaded = true;
        }

        /// <summary>
        /// Writes each folder followed by ';', so C:\A and C:\B become "C:\A;C:\B;", which Load
        /// reads back unchanged. A folder containing ';' would come back as separate entries. Other
        /// properties are set on _props by their own setters; this method adds only the folder list
        /// before writing the store.
        /// </summary>
        public virtual void Save()
        {
            if (!_isLoaded)
            {
                return;
            }

            System.Text.StringBuilder pathValues = new System.Text.StringBuilder();
            foreach (string path in _productFolders)
            {
                pathValues.AppendFormat("{0};", path);
            }
            _props.SetProperty("ProductFolders", pathValues.ToString());
            _props.Save();
        }

        public string[] Products
        {
            get
            {
                // Reads the stored value on every call; an absent key yields an empty array.
                string productValues = _props.GetProperty("Product", string.Empty);
                return productValues.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            }
            set
            {
                // Joins the products with a trailing ';', as Save does for folders. A null array
                // throws when enumerated, and a product containing ';' splits into several entries
                // when read back.
                System.Text.StringBuilder productValues = new System.Text.StringBuilder();
                foreach (string product in value)
                {
                    productValues.AppendFormat("{0};", product);
                }
                _props.SetProperty("Product", productValues.ToString());
            }
        }

        // Gets a System.Boolean value indicating whether proxy is used.
        public bool UseProxy
        {
            get
            {
                return _props.GetProperty("UseProxy", DefaultUseProxy);
            }
            set
            {
                _props.SetProperty("UseProxy", value);
            }
        }

        // Gets a System.String value which represents proxy's address.
        public string ProxyAddress
        {
            get
            {
                return _props.GetProperty("ProxyAddress", DefaultProxyAddress);
            }
            set
            {
                _props.SetProperty("ProxyAddress", value);
            }
        }

        // Gets a System.String value which represents proxy's domain.
        public string ProxyDomain
        {
            get
            {
                return _props.GetProperty("ProxyDomain", DefaultProxyDomain);
            }
            set
            {
                _props.SetProperty("ProxyDomain", value);
            }
        }

        // Gets a System.String value which represents proxy's username.
        public string ProxyUsername
        {
            get
            {
                return _props.GetProperty("ProxyUsername", DefaultProxyUsername);
            }
            set
            {
                _props.SetProperty("ProxyUsername", value);
            }
        }

        // Gets a System.String value which represention proxy's password
        public string ProxyPassword
        {
            get
            {
                // Stored encrypted for the current Windows user. A value that does not decrypt is
                // the plain Base64 that settings files of earlier versions hold.
                string encoded = _props.GetProperty("ProxyPassword", DefaultProxyPassword);
                try
                {
                    // Only CryptographicException is caught, so a stored value that is not valid
                    // Base64 throws FormatException from FromBase64String. Data protected under
                    // another Windows account cannot be unprotected here and takes the fallback
                    // path.
                    return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(encoded), null, DataProtectionScope.CurrentUser));
                }
                catch (CryptographicException)
                {
                    return Diagnostics.DecodeBase64(encoded);
                }
            }
            set
            {
                // Protects the UTF-8 bytes for the current Windows user and stores them as Base64
                // text. A null value throws in GetBytes.
                _props.SetProperty("ProxyPassword", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser)));
            }
        }

        // Gets a list of product folders
        public System.Collections.Generic.List<string> ProductFolders
        {
            get
            {
                // Returns the live list rather than a copy.
                return _productFolders;
            }
        }

        // Gets a System.Int32 value which represents proxy's port number.
        public int ProxyPort
        {
            get
            {
                // Returns -1 when no port is stored.
                return _props.GetProperty("ProxyPort", DefaultProxyPort);
            }
            set
            {
                _props.SetProperty("ProxyPort", value);
            }
        }
    }
}
