/*
 * Loads string key/value pairs from the appSettings section of an XML file into a Hashtable when
 * constructed and serves them through the indexer and Contains. RereadConfigFile runs the same
 * load again, so settings can be refreshed. Errors such as a missing file or malformed XML
 * propagate to the caller.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Configuration
{
	public class ConfigurationReader 
	{
        private string m_config_file;
		private Hashtable m_config_properties;

		public ConfigurationReader(string config_file) 
		{
            m_config_properties = new Hashtable();
			m_config_file = config_file;
			ReadConfigFile();
		}

		private void ReadConfigFile() 
		{
            // Opened read-only with FileShare.Read, so other readers can open the file at the same
            // time.
            using (FileStream input_file_stream = new FileStream(m_config_file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                XmlDocument config_doc = new XmlDocument();
                config_doc.Load(input_file_stream);

                // Cleared only after the document has parsed, so a reread that fails on bad XML
                // leaves the previous settings in place.
                m_config_properties.Clear();

                if (config_doc.ChildNodes.Count > 1)
                {
                    // Reads the second top-level node, such as the root element after an XML
                    // declaration; a document with a single top-level node yields no settings.
                    XmlNode settings_node = config_doc.ChildNodes[1];

                    foreach (XmlNode c in settings_node.ChildNodes)
                    {
                        if (c.Name == "appSettings")
                        {
                            foreach (XmlNode setting_node in c.ChildNodes)
                            {
                                // The element name is matched case-insensitively, but
                                // "appSettings" above must match exactly.
                                if (setting_node.Name.ToUpper() == "ADD")
                                {
                                    // Hashtable.Add throws on a duplicate key, so a repeated key
                                    // aborts the load.
                                    m_config_properties.Add(
                                        Auxiliary.StringFromXMLAttribute(setting_node.Attributes["key"]),
                                        Auxiliary.StringFromXMLAttribute(setting_node.Attributes["value"]));
                                }
                            }
                        }
                    }
                }
            }
		}

		public void RereadConfigFile()
		{
			ReadConfigFile();
		}

		public string this[string key] 
		{
			get 
			{
				// Returns null for a missing key or a non-string value.
				return m_config_properties[key] as string; 
			}
		}

        public bool Contains(string key)
        {
            return m_config_properties.Contains(key);
        }
    }
 }
