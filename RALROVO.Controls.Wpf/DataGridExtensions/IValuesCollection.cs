using System.Collections.ObjectModel;

namespace RALROVO.Controls.Wpf.DataGridExtensions
{
    /// <summary>
    /// A cell value that knows every value its column can hold, so that a filter can offer them.
    /// </summary>
    public interface IValuesCollection
    {
        /// <summary>
        /// The values the column can hold.
        /// </summary>
        ObservableCollection<object> ValuesCollection { get; }
    }
}
