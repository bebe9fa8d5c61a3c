using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace RALROVO.Controls.Wpf
{
    /// <summary>
    /// Lists the columns it is given, each with a check box that shows or hides the column at once.
    /// </summary>
    public partial class ColumnPropertiesDialog : IconlessWindow
    {
        #region Ctor

        /// <summary>
        /// Columns of a DataGrid; a hidden column is collapsed.
        /// </summary>
        public ColumnPropertiesDialog(ObservableCollection<DataGridColumn> columns)
        {
            InitializeComponent();
            foreach (DataGridColumn column in columns)
            {
                DataGridColumn current = column;
                AddColumn(current.Header ?? current.SortMemberPath, current.Visibility == Visibility.Visible,
                    isVisible => current.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Columns of a grid view (a TreeListView's columns); a hidden column has no width, and
        /// gets back the width it had when it is shown again.
        /// </summary>
        public ColumnPropertiesDialog(GridViewColumnCollection columns)
        {
            InitializeComponent();
            foreach (GridViewColumn column in columns)
            {
                GridViewColumn current = column;
                AddColumn(current.Header, current.Width != 0, isVisible => SetVisible(current, isVisible));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Width of a grid view column before it was hidden.
        /// </summary>
        private static readonly DependencyProperty VisibleWidthProperty =
            DependencyProperty.RegisterAttached("VisibleWidth", typeof(double), typeof(ColumnPropertiesDialog), new PropertyMetadata(double.NaN));

        private static void SetVisible(GridViewColumn column, bool isVisible)
        {
            if (!isVisible && column.Width != 0)
            {
                column.SetValue(VisibleWidthProperty, column.Width);
                column.Width = 0;
            }
            else if (isVisible && column.Width == 0)
            {
                column.Width = (double)column.GetValue(VisibleWidthProperty);
            }
        }

        private void AddColumn(object header, bool isVisible, Action<bool> setVisible)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Content = (header != null) ? header.ToString() : string.Empty;
            checkBox.IsChecked = isVisible;
            checkBox.Margin = new Thickness(0, 2, 0, 2);
            checkBox.Checked += (sender, e) => setVisible(true);
            checkBox.Unchecked += (sender, e) => setVisible(false);
            spColumns.Children.Add(checkBox);
        }

        #endregion
    }
}
