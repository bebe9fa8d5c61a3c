using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RALROVO.Controls.Wpf.TreeListView.Behaviours
{
    /// <summary>
    /// Watches a tree for the drag gesture: the left button pressed on an item and the mouse moved
    /// farther than the system's drag distance. It then reports that item once.
    /// </summary>
    public class DragStartBehaviour
    {
        #region Fields

        private readonly Action<object> m_DragStarting;
        private Point m_StartPoint;
        private object m_PressedItem;

        #endregion

        #region Ctor

        /// <param name="treeView">the tree watched</param>
        /// <param name="dragStarting">called with the item whose drag begins</param>
        public DragStartBehaviour(TreeView treeView, Action<object> dragStarting)
        {
            m_DragStarting = dragStarting;
            treeView.PreviewMouseLeftButtonDown += TreeView_PreviewMouseLeftButtonDown;
            treeView.PreviewMouseMove += TreeView_PreviewMouseMove;
        }

        #endregion

        #region Handlers

        private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = FindItem(e.OriginalSource as DependencyObject);
            m_PressedItem = (treeViewItem != null) ? treeViewItem.Header : null;
            m_StartPoint = e.GetPosition(null);
        }

        private void TreeView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (m_PressedItem == null || e.LeftButton != MouseButtonState.Pressed)
            {
                m_PressedItem = null;
                return;
            }

            Vector moved = e.GetPosition(null) - m_StartPoint;
            if (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                object item = m_PressedItem;
                m_PressedItem = null;
                m_DragStarting(item);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The tree item that holds the element, or null for the tree's empty space.
        /// </summary>
        private static TreeViewItem FindItem(DependencyObject element)
        {
            while (element != null && !(element is TreeViewItem))
            {
                element = (element is Visual) ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as TreeViewItem;
        }

        #endregion
    }
}
