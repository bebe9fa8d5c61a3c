using System.Windows;

namespace RALROVO.Controls.Wpf
{
    /// <summary>
    /// The filter of one DataGrid column: a row stays only if the value of the column's
    /// SortMemberPath meets FilterCondition with FilterValue. It acts while Filter is set on the
    /// column and <see cref="DataGridExtension"/>.Filter on its grid.
    /// </summary>
    public static class DataGridColumnExtension
    {
        #region Dependency Properties

        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.RegisterAttached("Filter", typeof(bool), typeof(DataGridColumnExtension), new PropertyMetadata(false, OnFilterChanged));

        public static readonly DependencyProperty FilterConditionProperty =
            DependencyProperty.RegisterAttached("FilterCondition", typeof(FilterCondition), typeof(DataGridColumnExtension), new PropertyMetadata(FilterCondition.Equals, OnFilterChanged));

        public static readonly DependencyProperty FilterValueProperty =
            DependencyProperty.RegisterAttached("FilterValue", typeof(object), typeof(DataGridColumnExtension), new PropertyMetadata(null, OnFilterChanged));

        public static bool GetFilter(DependencyObject column)
        {
            return (bool)column.GetValue(FilterProperty);
        }

        public static object GetFilterValue(DependencyObject column)
        {
            return column.GetValue(FilterValueProperty);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any change filters the rows of the column's grid again.
        /// </summary>
        private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridExtension.OnColumnFilterChanged(d);
        }

        #endregion
    }
}
