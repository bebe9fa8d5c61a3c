/*
 * Holds one AlarmServerBrowserSettings per alarm server, keyed by the canonical string form of
 * each snapshot's ConfigurationForUri. AddOrReplaceSettings and GetSettingsForUri both normalise
 * through System.Uri, so differently spelled addresses of the same server meet in one entry. The
 * serializer methods store the dictionary as a flat list of snapshots and rebuild the keys from
 * each snapshot when reading.
 */
using System.Collections.Generic;
using RALROVO.Core.Persistence.Serialization;
using System;

namespace RALROVO.AlarmServer.DataModel.Settings
{
    public class AlarmServerBrowserSettingsForConnections:IRalrovoSerializable
    {
        public static readonly Guid SerializationTypeGuid = new Guid("E215E2FC-8BBF-46af-8203-74824A786BDC");

        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";

        public const string XML_NODE_alarmServerBrowserSettings = "alarmServerBrowserSettings";
        public const string XML_NODE_alarmServerBrowserSettingsForConnections = "alarmServerBrowserSettingsForConnections";
        
        

        /// <summary>
        /// For every entry added through this class, the key equals the value's
        /// ConfigurationForUri.ToString().
        /// </summary>
        private Dictionary<string, AlarmServerBrowserSettings> m_AlarmServerBrowserSettingsForConnectionsDictionary = new Dictionary<string, AlarmServerBrowserSettings>();
        public Dictionary<string, AlarmServerBrowserSettings> AlarmServerBrowserSettingsForConnectionsDictionary
        {
            get { return m_AlarmServerBrowserSettingsForConnectionsDictionary; }
        }




        public AlarmServerBrowserSettingsForConnections() { }

        /// <summary>
        /// A snapshot for a URI that is already present replaces the old one. The prior removal is
        /// needed because Dictionary.Add throws on an existing key, so after adding two snapshots
        /// for the same server only the second remains.
        /// </summary>
        public void AddOrReplaceSettings(AlarmServerBrowserSettings alarmServerBrowserSettings)
        {
            string uri = alarmServerBrowserSettings.ConfigurationForUri.ToString();
            if (AlarmServerBrowserSettingsForConnectionsDictionary.ContainsKey(uri))
            {
                AlarmServerBrowserSettingsForConnectionsDictionary.Remove(uri);
            }
            AlarmServerBrowserSettingsForConnectionsDictionary.Add(alarmServerBrowserSettings.ConfigurationForUri.ToString(), alarmServerBrowserSettings);

        }

        public AlarmServerBrowserSettings GetSettingsForUri(string uri)
        {
            // Settings are kept under the URI's canonical form, as AddOrReplaceSettings writes it.
            uri = new Uri(uri).ToString();
            if (AlarmServerBrowserSettingsForConnectionsDictionary.ContainsKey(uri))
            {
                return AlarmServerBrowserSettingsForConnectionsDictionary[uri];
            }
            return null;
        }



        #region IRalrovoSerializable
        public string DefaultName
        {
            get { return XML_NODE_alarmServerBrowserSettings; }
        }

        public void ReadFrom(IReader reader)
        {
            IList<AlarmServerBrowserSettings> list = reader.ReadListOfObjects<AlarmServerBrowserSettings>(XML_NAMESPACE, XML_NODE_alarmServerBrowserSettingsForConnections, XML_NODE_alarmServerBrowserSettings);
            // When the reader yields no list, the current entries are kept. Otherwise they are
            // replaced, and two stored snapshots with the same URI make Add throw.
            if (list != null)
            {
                AlarmServerBrowserSettingsForConnectionsDictionary.Clear();
                foreach (AlarmServerBrowserSettings alarmServerBrowserSettings in list)
                {
                    AlarmServerBrowserSettingsForConnectionsDictionary.Add(alarmServerBrowserSettings.ConfigurationForUri.ToString(), alarmServerBrowserSettings);
                }
            }
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public void WriteTo(IWriter writer)
        {
            // Only the values are written; ReadFrom recomputes the keys from each snapshot's URI.
            writer.WriteListOfObjects(XML_NAMESPACE, XML_NODE_alarmServerBrowserSettingsForConnections, XML_NODE_alarmServerBrowserSettings, AlarmServerBrowserSettingsForConnectionsDictionary.Values);
        }
        #endregion
    }
}
