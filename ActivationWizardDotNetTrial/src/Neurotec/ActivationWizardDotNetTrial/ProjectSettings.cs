/*
 * Keeps the wizard's settings in an XML file named after the application, read and written through
 * AppSettingsWriter. Product folders are copied into an in-memory list when the object is built
 * and written back only by Save, while the product list and proxy settings read or write the
 * writer on every access. Save does nothing until Load has run, and the proxy password is stored
 * encrypted for the current Windows user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Neurotec.LicenseCommon;
using Neurotec.Licensing.Domain.Misc;

namespace Neurotec.ActivationWizardDotNetTrial
{
	/// <summary>
	/// Program saves through the shared ProjectSettings.Instance this base class provides.
	/// </summary>
	public sealed class ProjectSettings : Singleton<ProjectSettings>
	{
		/// <summary>
		/// Fallback values passed to GetProperty by the proxy getters.
		/// </summary>
		private const bool DefaultUseProxy = false;
		private const string DefaultProxyAddress = "";
		private const string DefaultProxyDomain = "";
		private const string DefaultProxyUsername = "";
		private const string DefaultProxyPassword = "";
		private const int DefaultProxyPort = -1;

		/// <summary>
		/// Set by Load; it blocks a second Load and lets Save run only after the folder list has
		/// been filled from the file.
		/// </summary>
		private bool _isLoaded;

        /// <summary>
        /// A case-sensitive substring test on the application's path: a path containing "Win64_x64"
        /// gives "Win64_x64", and any other path gives "Win32_x86".
        /// </summary>
        public string GetLocationPathPrefix()
		{
            if (Neurotec.Licensing.Domain.Misc.Utilities.GetCurrentApplicationFilePath().Contains("Win64_x64"))
            {
                return "Win64_x64";
            }
            else
            {
                return "Win32_x86";
            }
		}

		private readonly AppSettingsWriter _props;

		/// <summary>
		/// The file name is the application name plus ".Settings.xml", so an application named
		/// Wizard uses Wizard.Settings.xml; ProductFolders must exist before Load fills it.
		/// </summary>
		public ProjectSettings()
		{
			ProductFolders = new List<string>();
			_props = new AppSettingsWriter(String.Format("{0}.Settings.xml", Neurotec.Licensing.Domain.Misc.Utilities.GetCurrentApplicationName()));
			Load();
		}

		public void Load()
		{
			if (_isLoaded)
			{
				return;
			}
			// Only ProductFolders is copied out of the file here.
			_props.Load();
            ProductFolders.Clear();
            string productFolders = _props.GetProperty("ProductFolders", String.Empty);
            if (productFolders != String.Empty)
            {
                // A stored "a;b;" gives ["a", "b"]; RemoveEmptyEntries drops the empty piece after
                // the trailing semicolon.
                string[] productFoldersArray = productFolders.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                ProductFolders.AddRange(productFoldersArray);
            }
			_isLoaded = true;
		}

		public void Save()
		{
			if (!_isLoaded)
			{
				return;
			}
            // Each folder is followed by a semicolon, so ["a", "b"] is saved as "a;b;" and an
            // empty list as an empty string.
            StringBuilder productFolders = new StringBuilder();
            foreach (string productFolder in ProductFolders)
            {
                productFolders.AppendFormat("{0};", productFolder);
            }
            _props.SetProperty("ProductFolders", productFolders.ToString());
            _props.Save();
		}

        /// <summary>
        /// Not cached: each get splits the stored Product value anew, so a missing or empty value
        /// gives an empty array; set uses the same trailing-semicolon format as ProductFolders.
        /// </summary>
        public string[] Products
        {
            get
            {
                string product = _props.GetProperty("Product", String.Empty);
                string[] productArray = product.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                return productArray;
            }
            set
            {
                StringBuilder product = new StringBuilder();
                foreach (string singleProduct in value)
                {
                    product.AppendFormat("{0};", singleProduct);
                }
                _props.SetProperty("Product", product.ToString());
            }
        }

        /// <summary>
        /// The getter returns the live list, so callers edit it in place; edits reach the settings
        /// only through Save.
        /// </summary>
        public List<string> ProductFolders
        {
            get;
            private set;
        }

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
		public string ProxyPassword
		{
			get
			{
				// The value is stored encrypted for the current Windows user; one that does not
				// decrypt is the plain Base64 of earlier versions.
				string encoded = _props.GetProperty("ProxyPassword", DefaultProxyPassword);
				try
				{
					// Reverses the setter: Base64 decode, unprotect for the current user, then
					// UTF-8 decode.
					return Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(encoded), null, System.Security.Cryptography.DataProtectionScope.CurrentUser));
				}
				catch (System.Security.Cryptography.CryptographicException)
				{
					return Neurotec.LicenseCommon.Diagnostics.DecodeBase64(encoded);
				}
			}
			set
			{
                // The UTF-8 bytes are protected with the Windows data protection API for the
                // current user, then Base64-encoded so they can be stored as text; another account
                // cannot unprotect them.
                _props.SetProperty("ProxyPassword", Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, System.Security.Cryptography.DataProtectionScope.CurrentUser)));
			}
		}

		public int ProxyPort
		{
			get
			{
				return _props.GetProperty("ProxyPort", DefaultProxyPort);
			}
			set
			{
				_props.SetProperty("ProxyPort", value);
			}
		}
	}
}
