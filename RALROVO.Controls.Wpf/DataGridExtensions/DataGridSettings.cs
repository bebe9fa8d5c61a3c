/*
 * Holds a DataGrid's column layout in a form the serializer can read and write. DataGridSettings
 * keeps one DataGridColumnSettings per column and stores them as a list of column elements inside
 * a columns element. Each column stores its fields as attributes in the same namespace. TypeId on
 * both classes is read from the class's SerializationGuid attribute.
 * DataGridExtension.SaveSettings fills the list, and LoadSettings matches each entry back to a
 * grid column by Key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Controls.Wpf.DataGridExtensions
{
    /// <summary>
    /// The layout of a DataGrid's columns, as <see cref="DataGridExtension"/>.SaveSettings reads it
    /// and LoadSettings puts it back.
    /// </summary>
    [SerializationGuid("5E0B6B52-3F0D-4C35-9C7D-2D7A1E7B4A10")]
    public class DataGridSettings : IRalrovoSerializable
    {
        #region Constants

        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public const string XML_NODE_dataGridSettings = "dataGridSettings";
        public const string XML_NODE_columns = "columns";
        public const string XML_NODE_column = "column";

        #endregion

        #region Fields

        /// <summary>
        /// Not readonly, because ReadFrom replaces the whole list instead of adding to it.
        /// </summary>
        private IList<DataGridColumnSettings> m_Columns = new List<DataGridColumnSettings>();

        /// <summary>
        /// One entry per column of the grid, in the grid's column order.
        /// </summary>
        public IList<DataGridColumnSettings> Columns { get { return m_Columns; } }

        #endregion

        #region IRalrovoSerializable

        public string DefaultName
        {
            get { return XML_NODE_dataGridSettings; }
        }

        public Guid TypeId
        {
            get { return SerializationGuidAttribute.GetTypeGuid(GetType()); }
        }

        public void ReadFrom(IReader reader)
        {
            // The empty list is passed as the default, so Columns is never left null after
            // reading.
            m_Columns = reader.ReadListOfObjects<DataGridColumnSettings>(XML_NAMESPACE, XML_NODE_columns, XML_NODE_column, new List<DataGridColumnSettings>());
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteListOfObjects(XML_NAMESPACE, XML_NODE_columns, XML_NODE_column, m_Columns);
        }

        #endregion
    }

    /// <summary>
    /// The layout of one column, found again by its Key.
    /// </summary>
    [SerializationGuid("C4A3E1D2-8B7F-4E26-A5D9-0F6C3B2E7D41")]
    public class DataGridColumnSettings : IRalrovoSerializable
    {
        #region Constants

        public const string XML_ATTRIBUTE_key = "key";
        public const string XML_ATTRIBUTE_displayIndex = "displayIndex";
        public const string XML_ATTRIBUTE_width = "width";
        public const string XML_ATTRIBUTE_isVisible = "isVisible";
        public const string XML_ATTRIBUTE_sortIndex = "sortIndex";
        public const string XML_ATTRIBUTE_sortDirection = "sortDirection";

        #endregion

        #region Properties

        /// <summary>
        /// The column's SortMemberPath, or its header text when it has none.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Place of the column as shown.
        /// </summary>
        public int DisplayIndex { get; set; }

        /// <summary>
        /// Width as DataGridLength writes it ("Auto", "120", "2*", ...).
        /// </summary>
        public string Width { get; set; }

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Place of the column among the grid's sort keys, or -1 when the rows are not sorted by it.
        /// </summary>
        public int SortIndex { get; set; } = -1;

        public ListSortDirection SortDirection { get; set; }

        #endregion

        #region IRalrovoSerializable

        public string DefaultName
        {
            // The element name is the same one DataGridSettings uses for each item of its list.
            get { return DataGridSettings.XML_NODE_column; }
        }

        public Guid TypeId
        {
            get { return SerializationGuidAttribute.GetTypeGuid(GetType()); }
        }

        public void ReadFrom(IReader reader)
        {
            // A missing key reads as empty. GetKey also returns empty for a column with neither a
            // SortMemberPath nor a header, so such an entry matches the first column of that kind.
            Key = reader.ReadValueAsAttribute<string>(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_key, string.Empty);
            // A missing index reads as -1. LoadSettings only sets DisplayIndex for values of 0 or
            // more, so that column keeps its current place.
            DisplayIndex = reader.ReadValueAsAttribute<int>(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_displayIndex, -1);
            // A null width makes LoadSettings skip the width and keep the column's current one.
            Width = reader.ReadValueAsAttribute<string>(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_width, null);
            // The default of true matches the property's initializer, so a column saved without
            // this attribute is shown.
            IsVisible = reader.ReadValueAsAttribute<bool>(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_isVisible, true);
            // -1 means not sorted. If every loaded column reads -1, LoadSettings leaves the grid's
            // current sort untouched.
            SortIndex = reader.ReadValueAsAttribute<int>(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_sortIndex, -1);
            // The direction is only used when SortIndex is 0 or more. SaveSettings leaves unsorted
            // columns at Ascending, the enum's default value.
            SortDirection = reader.ReadValueAsAttribute<ListSortDirection>(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_sortDirection, ListSortDirection.Ascending);
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_key, Key);
            writer.WriteValueAsAttribute(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_displayIndex, DisplayIndex);
            writer.WriteValueAsAttribute(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_width, Width);
            writer.WriteValueAsAttribute(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_isVisible, IsVisible);
            writer.WriteValueAsAttribute(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_sortIndex, SortIndex);
            writer.WriteValueAsAttribute(DataGridSettings.XML_NAMESPACE, XML_ATTRIBUTE_sortDirection, SortDirection);
        }

        #endregion
    }
}
