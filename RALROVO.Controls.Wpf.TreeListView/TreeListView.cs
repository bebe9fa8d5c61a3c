using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RALROVO.Controls.Wpf.TreeListView.Behaviours;
using RALROVO.DataModel;

namespace RALROVO.Controls.Wpf.TreeListView
{
    /// <summary>
    /// A tree whose rows have columns. Each row shows the item as the tree shows it (indent,
    /// expander, ItemTemplate) in a first, fixed cell, then one cell per column of Columns, bound to
    /// the row's item. Items are expanded through a HierarchicalDataTemplate as in a TreeView.
    /// </summary>
    public class TreeListView : TreeView
    {
        #region Fields

        private readonly GridViewColumnCollection m_Columns = new GridViewColumnCollection();

        #endregion

        #region Ctor

        static TreeListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView), new FrameworkPropertyMetadata(typeof(TreeListView)));
        }

        public TreeListView()
        {
            new DragStartBehaviour(this, OnDragStarting);
        }

        #endregion

        #region Public Properties and Events

        /// <summary>
        /// The columns after the tree cell, shared by the header and every row.
        /// </summary>
        public GridViewColumnCollection Columns
        {
            get { return m_Columns; }
        }

        /// <summary>
        /// Raised when the user starts to drag an item; the drag goes on only if a handler allows it.
        /// </summary>
        public event PrepareDragEventHandler PrepareDrag;

        #endregion

        #region Public Methods

        /// <summary>
        /// Expands the ancestors of a node of the shown tree and selects it.
        /// </summary>
        /// <returns>whether the node was found among the rows</returns>
        public bool SelectTreeDataModelItem(TreeDataModel item)
        {
            if (item == null)
            {
                return false;
            }

            List<TreeDataModel> path = new List<TreeDataModel>();
            for (TreeDataModel node = item; node != null; node = node.ParentNode)
            {
                path.Insert(0, node);
            }

            // Ancestors that are no rows (for example a hidden root) are passed over.
            ItemsControl parent = this;
            foreach (TreeDataModel node in path)
            {
                TreeViewItem container = parent.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;
                if (container == null)
                {
                    continue;
                }
                if (node == item)
                {
                    container.IsSelected = true;
                    container.BringIntoView();
                    return true;
                }
                container.IsExpanded = true;
                container.UpdateLayout();
                parent = container;
            }
            return false;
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

        #endregion

        #region Private Methods

        private void OnDragStarting(object draggedItem)
        {
            PrepareDragArgs args = new PrepareDragArgs(draggedItem);
            if (PrepareDrag != null)
            {
                PrepareDrag(draggedItem, args);
            }
            if (args.AllowDrag)
            {
                DragDrop.DoDragDrop(this, args.DraggedItem, args.DragEffects);
            }
        }

        #endregion
    }
}
