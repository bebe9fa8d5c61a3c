/*
 * Builds one menu item per owner of a bound alarm point and uses each owner object as the header.
 * Any other value yields null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.DataModel;

namespace RALROVO.AlarmServer.DataModel.Converters
{
    public class OwnersMenuItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AlarmPoint)
            {
                var alarmPoint = value as AlarmPoint;

                var menuItems = new List<MenuItem>();

                // The loop casts each owner to TreeDataModel, so an owner of another type throws
                // InvalidCastException.
                foreach (TreeDataModel owner in alarmPoint.Owners)
                {
                    var menuItem = new MenuItem();
                    menuItem.Header = owner;
                    menuItem.Click += menuItem_Click;

                    menuItems.Add(menuItem);
                }

                return menuItems;
            }

            // Returns null rather than an empty list, so the binding target gets no item source.
            return null;
        }

        private void menuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
