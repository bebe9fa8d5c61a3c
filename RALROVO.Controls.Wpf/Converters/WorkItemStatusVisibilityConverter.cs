using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Globalization;
using RALROVO.ApplicationModel;

namespace RALROVO.Controls.Wpf.Converters
{
    /// <summary>
    /// Maps a WorkItemStatus to the visibility of a button chosen by the parameter "cancel" or
    /// "continue" (case-insensitive). Statuses of work not yet over show Cancel and collapse
    /// Continue. Finished and FinishedWithError do the opposite. Input that is not a status is
    /// returned unchanged.
    /// </summary>
    public class WorkItemStatusVisibilityConverter : IValueConverter
    {
        #region IValueConverter Implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            WorkItemStatus itemstatus;
           
            if (value is WorkItemStatus)
            {
                itemstatus = (WorkItemStatus)value;
            }
            else
            { return value; }

            if (parameter != null)
            {
                switch (parameter.ToString().ToLower())
                {
                    case "continue":
                        switch (itemstatus)
                        {
                            case WorkItemStatus.Cancelling:
                            case WorkItemStatus.NotStarted:
                                return System.Windows.Visibility.Collapsed;
                            case WorkItemStatus.Finished:
                            case WorkItemStatus.FinishedWithError:
                                return System.Windows.Visibility.Visible;
                            default:
                                break;
                        }
                        break;
                    case "cancel":
                        switch (itemstatus)
                        {
                            case WorkItemStatus.Cancelling:
                            case WorkItemStatus.NotStarted:
                                return System.Windows.Visibility.Visible;
                            case WorkItemStatus.Finished:
                            case WorkItemStatus.FinishedWithError:
                                    return System.Windows.Visibility.Collapsed;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }

            // Any other status (Running, Cancelled) leaves Cancel shown and Continue collapsed.
            return (parameter != null && parameter.ToString().ToLower() == "cancel") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// One-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
