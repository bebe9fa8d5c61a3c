/*
 * Visitor that chooses one representative alarm point for each root, tree and folder view and
 * stores it in LastAlarmPoint. Points are ranked by state first: active, then acknowledged, then
 * memory, then unknown, then ok. Within the same state the later ClientChangeTime wins. For each
 * visited node it folds over the direct children: item children give their own alarm point, while
 * folder and tree children give the value already stored on their views. Correct results therefore
 * depend on children being visited before their parent.
 */
using System;
using RALROVO.Core.VisitorPattern;
using RALROVO.AlarmServer.DataModel.Data;

namespace RALROVO.AlarmServer.DataModel.View
{
    public class LastAlarmVisitor : IVisitor
    {
        public void OnVisited(object o)
        {
            RALROVO.DataModel.TreeDataModel item = o as RALROVO.DataModel.TreeDataModel;
            // Stays null when no child supplies a point, and null is then written to the view.
            AlarmPoint lastAlarmPoint = null;

            foreach (Object child in item.Successors)
            {
                if (child is Data.AlarmTreeItem)
                {
                    Data.AlarmTreeItem treeItem = child as Data.AlarmTreeItem;
                    lastAlarmPoint = GetLastAlarmPoint(lastAlarmPoint, treeItem.AlarmPoint);
                }
                if (child is Data.AlarmTreeFolder)
                {
                    Data.AlarmTreeFolder folder = child as Data.AlarmTreeFolder;
                    // Child folders and trees are looked up by the view name "view" in the current
                    // views manager, the same lookup used for the visited node below.
                    View.AlarmTreeFolder folderView = RALROVO.DataModel.WrapperViews.ViewsManager.CurrentManager.GetNamedViewFor("view", folder) as View.AlarmTreeFolder;
                    lastAlarmPoint = GetLastAlarmPoint(lastAlarmPoint, folderView.LastAlarmPoint);
                }
                if (child is Data.AlarmTree)
                {
                    Data.AlarmTree tree = child as Data.AlarmTree;
                    View.AlarmTree treeView = RALROVO.DataModel.WrapperViews.ViewsManager.CurrentManager.GetNamedViewFor("view", tree) as View.AlarmTree;
                    lastAlarmPoint = GetLastAlarmPoint(lastAlarmPoint, treeView.LastAlarmPoint);
                }
            }

            // Only one of these three branches can match a given node, and it stores the chosen
            // point on that node's view.
            if (item is Data.AlarmTreesRoot)
            {
                View.AlarmTreesRoot root = RALROVO.DataModel.WrapperViews.ViewsManager.CurrentManager.GetNamedViewFor("view", item as Data.AlarmTreesRoot) as View.AlarmTreesRoot;
                root.LastAlarmPoint = lastAlarmPoint;
            }
            if (item is Data.AlarmTree)
            {
                View.AlarmTree tree = RALROVO.DataModel.WrapperViews.ViewsManager.CurrentManager.GetNamedViewFor("view", item as Data.AlarmTree) as View.AlarmTree;
                tree.LastAlarmPoint = lastAlarmPoint;
            }
            if (item is Data.AlarmTreeFolder)
            {
                View.AlarmTreeFolder folder = RALROVO.DataModel.WrapperViews.ViewsManager.CurrentManager.GetNamedViewFor("view", item as Data.AlarmTreeFolder) as View.AlarmTreeFolder;
                folder.LastAlarmPoint = lastAlarmPoint;
            }

        }

        /// <summary>
        /// Returning true only for root, tree and folder limits the visit to container nodes; items
        /// are read through their parent.
        /// </summary>
        public bool OnVisiting(object o)
        {
            if (o is Data.AlarmTreesRoot || o is Data.AlarmTree || o is Data.AlarmTreeFolder)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns whichever of the two points ranks higher, keeping the current one on a tie. A
        /// null on either side yields the other point, so the fold can start from null. The state
        /// checks run in sequence, and the first one whose condition holds decides. Example: a
        /// current point that is only ok at 10:00 and a new point that is only memory at 09:00
        /// reach the ok block, where the new point's memory state wins regardless of time.
        /// </summary>
        private AlarmPoint GetLastAlarmPoint(AlarmPoint currentAlarmPoint, AlarmPoint newAlarmPoint)
        {
            if (currentAlarmPoint == null)
            {
                return newAlarmPoint;
            }
            if (newAlarmPoint == null)
            {
                return currentAlarmPoint;
            }
            // highest priority --> active
            if (currentAlarmPoint.GenericState.IsActive && newAlarmPoint.GenericState.IsActive &&
               currentAlarmPoint.ClientChangeTime < newAlarmPoint.ClientChangeTime)
            {
                return newAlarmPoint;
            }

            // acknowledged second priority
            if (currentAlarmPoint.GenericState.IsAcknowledged)
            {
                if (newAlarmPoint.GenericState.IsActive)
                {
                    return newAlarmPoint;
                }
                if (newAlarmPoint.GenericState.IsAcknowledged &&
                  currentAlarmPoint.ClientChangeTime < newAlarmPoint.ClientChangeTime)
                {
                    return newAlarmPoint;
                }
            }

            // memory third priority
            if (currentAlarmPoint.GenericState.IsMemory)
            {
                if (newAlarmPoint.GenericState.IsActive || newAlarmPoint.GenericState.IsAcknowledged)
                {
                    return newAlarmPoint;
                }
                if (newAlarmPoint.GenericState.IsMemory && 
                   currentAlarmPoint.ClientChangeTime < newAlarmPoint.ClientChangeTime)
                {
                    return newAlarmPoint;
                }
            }

            // unkown fourth priority
            if (currentAlarmPoint.GenericState.IsUnknown)
            {
                if (newAlarmPoint.GenericState.IsActive || newAlarmPoint.GenericState.IsAcknowledged|| 
                    newAlarmPoint.GenericState.IsMemory)
                {
                    return newAlarmPoint;
                }
                if (newAlarmPoint.GenericState.IsUnknown && 
                    currentAlarmPoint.ClientChangeTime < newAlarmPoint.ClientChangeTime)
                {
                    return newAlarmPoint;
                }
            }

            // ok lowest priority
            if (currentAlarmPoint.GenericState.IsOk)
            {
                if (newAlarmPoint.GenericState.IsActive || newAlarmPoint.GenericState.IsAcknowledged || 
                    newAlarmPoint.GenericState.IsUnknown || newAlarmPoint.GenericState.IsMemory)
                {
                    return newAlarmPoint;
                }
                if (newAlarmPoint.GenericState.IsOk && 
                    currentAlarmPoint.ClientChangeTime < newAlarmPoint.ClientChangeTime)
                {
                    return newAlarmPoint;
                }
            }

            return currentAlarmPoint;
        }
    }
}
