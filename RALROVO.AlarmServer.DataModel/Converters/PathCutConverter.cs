/*
 * Multi-value converter that takes a path string and an int count. It rewrites the path as "/"
 * plus that many "../" segments, followed by the path's pieces after the first count+1. Inputs are
 * picked by type, so their order in the array does not matter, but there must be exactly two.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;

namespace RALROVO.AlarmServer.DataModel.Converters
{
    public class PathCutConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
                return string.Empty;

            string path = string.Empty;
            int pathUp = 0;

            foreach(var item in values)
            {
                if (item is string)
                    path = item.ToString();

                if (item is int)
                    pathUp = (int)item;
            }

            if (path == string.Empty)
                return string.Empty;

            string[] pathPieces = path.Split('/');

            // Clamps the count to the number of pieces so the "../" prefix never exceeds the path
            // depth.
            pathUp = pathUp > pathPieces.Count() ? pathPieces.Count() : pathUp;

            string newPath = "/";
            for (int i=0; i<pathUp; i++)
            {
                newPath += "../";
            }

            // The +1 also skips piece 0, which is the empty text before a leading slash. Example:
            // "/a/b/c" with 1 splits into "", a, b, c and gives "/../b/c/".
            pathUp++;

            for(int i=pathUp; i<pathPieces.Count();i++)
            {
                if(pathPieces[i] != string.Empty)
                    newPath += pathPieces[i] + "/";
            }

            return newPath;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
