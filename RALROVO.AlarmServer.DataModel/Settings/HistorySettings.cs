/*
 * Holds the history pane's saved state: whether the pane is selected, and one settings object per
 * open query. The constructor takes that state from a live History view, and WriteTo persists it.
 * ReadFrom restores it, and Update pushes it back onto a view. A typical round trip is to build it
 * from the view, write it, read it later, then call Update.
 */
using System;
using System.Collections.Generic;
using RALROVO.AlarmServer.DataModel.View;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.DataModel.Settings
{
    /// <summary>
    /// Persisted state of the history pane: whether it is selected and its open queries.
    /// </summary>
    public class HistorySettings : IRalrovoSerializable
    {
        public static readonly Guid SerializationTypeGuid = new Guid("6B1E0C55-4F0A-4C8E-9D7B-2E5A3C9F1B47");

        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";

        public const string XML_ATTRIBUTE_isSelected = "isSelected";
        public const string XML_LIST_historyQueries = "historyQueries";
        public const string XML_NODE_historyQuerySettings = "historyQuerySettings";
        public const string XML_NODE_historySettings = "historySettings";

        private bool m_IsSelected;
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; }
        }
        /// <summary>
        /// Starts empty, so a default-constructed instance writes an empty query list; ReadFrom
        /// swaps in a whole new list rather than adding to this one.
        /// </summary>
        private IList<HistoryQuerySettings> m_HistoryQueriesSettings = new List<HistoryQuerySettings>();
        public IList<HistoryQuerySettings> HistoryQueriesSettings
        {
            get { return m_HistoryQueriesSettings; }
            private set { m_HistoryQueriesSettings = value; }
        }

        public HistorySettings() { }

        public HistorySettings(History history)
        {
            IsSelected = history.IsSelected;
            foreach (HistoryQuery historyQuery in history.HistoryQueries)
            {
                HistoryQueriesSettings.Add(new HistoryQuerySettings(historyQuery));
            }
        }

        /// <summary>
        /// Replaces every history query on the view with fresh ones built from the saved settings.
        /// </summary>
        public void Update(History history)
        {
            HistoryQuery historyQueryToSelect = null;
            history.IsSelected = IsSelected;
            // The view's current queries are dropped first, so Update replaces the pane's queries
            // instead of merging with them.
            history.RemoveAllHistoryQueries();
            foreach (HistoryQuerySettings historyQuerySettings in HistoryQueriesSettings)
            {
                HistoryQuery historyQuery = history.AddHistoryQuery(historyQuerySettings.Name, historyQuerySettings.AlarmPointPackages, historyQuerySettings.TimePeriod, historyQuerySettings.From, historyQuerySettings.To);
                historyQuerySettings.Update(historyQuery);
                // Keeps the last query that comes out selected once its settings are applied. For
                // example, if the first and third of three are selected, the third is the one
                // selected at the end.
                historyQueryToSelect = historyQuery.IsSelected ? historyQuery : historyQueryToSelect;
            }
            if (historyQueryToSelect != null)
            {
                historyQueryToSelect.IsSelected = true;
            }
        }

        #region IRalrovoSerializable
        public string DefaultName
        {
            get { return XML_NODE_historySettings; }
        }

        public void ReadFrom(IReader reader)
        {
            // A missing attribute reads as true, so the pane counts as selected.
            IsSelected = reader.ReadValueAsAttribute<bool>(XML_NAMESPACE, XML_ATTRIBUTE_isSelected, true);
            // A missing list yields the empty default list, so HistoryQueriesSettings is not null
            // after reading.
            HistoryQueriesSettings = reader.ReadListOfObjects<HistoryQuerySettings>(XML_NAMESPACE, XML_LIST_historyQueries, XML_NODE_historyQuerySettings, new List<HistoryQuerySettings>());
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_isSelected, IsSelected);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_historyQueries, HistoryQueriesSettings);
        }
        #endregion
    }
}
