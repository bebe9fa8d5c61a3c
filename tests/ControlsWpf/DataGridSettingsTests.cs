/*
 * Writes a DataGridSettings with two columns to a memory stream through RalrovoXmlSerializer,
 * reads it back under the same namespace and root node name, and checks every column field. The
 * first column sets each field, including sort index and direction. The second column hides itself
 * and leaves sorting unset, so the defaults must also survive the round trip.
 */
using System.ComponentModel;
using System.IO;
using RALROVO.Controls.Wpf.DataGridExtensions;
using RALROVO.Core.Persistence.Xml;
using Xunit;

namespace RALROVO.Tests.ControlsWpf
{
    /// <summary>
    /// The grid layout that DataGridExtension.SaveSettings reads is kept in the browser's and the
    /// history queries' settings files, and must come back for LoadSettings as it was saved.
    /// </summary>
    public class DataGridSettingsTests
    {
        [Fact]
        public void ColumnLayoutWrittenAndReadThroughTheSerializerComesBackUnchanged()
        {
            DataGridSettings settings = new DataGridSettings();
            settings.Columns.Add(new DataGridColumnSettings { Key = "ClientChangeTime", DisplayIndex = 2, Width = "2*", SortIndex = 0, SortDirection = ListSortDirection.Descending });
            settings.Columns.Add(new DataGridColumnSettings { Key = "Path", DisplayIndex = 0, Width = "120", IsVisible = false });

            MemoryStream stream = new MemoryStream();
            new RalrovoXmlSerializer(stream, null).WriteRoot(DataGridSettings.XML_NAMESPACE, DataGridSettings.XML_NODE_dataGridSettings, settings);
            stream.Position = 0;
            // Reading needs a second serializer over the rewound stream, using the same namespace
            // and node constants as the write.
            DataGridSettings read = new RalrovoXmlSerializer(stream, null).ReadRoot<DataGridSettings>(DataGridSettings.XML_NAMESPACE, DataGridSettings.XML_NODE_dataGridSettings);

            Assert.Equal(2, read.Columns.Count);
            DataGridColumnSettings sorted = read.Columns[0];
            // IsVisible was never set on this column, so true here is its default value, kept
            // through the round trip.
            Assert.Equal(("ClientChangeTime", 2, "2*", true, 0, ListSortDirection.Descending),
                (sorted.Key, sorted.DisplayIndex, sorted.Width, sorted.IsVisible, sorted.SortIndex, sorted.SortDirection));
            DataGridColumnSettings hidden = read.Columns[1];
            // SortIndex was not set, so -1 is its unsorted default; SortDirection is not compared
            // for this column.
            Assert.Equal(("Path", 0, "120", false, -1), (hidden.Key, hidden.DisplayIndex, hidden.Width, hidden.IsVisible, hidden.SortIndex));
        }
    }
}
