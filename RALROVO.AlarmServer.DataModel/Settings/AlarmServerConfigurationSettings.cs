/*
 * Saves and restores which alarm tree is selected in an alarm server configuration, storing only
 * that tree's Id as an XML attribute. The constructor that takes a configuration captures the Id,
 * and WriteTo and ReadFrom move it to and from storage. Update then looks up the tree with that Id
 * in the configuration and selects it. ReadFrom must run before Update on an instance built with
 * the parameterless constructor.
 */
using System;
using RALROVO.AlarmServer.DataModel.View;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;

namespace RALROVO.AlarmServer.DataModel.Settings
{
    /// <summary>
    /// Remembers which alarm tree was selected, by tree Id.
    /// </summary>
    public class AlarmServerConfigurationSettings: IRalrovoSerializable
    {

        public static readonly Guid SerializationTypeGuid = new Guid("E1460D5D-24CA-40e5-A0C4-3CF0212DD6EC");

        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public const string XML_NODE_alarmServerConfigurationSettings = "alarmServerConfigurationSettings";
        public const string XML_ATTRIBUTE_selectedAlarmTreeId = "selectedAlarmTreeId";
        
        private string m_SelectedAlarmTreeId;
        /// <summary>
        /// The setter is private, so the Id is set only by the configuration constructor and by
        /// ReadFrom.
        /// </summary>
        public string SelectedAlarmTreeId
        {
            get { return m_SelectedAlarmTreeId; }
            private set { m_SelectedAlarmTreeId = value; }
        }


        /// <summary>
        /// The Id stays null here until ReadFrom fills it.
        /// </summary>
        public AlarmServerConfigurationSettings() { }

        public AlarmServerConfigurationSettings(View.AlarmServerConfiguration alarmServerConfiguration)
        {
            // Throws if no alarm tree is selected when saving.
            SelectedAlarmTreeId = alarmServerConfiguration.SelectedAlarmTree.Id;
        }

        /// <summary>
        /// When no tree matches the saved Id, the current selection is left unchanged; if Ids
        /// repeat, the last match wins.
        /// </summary>
        public void Update(View.AlarmServerConfiguration alarmServerConfiguration)
        {
            foreach (Data.AlarmTree tree in alarmServerConfiguration.AlarmTrees)
            {
                if (tree.Id == SelectedAlarmTreeId)
                {
                    alarmServerConfiguration.SelectedAlarmTree = tree;
                }
            }
        }

        #region IRalrovoSerializable
        public string DefaultName
        {
            get { return XML_NODE_alarmServerConfigurationSettings; }
        }

        public void ReadFrom(IReader reader)
        {
            // A missing attribute gives an empty string, which Update matches only to a tree whose
            // Id is itself empty.
            SelectedAlarmTreeId = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_selectedAlarmTreeId, string.Empty);
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_selectedAlarmTreeId, SelectedAlarmTreeId);
        }
        #endregion
    }
}
