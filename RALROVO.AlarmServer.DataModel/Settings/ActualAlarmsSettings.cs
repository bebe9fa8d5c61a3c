/*
 * Persists the actual-alarms view as a selection flag plus one HistoryQuerySettings per query. The
 * constructor that takes ActualAlarms captures the view state. WriteTo and ReadFrom move that
 * state to and from XML through the persistence reader and writer. Update rebuilds the view's
 * queries from the stored list, replacing every query on the target, so the stored list is the
 * complete new contents rather than a set of changes.
 */
using System;
using System.Collections.Generic;
using RALROVO.AlarmServer.DataModel.View;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;
using System.ServiceModel;

namespace RALROVO.AlarmServer.DataModel.Settings
{
    public class ActualAlarmsSettings : IRalrovoSerializable
    {
        
        /// <summary>
        /// Returned through TypeId as the type identifier the persistence layer sees for this
        /// class.
        /// </summary>
        public static readonly Guid SerializationTypeGuid = new Guid("FA0F8BE7-0738-4b14-9308-5010D1AC7E79");

        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        
        public const string XML_ATTRIBUTE_isSelected = "isSelected";
        public const string XML_LIST_actualAlarmsQueries = "actualAlarmsQueries";
        public const string XML_NODE_historyQuerySettings = "historyQuerySettings";
        public const string XML_NODE_actualAlarmsSettings = "actualAlarmsSettings";

        private bool m_IsSelected;
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; }
        }
        /// <summary>
        /// Starts empty, so a default-constructed instance writes no queries. ReadFrom replaces the
        /// whole list with the one the reader returns.
        /// </summary>
        private IList<HistoryQuerySettings> m_ActualAlarmsQueriesSettings = new List<HistoryQuerySettings>();
        public IList<HistoryQuerySettings> ActualAlarmsQueriesSettings
        {
            get { return m_ActualAlarmsQueriesSettings; } 
            private set { m_ActualAlarmsQueriesSettings = value; }
        }

        public ActualAlarmsSettings() { }
        

        public ActualAlarmsSettings(ActualAlarms actualAlarms)
        {
            IsSelected = actualAlarms.IsSelected;
            foreach (HistoryQuery historyQuery in actualAlarms.ActualAlarmsQueries)
            {
                // Each query becomes its own HistoryQuerySettings in the order the view lists
                // them, and Update recreates the queries in that same order.
                ActualAlarmsQueriesSettings.Add(new HistoryQuerySettings(historyQuery));
            }
        }

        public void Update(ActualAlarms actualAlarms)
        {
            HistoryQuery historyQueryToSelect = null;
            actualAlarms.IsSelected = IsSelected;
            // Existing queries are dropped first, so calling Update twice does not duplicate
            // queries.
            actualAlarms.RemoveAllActualAlarmsQueries();
            foreach (HistoryQuerySettings historyQuerySettings in ActualAlarmsQueriesSettings)
            {
                HistoryQuery historyQuery = actualAlarms.AddActualAlarmsQuery(historyQuerySettings.Name, historyQuerySettings.AlarmPointPackages, historyQuerySettings.TimePeriod, historyQuerySettings.From, historyQuerySettings.To);
                historyQuerySettings.Update(historyQuery);
                // The last selected query wins: if stored queries 1 and 3 both had IsSelected set,
                // query 3 is the one reselected after the loop.
                historyQueryToSelect = historyQuery.IsSelected ? historyQuery : historyQueryToSelect;
            }
            //set last selected item after updating
            if (historyQueryToSelect != null)
            {
                historyQueryToSelect.IsSelected = true;
            }
        }



        #region IRalrovoSerializable
        public string DefaultName
        {
            get { return XML_NODE_actualAlarmsSettings; }
        }

        public void ReadFrom(IReader reader)
        {
            // A missing isSelected attribute defaults to true here, whereas HistoryQuerySettings
            // defaults its own flag to false.
            IsSelected = reader.ReadValueAsAttribute<bool>(XML_NAMESPACE, XML_ATTRIBUTE_isSelected, true);
            ActualAlarmsQueriesSettings = reader.ReadListOfObjects<HistoryQuerySettings>(XML_NAMESPACE, XML_LIST_actualAlarmsQueries, XML_NODE_historyQuerySettings);
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_isSelected, IsSelected);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_actualAlarmsQueries, ActualAlarmsQueriesSettings);
        }
        #endregion

    }
}
