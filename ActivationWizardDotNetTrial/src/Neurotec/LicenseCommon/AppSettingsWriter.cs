/*
 * Keeps named, typed settings in an in-memory Hashtable that can be loaded from and saved to an
 * XML file in the application's directory. The XML layout is config/options/property, and each
 * property has name, value and type attributes. Load turns the type tag back into int, DateTime,
 * bool or decimal and keeps anything else as a string. Save writes the tag that matches each
 * value's runtime type. The GetProperty overloads that take a default return the stored value when
 * it has the expected type; otherwise they store the default, so the next Save persists it.
 * Nothing reaches disk until Save is called.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;

namespace Neurotec.LicenseCommon
{
    public sealed class AppSettingsWriter
    {
        /// <summary>
        /// These tags link Save and Load. A value written under one tag is parsed back by the
        /// matching case in Load, so the two must stay in step.
        /// </summary>
        private const string TypeDecimal = "decimal";
        private const string TypeInteger = "int";
        private const string TypeDate = "date";
        private const string TypeBoolean = "bool";
        private const string TypeString = "str";

        private readonly Hashtable _properties = new Hashtable();
        private readonly string _fileName = string.Empty;

        public AppSettingsWriter(String filename)
        {
            _fileName = filename;
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        public void Load()
        {
            // The file name is resolved against the application's location, not the working
            // directory. When no file exists, the properties already in memory are kept as they
            // are.
            string fullPath = Path.Combine(Utilities.GetCurrentApplicationLocation(), _fileName);
            if (!File.Exists(fullPath))
            {
                return;
            }

            _properties.Clear();
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities referenced by the
            // file.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(fullPath);
            XmlNode main = xmlDoc.DocumentElement;
            if (main == null)
            {
                return;
            }
            // This expects the properties to be the children of the root's first child, which is
            // the layout Save produces. Each sibling is read as one property.
            XmlNode node = main.FirstChild.FirstChild;

            while (node != null)
            {
                // Every property element needs name, type and value attributes. A type that is
                // none of the known tags, including "str", keeps the value as a raw string.
                String name = node.Attributes["name"].Value;
                String type = node.Attributes["type"].Value;
                String propValue = node.Attributes["value"].Value;
                Object val;
                switch (type)
                {
                    case TypeInteger:
                        // Parsing uses the current culture, as does the ToString that Save uses to
                        // write values. Dates and decimals therefore round-trip only if the
                        // culture is the same when loading as when saving.
                        val = int.Parse(propValue);
                        break;
                    case TypeDate:
                        val = DateTime.Parse(propValue);
                        break;
                    case TypeBoolean:
                        val = bool.Parse(propValue);
                        break;
                    case TypeDecimal:
                        val = decimal.Parse(propValue);
                        break;
                    default:
                        val = propValue;
                        break;
                }
                // Hashtable.Add throws when a name repeats, so a file with a duplicated name stops
                // Load partway through. Properties added before the duplicate stay in the table.
                _properties.Add(name, val);

                node = node.NextSibling;
            }
        }

        public void Save()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode root = xmlDoc.CreateNode(XmlNodeType.Element, "config", "");
            xmlDoc.AppendChild(root);
            XmlNode options = xmlDoc.CreateNode(XmlNodeType.Element, "options", "");
            root.AppendChild(options);
            // From here on, root points to the options element, and the options variable is reused
            // for each new property element appended beneath it.
            root = options;
            XmlAttribute atr;
            foreach (object key in _properties.Keys)
            {
                object val = _properties[key];
                options = xmlDoc.CreateNode(XmlNodeType.Element, "property", "");
                atr = xmlDoc.CreateAttribute("name");
                atr.Value = key.ToString();
                options.Attributes.Append(atr);
                atr = xmlDoc.CreateAttribute("value");
                atr.Value = val.ToString();
                options.Attributes.Append(atr);
                atr = xmlDoc.CreateAttribute("type");
                if (val is int)
                {
                    atr.Value = TypeInteger;
                }
                else if (val is DateTime)
                {
                    atr.Value = TypeDate;
                }
                else if (val is bool)
                {
                    atr.Value = TypeBoolean;
                }
                else if (val is decimal)
                {
                    atr.Value = TypeDecimal;
                }
                else if (val is string)
                {
                    atr.Value = TypeString;
                }
                else
                {
                    atr.Value = TypeString;
                }
                options.Attributes.Append(atr);
                root.AppendChild(options);
            }
            xmlDoc.Save(Path.Combine(Utilities.GetCurrentApplicationLocation(), _fileName));
        }

        public Object GetProperty(string name)
        {
            // The Hashtable indexer gives null for a name that is not present, which the typed
            // overloads below treat as missing.
            return _properties[name];
        }

        /// <summary>
        /// A stored value of the wrong type counts as missing. For example, if Load kept "5" as a
        /// string, GetProperty(name, 0) returns 0 and replaces the entry with the int 0.
        /// </summary>
        public int GetProperty(string name, int defaultValue)
        {
            int val = defaultValue;
            Object propValue = GetProperty(name);
            if ((propValue != null) && (propValue is int))
            {
                val = (int)propValue;
            }
            else
            {
                _properties[name] = defaultValue;
            }
            return val;
        }

        public decimal GetProperty(string name, decimal defaultValue)
        {
            decimal val = defaultValue;
            Object propValue = GetProperty(name);
            if ((propValue != null) && (propValue is decimal))
            {
                val = (decimal)propValue;
            }
            else
            {
                _properties[name] = defaultValue;
            }
            return val;
        }

        public DateTime GetProperty(string name, DateTime defaultValue)
        {
            DateTime val = defaultValue;
            Object propValue = GetProperty(name);
            if ((propValue != null) && (propValue is DateTime))
            {
                val = (DateTime)propValue;
            }
            else
            {
                _properties[name] = defaultValue;
            }
            return val;
        }

        public bool GetProperty(string name, bool defaultValue)
        {
            bool val = defaultValue;
            Object propValue = GetProperty(name);
            if ((propValue != null) && (propValue is bool))
            {
                val = (bool)propValue;
            }
            else
            {
                _properties[name] = defaultValue;
            }
            return val;
        }

        /// <summary>
        /// Unlike the typed overloads, any non-null value is accepted and converted with ToString,
        /// so a stored int 5 returns "5" and the entry is not overwritten.
        /// </summary>
        public string GetProperty(string name, string defaultValue)
        {
            string val = defaultValue;
            Object propValue = GetProperty(name);
            if (propValue != null)
            {
                val = propValue.ToString();
            }
            else
            {
                _properties[name] = defaultValue;
            }
            return val;
        }

        /// <summary>
        /// Any object, null included, can be stored here. It is written to disk only when Save
        /// runs.
        /// </summary>
        public void SetProperty(string name, object propValue)
        {
            _properties[name] = propValue;
        }
    }
}
