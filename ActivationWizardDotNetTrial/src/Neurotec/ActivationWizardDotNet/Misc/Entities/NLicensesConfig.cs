/*
 * Loads a key=value configuration file into a read-only entity exposing the Address, Port and
 * ProductLicense settings plus the file's path and raw text. ReadConfiguration is the only way to
 * build an instance: it parses the file into an upper-cased key dictionary, looks the three keys
 * up, and fills the internal setters. ToString writes the non-empty settings back in the same key
 * = value form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Neurotec.ActivationWizardDotNet.Misc.Entities
{
	public class NLicensesConfig
    {
        private string _address = string.Empty;
        private string _port = string.Empty;
        private string _productLicense = string.Empty;
        private readonly string _fullFile = string.Empty;
        private readonly string _path = string.Empty;

        /// <summary>
        /// Protected so that outside code gets instances through ReadConfiguration, which also
        /// fills the three settings.
        /// </summary>
        protected NLicensesConfig(string path, string fullFile)
        {
            this._path = path;
            this._fullFile = fullFile;
        }

        public string Path { get { return this._path; } }

        public string FullText { get { return this._fullFile; } }

        public string Address { get { return this._address; } internal set { this._address = value; } }

        public string Port { get { return this._port; } internal set { this._port = value; } }

        public string ProductLicense { get { return this._productLicense; } internal set { this._productLicense = value; } }

        /// <summary>
        /// The file is opened twice, once by ReadConfig and once by File.ReadAllText for FullText.
        /// A key that is missing or never parsed becomes an empty string, not null.
        /// </summary>
        public static NLicensesConfig ReadConfiguration(string path)
        {
            if (!File.Exists(path))
                throw new Exception("File does not exist.");

            Dictionary<string, string> conf;
            ReadConfig(path, out conf);

            return new NLicensesConfig(path, File.ReadAllText(path))
                       {
                           Address = ReadKey(conf, "Address"),
                           Port = ReadKey(conf, "Port"),
                           ProductLicense = ReadKey(conf, "ProductLicense")
                       };
        }

        /// <summary>
        /// Text after '#' is a comment and is dropped, and lines without '=' are skipped. Keys are
        /// trimmed and upper-cased, so "port = 5000" and "PORT=5000" both store "PORT" → "5000",
        /// and a later duplicate overwrites an earlier one. Split cuts at every '=', so a value
        /// keeps only the text up to the next '='. A read error ends parsing silently and keeps the
        /// pairs read so far.
        /// </summary>
        private static void ReadConfig(string path, out Dictionary<string, string> conf)
        {
            conf = new Dictionary<string, string>();
            using (StreamReader reader = new StreamReader(path))
            {
                try
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        int idx = line.IndexOf('#');
                        if (idx >= 0)
                            line = line.Remove(idx, line.Length - idx);
                        if (line.IndexOf('=') < 0) continue;
                        string[] split = line.Split('=');
                        try
                        {
                            conf[split[0].Trim().ToUpper()] = split[1].Trim();
                        }
                        catch { }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Upper-cases the lookup name to match how ReadConfig stored the keys.
        /// </summary>
        private static string ReadKey(Dictionary<string, string> conf, string name)
        {
            string result;
            return !conf.TryGetValue(name.ToUpper(), out result) ? string.Empty : result;
        }

        /// <summary>
        /// Omits empty settings, so a file with only a port set gives the single line "Port =
        /// 5000".
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            if (this._address != string.Empty)
                text.AppendLine("Address = " + this._address);
            if (this._port != string.Empty)
                text.AppendLine("Port = " + this._port);
            if (this._productLicense != string.Empty)
                text.AppendLine("ProductLicense = " + this._productLicense);
            return text.ToString();
        }
	}
}
