/*
 * Declares an attached integer property, PathCutLevel, defaulting to 0, that XAML can set on any
 * DependencyObject and read back through the static accessors.
 */
using System.Windows;
using System.Windows.Controls;

namespace RALROVO.AlarmServer.UserControls
{
    public static class DataGridAttachedProperties
    {
        public static readonly DependencyProperty PathCutLevelProperty =
            DependencyProperty.RegisterAttached("PathCutLevel", typeof(int), typeof(DataGridAttachedProperties),
            new UIPropertyMetadata(0));


        /// <summary>
        /// WPF needs the Get and Set name pattern to use the attached property from XAML.
        /// </summary>
        public static int GetPathCutLevel(DependencyObject obj)
        {
            return (int)obj.GetValue(PathCutLevelProperty);
        }
        public static void SetPathCutLevel(DependencyObject obj, int value)
        {
            obj.SetValue(PathCutLevelProperty, value);
        }
    }
}
