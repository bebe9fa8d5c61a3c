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
    /// "continue" (case-insensitive). Queued statuses show Cancel and collapse Continue. Finished
    /// and Error do the opposite. Input that is not a status is returned unchanged.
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
                            case WorkItemStatus.QueuedForCancelling:
                            case WorkItemStatus.QueuedForStart:
                                return System.Windows.Visibility.Collapsed;
                            case WorkItemStatus.Finished:
                            case WorkItemStatus.Error:
                                return System.Windows.Visibility.Visible;
                            default:
                                break;
                        }
                        break;
                    case "cancel":
                        switch (itemstatus)
                        {
                            case WorkItemStatus.QueuedForCancelling:
                            case WorkItemStatus.QueuedForStart:
                                return System.Windows.Visibility.Visible;
                            case WorkItemStatus.Finished:
                            case WorkItemStatus.Error:
                                    return System.Windows.Visibility.Collapsed;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }

            return value;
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
