/*
 * WPF value converter that swaps a permission name for localized text. A string equal to the
 * ToString of Info, Basic, Ack, Manual or Cleanup is translated with ToLocalizedString. Any other
 * string, and any value that is not a string, is returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using RALROVO.AlarmServer.Shared.Data.Rights;
using RALROVO.Core.Extensions;

namespace RALROVO.AlarmServer.DataModel.Converters
{
    public class AlarmPointPermissionNameTranslatorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                if (value.ToString() == AlarmPointPermission.Info.ToString()) return AlarmPointPermission.Info.ToLocalizedString();
                if (value.ToString() == AlarmPointPermission.Basic.ToString()) return AlarmPointPermission.Basic.ToLocalizedString();
                if (value.ToString() == AlarmPointPermission.Ack.ToString()) return AlarmPointPermission.Ack.ToLocalizedString();
                if (value.ToString() == AlarmPointPermission.Manual.ToString()) return AlarmPointPermission.Manual.ToLocalizedString();
                if (value.ToString() == AlarmPointPermission.Cleanup.ToString()) return AlarmPointPermission.Cleanup.ToLocalizedString();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only, because translated text cannot be mapped back to a permission name.
            throw new NotSupportedException();
        }
    }
}
