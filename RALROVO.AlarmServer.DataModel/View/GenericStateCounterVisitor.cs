using System;
using RALROVO.Core.VisitorPattern;
using RALROVO.AlarmServer.DataModel.Data;

namespace RALROVO.AlarmServer.DataModel.View
{
    /// <summary>
    /// Totals the active, acknowledged, memory and ok alarms under a root, tree or folder and
    /// stores them on its view.
    /// </summary>
    public class GenericStateCounterVisitor : IVisitor
    {
        /// <summary>
        /// Uses the totals already stored on child folder and tree views, so children must be
        /// visited before their parent or the parent adds stale numbers.
        /// </summary>
        public void OnVisited(object o)
        {
            RALROVO.DataModel.TreeDataModel item = o as RALROVO.DataModel.TreeDataModel;
            int IsActiveCount = 0;
            int IsAcknowledgedCount = 0;
            int IsMemoryCount = 0;
            int IsOkCount = 0;

            foreach (Object child in item.Successors)
            {
                // One alarm can count in more than one total; an active, acknowledged alarm adds
                // one to both. Example: two items, one active only and one active and
                // acknowledged, give 2 active and 1 acknowledged.
                if (child is Data.AlarmTreeItem)
                {
                    Data.AlarmTreeItem treeItem = child as Data.AlarmTreeItem;
                    if ((child as Data.AlarmTreeItem).AlarmPoint.GenericState.IsActive)
                    {
                        IsActiveCount++;
                    }
                    if (treeItem.AlarmPoint.GenericState.IsAcknowledged)
                    {
                        IsAcknowledgedCount++;
                    }
                    if (treeItem.AlarmPoint.GenericState.IsMemory)
                    {
                        IsMemoryCount++;
                    }
                    if (treeItem.AlarmPoint.GenericState.IsOk)
                    {
                        IsOkCount++;
                    }
                }
                if (child is Data.AlarmTreeFolder)
                {
                    View.AlarmTreeFolder folderView = RALROVO.DataModel.WrapperViews.ViewsManager.CurrentManager.GetNamedViewFor("view", child as Data.AlarmTreeFolder) as View.AlarmTreeFolder;
                    // A child with no registered view adds nothing rather than failing.
                    if (folderView != null)
                    {
                        IsActiveCount += folderView.IsActiveCount;
                        IsAcknowledgedCount += folderView.IsAcknowledgedCount;
                        IsMemoryCount += folderView.IsMemoryCount;
                        IsOkCount += folderView.IsOkCount;
                    }
                }
                if (child is Data.AlarmTree)
                {
                    View.AlarmTree treeView = RALROVO.DataModel.WrapperViews.ViewsManager.CurrentManager.GetNamedViewFor("view", child as Data.AlarmTree) as View.AlarmTree;
                    if (treeView != null)
                    {
                        IsActiveCount += treeView.IsActiveCount;
                        IsAcknowledgedCount += treeView.IsAcknowledgedCount;
                        IsMemoryCount += treeView.IsMemoryCount;
                        IsOkCount += treeView.IsOkCount;
                    }
                }
            }

            // The sums are written even when zero, so an empty node resets its view's totals.
            if (item is Data.AlarmTreesRoot)
            {
                View.AlarmTreesRoot root = RALROVO.DataModel.WrapperViews.ViewsManager.CurrentManager.GetNamedViewFor("view", item as Data.AlarmTreesRoot) as View.AlarmTreesRoot;
                if (root != null)
                {
                    root.IsActiveCount = IsActiveCount;
                    root.IsAcknowledgedCount = IsAcknowledgedCount;
                    root.IsMemoryCount = IsMemoryCount;
                    root.IsOkCount = IsOkCount;
                }
            }
            if (item is Data.AlarmTree)
            {
                View.AlarmTree tree = RALROVO.DataModel.WrapperViews.ViewsManager.CurrentManager.GetNamedViewFor("view", item as Data.AlarmTree) as View.AlarmTree;
                if (tree != null)
                {
                    tree.IsActiveCount = IsActiveCount;
                    tree.IsAcknowledgedCount = IsAcknowledgedCount;
                    tree.IsMemoryCount = IsMemoryCount;
                    tree.IsOkCount = IsOkCount;
                }
            }
            if (item is Data.AlarmTreeFolder)
            {
                View.AlarmTreeFolder folder = RALROVO.DataModel.WrapperViews.ViewsManager.CurrentManager.GetNamedViewFor("view", item as Data.AlarmTreeFolder) as View.AlarmTreeFolder;
                if (folder != null)
                {
                    folder.IsActiveCount = IsActiveCount;
                    folder.IsAcknowledgedCount = IsAcknowledgedCount;
                    folder.IsMemoryCount = IsMemoryCount;
                    folder.IsOkCount = IsOkCount;
                }
            }
        }

        /// <summary>
        /// Only roots, trees and folders take part in the walk.
        /// </summary>
        public bool OnVisiting(object o)
        {
            if (o is Data.AlarmTreesRoot || o is Data.AlarmTree || o is Data.AlarmTreeFolder)
            {
                return true;
            }
            return false;
        }
    }
}
