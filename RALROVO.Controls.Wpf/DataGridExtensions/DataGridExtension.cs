using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using RALROVO.Controls.Wpf.DataGridExtensions;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Controls.Wpf
{
    /// <summary>
    /// Row filters and layout settings of a DataGrid. While the attached Filter is set on a grid,
    /// its rows are filtered by the filters of its columns (<see cref="DataGridColumnExtension"/>).
    /// </summary>
    public static class DataGridExtension
    {
        #region Fields

        /// <summary>
        /// Grids whose Filter is set; a column's filter change is applied to the grid holding it.
        /// </summary>
        private static readonly List<WeakReference<DataGrid>> s_FilteredGrids = new List<WeakReference<DataGrid>>();

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.RegisterAttached("Filter", typeof(bool), typeof(DataGridExtension), new PropertyMetadata(false, OnFilterChanged));

        public static bool GetFilter(DependencyObject dataGrid)
        {
            return (bool)dataGrid.GetValue(FilterProperty);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Removes the filter of every column, so all rows are shown again.
        /// </summary>
        public static void ClearFilters(this DataGrid dataGrid)
        {
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                column.ClearValue(DataGridColumnExtension.FilterProperty);
                column.ClearValue(DataGridColumnExtension.FilterConditionProperty);
                column.ClearValue(DataGridColumnExtension.FilterValueProperty);
            }
            ApplyFilters(dataGrid);
        }

        /// <summary>
        /// Reads the order, width, visibility and sort of the grid's columns.
        /// </summary>
        /// <returns>a <see cref="DataGridSettings"/></returns>
        public static IRalrovoSerializable SaveSettings(this DataGrid dataGrid)
        {
            DataGridSettings settings = new DataGridSettings();
            List<SortDescription> sortDescriptions = dataGrid.Items.SortDescriptions.ToList();
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                DataGridColumnSettings columnSettings = new DataGridColumnSettings();
                columnSettings.Key = GetKey(column);
                columnSettings.DisplayIndex = column.DisplayIndex;
                columnSettings.Width = new DataGridLengthConverter().ConvertToInvariantString(column.Width);
                columnSettings.IsVisible = column.Visibility == Visibility.Visible;
                columnSettings.SortIndex = sortDescriptions.FindIndex(sd => sd.PropertyName == column.SortMemberPath && !string.IsNullOrEmpty(sd.PropertyName));
                if (columnSettings.SortIndex >= 0)
                {
                    columnSettings.SortDirection = sortDescriptions[columnSettings.SortIndex].Direction;
                }
                settings.Columns.Add(columnSettings);
            }
            return settings;
        }

        /// <summary>
        /// Puts back what SaveSettings read, on the columns found by their key. Settings of another
        /// type, or none, leave the grid as it is; so does a saved layout without sort for the sort.
        /// </summary>
        public static void LoadSettings(this DataGrid dataGrid, IRalrovoSerializable settings)
        {
            DataGridSettings dataGridSettings = settings as DataGridSettings;
            if (dataGridSettings == null)
            {
                return;
            }

            List<KeyValuePair<DataGridColumn, DataGridColumnSettings>> found = new List<KeyValuePair<DataGridColumn, DataGridColumnSettings>>();
            foreach (DataGridColumnSettings columnSettings in dataGridSettings.Columns)
            {
                DataGridColumn column = dataGrid.Columns.FirstOrDefault(c => GetKey(c) == columnSettings.Key);
                if (column != null)
                {
                    found.Add(new KeyValuePair<DataGridColumn, DataGridColumnSettings>(column, columnSettings));
                }
            }

            // Display indexes are set from the first place on, so that each one moves only the
            // columns after it.
            foreach (KeyValuePair<DataGridColumn, DataGridColumnSettings> pair in found.OrderBy(p => p.Value.DisplayIndex))
            {
                if (pair.Value.DisplayIndex >= 0)
                {
                    pair.Key.DisplayIndex = Math.Min(pair.Value.DisplayIndex, dataGrid.Columns.Count - 1);
                }
                if (!string.IsNullOrEmpty(pair.Value.Width))
                {
                    pair.Key.Width = (DataGridLength)new DataGridLengthConverter().ConvertFromInvariantString(pair.Value.Width);
                }
                pair.Key.Visibility = pair.Value.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            }

            List<KeyValuePair<DataGridColumn, DataGridColumnSettings>> sorted = found.Where(p => p.Value.SortIndex >= 0).OrderBy(p => p.Value.SortIndex).ToList();
            if (sorted.Count > 0)
            {
                dataGrid.Items.SortDescriptions.Clear();
                foreach (DataGridColumn column in dataGrid.Columns)
                {
                    column.SortDirection = null;
                }
                foreach (KeyValuePair<DataGridColumn, DataGridColumnSettings> pair in sorted)
                {
                    dataGrid.Items.SortDescriptions.Add(new SortDescription(pair.Key.SortMemberPath, pair.Value.SortDirection));
                    pair.Key.SortDirection = pair.Value.SortDirection;
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Filters again the rows of the filtered grid that holds the column.
        /// </summary>
        internal static void OnColumnFilterChanged(DependencyObject column)
        {
            foreach (DataGrid dataGrid in GetFilteredGrids())
            {
                if (dataGrid.Columns.Contains(column as DataGridColumn))
                {
                    ApplyFilters(dataGrid);
                }
            }
        }

        #endregion

        #region Private Methods

        private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = d as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            lock (s_FilteredGrids)
            {
                s_FilteredGrids.RemoveAll(r => { DataGrid g; return !r.TryGetTarget(out g) || g == dataGrid; });
                if ((bool)e.NewValue)
                {
                    s_FilteredGrids.Add(new WeakReference<DataGrid>(dataGrid));
                }
            }
            ApplyFilters(dataGrid);
        }

        private static List<DataGrid> GetFilteredGrids()
        {
            List<DataGrid> dataGrids = new List<DataGrid>();
            lock (s_FilteredGrids)
            {
                foreach (WeakReference<DataGrid> reference in s_FilteredGrids)
                {
                    DataGrid dataGrid;
                    if (reference.TryGetTarget(out dataGrid))
                    {
                        dataGrids.Add(dataGrid);
                    }
                }
            }
            return dataGrids;
        }

        /// <summary>
        /// The grid's rows are filtered while its Filter is set and one of its columns filters.
        /// </summary>
        private static void ApplyFilters(DataGrid dataGrid)
        {
            List<DataGridColumn> filteringColumns = GetFilter(dataGrid)
                ? dataGrid.Columns.Where(c => DataGridColumnExtension.GetFilter(c)).ToList()
                : new List<DataGridColumn>();
            if (filteringColumns.Count == 0)
            {
                if (dataGrid.Items.Filter != null)
                {
                    dataGrid.Items.Filter = null;
                }
                return;
            }

            List<KeyValuePair<string, string>> filters = filteringColumns
                .Select(c => new KeyValuePair<string, string>(c.SortMemberPath, ToText(DataGridColumnExtension.GetFilterValue(c))))
                .ToList();
            // FilterCondition.Equals is the only condition: the texts must be the same.
            dataGrid.Items.Filter = item => filters.All(f => ToText(GetValue(item, f.Key)) == f.Value);
        }

        /// <summary>
        /// Value at a property path ("A.B") of a row; the row itself for an empty path.
        /// </summary>
        private static object GetValue(object item, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                foreach (string name in path.Split('.'))
                {
                    if (item == null)
                    {
                        break;
                    }
                    PropertyInfo property = item.GetType().GetProperty(name);
                    item = (property != null) ? property.GetValue(item, null) : null;
                }
            }
            return item;
        }

        private static string ToText(object value)
        {
            return Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        private static string GetKey(DataGridColumn column)
        {
            if (!string.IsNullOrEmpty(column.SortMemberPath))
            {
                return column.SortMemberPath;
            }
            return (column.Header != null) ? column.Header.ToString() : string.Empty;
        }

        #endregion
    }
}
