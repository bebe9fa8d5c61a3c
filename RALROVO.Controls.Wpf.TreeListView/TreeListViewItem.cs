using System.Windows;
using System.Windows.Controls;

namespace RALROVO.Controls.Wpf.TreeListView
{
    /// <summary>
    /// A row of a <see cref="TreeListView"/>; its tree cell is indented by its depth.
    /// </summary>
    public class TreeListViewItem : TreeViewItem
    {
        #region Ctor

        static TreeListViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListViewItem), new FrameworkPropertyMetadata(typeof(TreeListViewItem)));
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Width of one level of depth.
        /// </summary>
        private const double LevelIndent = 16.0;

        private static readonly DependencyPropertyKey IndentPropertyKey =
            DependencyProperty.RegisterReadOnly("Indent", typeof(double), typeof(TreeListViewItem), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IndentProperty = IndentPropertyKey.DependencyProperty;

        /// <summary>
        /// Space before the expander: the depth of the row times 16.
        /// </summary>
        public double Indent
        {
            get { return (double)GetValue(IndentProperty); }
            private set { SetValue(IndentPropertyKey, value); }
        }

        #endregion

        #region Overrides

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }

        /// <summary>
        /// A child row is one level deeper than this one.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            TreeListViewItem child = element as TreeListViewItem;
            if (child != null)
            {
                child.Indent = Indent + LevelIndent;
            }
        }

        #endregion
    }
}
