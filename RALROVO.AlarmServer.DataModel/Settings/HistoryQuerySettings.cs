/*
 * Stores one history query's definition and view state: time period, from/to bounds, names,
 * selection, the alarm point packages it covers, and an opaque settings object for its user
 * control. ActualAlarmsSettings.Update passes Name, AlarmPointPackages, TimePeriod, From and To to
 * AddActualAlarmsQuery to rebuild the query. It then calls this class's Update to apply the
 * selection flag and control settings. The control settings are typed only as
 * IRalrovoSerializable, so they go through the serializer's abstract-object calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.Core.Persistence.Xml;
using RALROVO.AlarmServer.DataModel.View;

namespace RALROVO.AlarmServer.DataModel.Settings
{
    public class HistoryQuerySettings : IRalrovoSerializable
    {
        public static readonly Guid SerializationTypeGuid = new Guid("3FF2ECD0-7A55-4722-8E1B-80DBBF02B6D6");

        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        
        public const string XML_ATTRIBUTE_timePeriod= "timePeriod";
        public const string XML_ATTRIBUTE_from = "from";
        public const string XML_ATTRIBUTE_to = "to";
        public const string XML_ATTRIBUTE_name = "name";
        public const string XML_ATTRIBUTE_fullName = "fullName";
        public const string XML_ATTRIBUTE_isSelected = "isSelected";
        public const string XML_LIST_alarmPointPackages = "alarmPointPackages";
        public const string XML_NODE_historyQuerySettings = "historyQuerySettings";
        public const string XML_NODE_historyQueryUserControlSettings = "historyQueryUserControlSettings";
        
        /// <summary>
        /// Captured from the control in the constructor and handed back untouched in Update. This
        /// class never reads its contents.
        /// </summary>
        private IRalrovoSerializable m_HistoryQueryUserControlSettings;
        public IRalrovoSerializable HistoryQueryUserControlSettings
        {
            get { return m_HistoryQueryUserControlSettings; }
            private set { m_HistoryQueryUserControlSettings = value; }
        }

        private IList<AlarmPointsPackage> m_AlarmPointPackages;
        public IList<AlarmPointsPackage> AlarmPointPackages
        {
            get { return m_AlarmPointPackages; }
            private set { m_AlarmPointPackages = value; }
        }

        private DateTime m_From;
        public DateTime From
        {
            get { return m_From; }
            private set { m_From = value; }
        }

        private DateTime m_To;
        public DateTime To
        {
            get { return m_To; }
            private set { m_To = value; }
        }

        private TimePeriod m_TimePeriod;
        public TimePeriod TimePeriod
        {
            get { return m_TimePeriod; }
            private set { m_TimePeriod = value; }
        }

        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            private set { m_Name = value; }
        }
        
        private string m_FullName;
        public string FullName
        {
            get { return m_FullName; }
            private set { m_FullName = value; }
        }

        private bool m_IsSelected;
        public bool IsSelected
        {
            get { return m_IsSelected; }
            private set { m_IsSelected = value; }
        }

        public HistoryQuerySettings() { }

        /// <summary>
        /// Control settings come from the live control when one exists, otherwise from settings the
        /// query still holds, so a query whose control was never created keeps what was last loaded
        /// for it. When neither exists, the field stays null.
        /// </summary>
        public HistoryQuerySettings(View.HistoryQuery historyQuery)
        {
            TimePeriod = historyQuery.TimePeriod;
            From = historyQuery.From;
            To = historyQuery.To;
            Name = historyQuery.Name;
            FullName = historyQuery.FullName;
            AlarmPointPackages = historyQuery.AlarmPointPackages;
            IsSelected = historyQuery.IsSelected;

            if (historyQuery.HistoryQueryUserControl != null)
            {
                HistoryQueryUserControlSettings = historyQuery.HistoryQueryUserControl.SaveSettings();
            }
            else if (historyQuery.HistoryQueryUserControlSettings != null)
            {
                HistoryQueryUserControlSettings = historyQuery.HistoryQueryUserControlSettings;
            }
        }

        /// <summary>
        /// Applies only the selection flag and control settings. The other fields take effect
        /// through the arguments ActualAlarmsSettings.Update passes when it creates the query. A
        /// null control settings value is passed on as null.
        /// </summary>
        public void Update(View.HistoryQuery historyQuery)
        {
            historyQuery.IsSelected = IsSelected;

            historyQuery.HistoryQueryUserControlSettings = HistoryQueryUserControlSettings;
        }

        #region IRalrovoSerializable
        public string DefaultName
        {
            get { return XML_NODE_historyQuerySettings; }
        }

        public void ReadFrom(IReader reader)
        {
            // A missing timePeriod defaults to FromTo; an unrecognised name makes Enum.Parse
            // throw.
            TimePeriod = (TimePeriod)System.Enum.Parse(typeof(TimePeriod), reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_timePeriod, DataModel.TimePeriod.FromTo.ToString()));
            // The field is passed directly because a property cannot be an out argument. If the
            // attribute is missing (read as an empty string) or does not parse, TryParse sets the
            // field to DateTime.MinValue and raises no error.
            DateTime.TryParse(reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_from, string.Empty), out m_From);
            DateTime.TryParse(reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_to, string.Empty), out m_To);
            // Names read as empty strings when absent. Because WriteTo writes null as empty, a
            // null name comes back as an empty string.
            Name =reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_name, string.Empty);
            FullName =reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_fullName, string.Empty);
            IsSelected = reader.ReadValueAsAttribute<bool>(XML_NAMESPACE, XML_ATTRIBUTE_isSelected, false);
            AlarmPointPackages = reader.ReadListOfObjects<AlarmPointsPackage>(XML_NAMESPACE, XML_LIST_alarmPointPackages, "alarmPointsPackage");

            HistoryQueryUserControlSettings = reader.ReadAbstractObject(XML_NAMESPACE, XML_NODE_historyQueryUserControlSettings);


        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_timePeriod, TimePeriod.ToString());
            // DateTime.ToString() uses the general format, which keeps whole seconds but drops
            // fractions, so From and To lose sub-second parts after a round trip.
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_from, From.ToString());
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_to, To.ToString());
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, Name != null ? Name : string.Empty);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_fullName, FullName != null ? FullName : String.Empty);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_isSelected, IsSelected);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_alarmPointPackages, AlarmPointPackages);
            // Written as an abstract object because the field is typed only by interface;
            // ReadAbstractObject in ReadFrom is its counterpart.
            writer.WriteAbstractObject(XML_NAMESPACE, XML_NODE_historyQueryUserControlSettings, HistoryQueryUserControlSettings);
        }
        #endregion

       


    }
}
