/*
 * Reads a "key = value" settings file and exposes three of its values, Address, Port and
 * ProductLicense, plus the file's path and raw text. ReadConfiguration is the way in from outside
 * because the constructor is protected. It parses the file into a dictionary with upper-cased
 * keys, looks the three names up case-insensitively, and fills the internal setters. ToString
 * writes the non-empty values back out in the same "Key = value" form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Neurotec.ActivationWizardDotNet.Misc.Entities
{
	public class NLicensesConfig
    {
        private readonly string _fullFile = string.Empty;
        private readonly string _path = string.Empty;

        private string _address = string.Empty;
        private string _port = string.Empty;
        private string _productLicense = string.Empty;

        protected NLicensesConfig(string path, string fullFile)
        {
            _path = path;
            _fullFile = fullFile;
        } 

        public string Path
        {
            get { return _path; }
        }

        public string FullText
        {
            get { return _fullFile; }
        }

        public string Address
        {
            get { return _address; }
            internal set { _address = value; }
        }

        public string Port
        {
            get { return _port; }
            internal set { _port = value; }
        }

        public string ProductLicense
        {
            get { return _productLicense; }
            internal set { _productLicense = value; }
        }

        /// <exception cref="Exception"><c>Exception</c>.</exception>
        public static NLicensesConfig ReadConfiguration(string path)
        {
            // A missing file throws before anything is read. Otherwise the file is opened twice:
            // once to parse it and once to keep its full text.
            if (!File.Exists(path))
            {
                throw new Exception("File does not exist.");
            }

            Dictionary<string, string> conf;
            ReadConfig(path, out conf);
            NLicensesConfig config = new NLicensesConfig(path, File.ReadAllText(path))
            {
                Address = ReadKey(conf, "Address"),
                Port = ReadKey(conf, "Port"),
                ProductLicense = ReadKey(conf, "ProductLicense"),
            };

            return config;
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();

            // Empty values are left out, and the output order is always Address, Port,
            // ProductLicense. For example, a config with only Port "5000" gives "Port = 5000"
            // followed by a newline.
            if (_address != string.Empty)
            {
                buf.AppendLine("Address = " + _address);
            }
            if (_port != string.Empty)
            {
                buf.AppendLine("Port = " + _port);
            }
            if (_productLicense != string.Empty)
            {
                buf.AppendLine("ProductLicense = " + _productLicense);
            }

            return buf.ToString();
        }

        private static void ReadConfig(string path, out Dictionary<string, string> conf)
        {
            // Keys are stored upper-cased, so "port", "Port" and "PORT" land on the same entry,
            // and a later line overwrites an earlier one.
            conf = new Dictionary<string, string>();

            using (StreamReader reader = new StreamReader(path)) 
            {
                try
                {
                    while (!reader.EndOfStream)
                    {
                        string str = reader.ReadLine();
                        // Everything from the first '#' to the end of the line is dropped as a
                        // comment, so "Port = 5000 # main" becomes "Port = 5000 ". A line that
                        // starts with '#' becomes empty and is skipped.
                        int index = str.IndexOf('#');
                        if (index >= 0)
                        {
                            str = str.Remove(index, str.Length - index);
                        }
                        if (str.IndexOf('=') >= 0)
                        {
                            // Only the first two pieces of the split are used, so a value that
                            // itself contains '=' is cut short: "ProductLicense = a=b" stores "a".
                            string[] spl = str.Split('=');
                            try
                            {
                                conf[spl[0].Trim().ToUpper()] = spl[1].Trim();
                            }
                            catch { }
                        }
                    }
                }
                catch { }
            }
        }

        private static string ReadKey(Dictionary<string, string> conf, string name)
        {
            string val;
            // The name is upper-cased to match how ReadConfig stored it. An absent key gives an
            // empty string, which ToString then omits.
            if(!conf.TryGetValue(name.ToUpper(), out val))
            {
                return string.Empty;
            }
            return val;
        }
    }
}
