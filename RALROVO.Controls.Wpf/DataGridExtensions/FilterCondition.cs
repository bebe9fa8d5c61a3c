namespace RALROVO.Controls.Wpf
{
    /// <summary>
    /// How a column's filter value is compared with the value of a row.
    /// </summary>
    public enum FilterCondition
    {
        /// <summary>
        /// The row's value, as text, equals the filter value as text.
        /// </summary>
        Equals
    }
}
