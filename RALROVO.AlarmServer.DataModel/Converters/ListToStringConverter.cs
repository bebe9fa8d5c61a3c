/*
 * Formats a bound list as text for WPF display. With the parameter "true" (in any case), one item
 * shows as itself and several show as a localized group label with the count. Otherwise every
 * item's text is joined with newlines. Values that are not lists pass through.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace RALROVO.AlarmServer.DataModel.Converters
{
    public class ListToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var list = value as IList;

            if (list != null)
            {
                // With "true" and an empty list, neither count test returns, so the empty list
                // itself falls through to the final return.
                if(parameter != null && parameter.ToString().ToLower() == "true")
                {
                    if (list.Count > 1)
                        return Resources.ListToStringConverter.Group + " [" + list.Count + "]";
                    
                    if (list.Count == 1)
                        return list[0].ToString();
                }
                else
                {
                    int i = 0;
                    string str = string.Empty;

                    // Example: items A, B and C give A, B and C separated by newlines, and an
                    // empty list gives an empty string.
                    foreach (var item in list)
                    {
                        if (i > 0)
                        {
                            str += "\n";
                        }

                        str += item.ToString();
                        i++;
                    }

                    return str;
                }
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
