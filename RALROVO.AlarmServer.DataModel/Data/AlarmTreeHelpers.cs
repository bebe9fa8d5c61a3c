/*
 * Extension and static helpers that locate alarm tree nodes and gather alarm points from UI
 * selections. GetTreeIdAndPath follows parent links to build a slash-separated folder path and to
 * find the id of the owning tree. The GetAlarmPointsFrom* methods recurse from root to trees,
 * folders and items to collect the points below a node. GetAlarmPointPackages groups a selection
 * into packages: each selected folder or tree, and each tree under a selected root, becomes its
 * own package with path and tree id. Loose points and items are merged, deduplicated and added as
 * one final package with empty path and id.
 */
namespace RALROVO.AlarmServer.DataModel.Data {
    using System.Collections;
    using System.Collections.Generic;

    using RALROVO.AlarmServer.DataModel.Resources;
    using RALROVO.DataModel;

    public static class AlarmTreeHelpers {

        /// <summary>
        /// Results by node kind: root gives both values empty, and a tree gives path "/" plus its
        /// own Id. A folder or leaf gets "/"+name prepended for every folder ancestor, itself
        /// included, and takes the Id of the tree found on the way up. Example: leaf under folder
        /// "B" under folder "A" under tree T gives path "/A/B" and treeId T.Id; the leaf's own name
        /// is not included. Nodes flagged IsTree are cast to AlarmTree. A node with none of the
        /// flags set keeps both values empty.
        /// </summary>
        public static void GetTreeIdAndPath(this TreeDataModel treeDataModel, out string treeId, out string path) {

            treeId = string.Empty;
            path = string.Empty;

            // Path to root is an empty string.
            if (treeDataModel.IsRoot == true) {
                return;
            }
            // Path to tree is "/".
            if (treeDataModel.IsTree == true) {
                AlarmTree alarmTree = treeDataModel as AlarmTree;
                treeId = alarmTree.Id;
                path = "/";
                return;
            }
            if (treeDataModel.IsFolder == true) {
                TreeDataModel treeDataModelCurrent = treeDataModel;
                // Prepending as the walk moves upward puts the outermost folder first.
                while (treeDataModelCurrent != null) {
                    if (treeDataModelCurrent.IsFolder == true) {
                        path = "/" + treeDataModelCurrent.Name + path;
                    }
                    if (treeDataModelCurrent.IsTree == true) {
                        treeId = (treeDataModelCurrent as AlarmTree).Id;
                    }
                    treeDataModelCurrent = treeDataModelCurrent.ParentNode;
                }
                return;
            }
            if (treeDataModel.IsLeaf == true) {
                TreeDataModel treeDataModelCurrent = treeDataModel;
                while (treeDataModelCurrent != null) {
                    if (treeDataModelCurrent.IsFolder == true) {
                        path = "/" + treeDataModelCurrent.Name + path;
                    }
                    if (treeDataModelCurrent.IsTree == true) {
                        treeId = (treeDataModelCurrent as AlarmTree).Id;
                    }
                    treeDataModelCurrent = treeDataModelCurrent.ParentNode;
                }
                return;
            }
        }

        /// <summary>
        /// Walks from the end so that RemoveAt never shifts an index not yet visited. As a result
        /// the last occurrence of each id survives and the survivors keep their order. Example: ids
        /// [a, b, a] give index 2 recorded, index 1 recorded, index 0 removed, leaving [b, a]. The
        /// list is modified in place.
        /// </summary>
        public static void RemoveDuplicateAlarmPoints(List<AlarmPoint> alarmPoints) {
            Dictionary<string, AlarmPoint> alarmPointDictionary = new Dictionary<string, AlarmPoint>();
            for (int i = alarmPoints.Count - 1; i >= 0; i--) {
                if (alarmPointDictionary.ContainsKey(alarmPoints[i].Id) == true) {
                    alarmPoints.RemoveAt(i);
                } else {
                    alarmPointDictionary.Add(alarmPoints[i].Id, alarmPoints[i]);
                }
            }
        }

        /// <summary>
        /// Appends to the caller's list without clearing or deduplicating it. Selecting a folder
        /// and one of its items adds that point twice, so callers can follow up with
        /// RemoveDuplicateAlarmPoints. Each selected element is cast to DataModelBase by the
        /// foreach. Elements of other DataModelBase types add nothing.
        /// </summary>
        public static void GetAlarmPoints(IList selectedItems, List<AlarmPoint> alarmPoints) {
            foreach (DataModelBase dataModelBase in selectedItems) {
                if (dataModelBase is AlarmPoint) {
                    alarmPoints.Add(dataModelBase as AlarmPoint);
                }
                if (dataModelBase is AlarmTreeItem) {
                    alarmPoints.Add((dataModelBase as AlarmTreeItem).AlarmPoint);
                }
                if (dataModelBase is AlarmTreeFolder) {
                    foreach (AlarmPoint alarmPoint in (dataModelBase as AlarmTreeFolder).GetAlarmPointsFromAlarmTreeFolder()) {
                        alarmPoints.Add(alarmPoint);
                    }
                }
                if (dataModelBase is AlarmTree) {
                    foreach (AlarmPoint alarmPoint in (dataModelBase as AlarmTree).GetAlarmPointsFromAlarmTree()) {
                        alarmPoints.Add(alarmPoint);
                    }
                }
                if (dataModelBase is AlarmTreesRoot) {
                    foreach (AlarmPoint alarmPoint in (dataModelBase as AlarmTreesRoot).GetAlarmPointsFromAlarmTreesRoot()) {
                        alarmPoints.Add(alarmPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Only AlarmTree successors contribute; points come in tree order, then in each tree's
        /// depth-first order.
        /// </summary>
        public static List<AlarmPoint> GetAlarmPointsFromAlarmTreesRoot(this AlarmTreesRoot alarmTreesRoot) {
            List<AlarmPoint> alarmPoints = new List<AlarmPoint>();
            foreach (NodeDataModel nodeDataModel in alarmTreesRoot.Successors) {
                if (nodeDataModel is AlarmTree) {
                    foreach (AlarmPoint alarmPoint in (nodeDataModel as AlarmTree).GetAlarmPointsFromAlarmTree()) {
                        alarmPoints.Add(alarmPoint);
                    }
                }
            }
            return alarmPoints;
        }

        /// <summary>
        /// Collects direct AlarmTreeItem children and, recursively, everything under folder
        /// children.
        /// </summary>
        public static List<AlarmPoint> GetAlarmPointsFromAlarmTree(this AlarmTree alarmTree) {
            List<AlarmPoint> alarmPoints = new List<AlarmPoint>();
            foreach (NodeDataModel nodeDataModel in alarmTree.Successors) {
                if (nodeDataModel is AlarmTreeFolder) {
                    foreach (AlarmPoint alarmPoint in (nodeDataModel as AlarmTreeFolder).GetAlarmPointsFromAlarmTreeFolder()) {
                        alarmPoints.Add(alarmPoint);
                    }
                }
                if (nodeDataModel is AlarmTreeItem) {
                    alarmPoints.Add((nodeDataModel as AlarmTreeItem).AlarmPoint);
                }
            }
            return alarmPoints;
        }

        /// <summary>
        /// Recurses through nested folders, so an item at any folder depth is included, in
        /// depth-first order of Successors.
        /// </summary>
        public static List<AlarmPoint> GetAlarmPointsFromAlarmTreeFolder(this AlarmTreeFolder alarmTreeFolder) {
            List<AlarmPoint> alarmPoints = new List<AlarmPoint>();
            foreach (NodeDataModel nodeDataModel in alarmTreeFolder.Successors) {
                if (nodeDataModel is AlarmTreeFolder) {
                    foreach (AlarmPoint alarmPoint in (nodeDataModel as AlarmTreeFolder).GetAlarmPointsFromAlarmTreeFolder()) {
                        alarmPoints.Add(alarmPoint);
                    }
                }
                if (nodeDataModel is AlarmTreeItem) {
                    alarmPoints.Add((nodeDataModel as AlarmTreeItem).AlarmPoint);
                }
            }
            return alarmPoints;
        }

        /// <summary>
        /// Folders and trees become their own packages. Points and tree items selected directly are
        /// collected in alarmPoints and emitted together at the end.
        /// </summary>
        public static List<AlarmPointsPackage> GetAlarmPointPackages(IList selectedItems) {

            List<AlarmPointsPackage> alarmPointPackages = new List<AlarmPointsPackage>();

            List<AlarmPoint> alarmPoints = new List<AlarmPoint>();

            foreach (DataModelBase dataModelBase in selectedItems) {

                if (dataModelBase is AlarmPoint) {
                    alarmPoints.Add(dataModelBase as AlarmPoint);
                }

                if (dataModelBase is AlarmTreeItem) {
                    AlarmTreeItem alarmTreeItem = dataModelBase as AlarmTreeItem;
                    alarmPoints.Add(alarmTreeItem.AlarmPoint);
                }

                // The package carries the folder path, for example "/A/B", and the owning tree id,
                // so the points can also be addressed through the tree.
                if (dataModelBase is AlarmTreeFolder) {
                    AlarmTreeFolder alarmTreeFolder = dataModelBase as AlarmTreeFolder;
                    string treeId = string.Empty;
                    string path = string.Empty;
                    alarmTreeFolder.GetTreeIdAndPath(out treeId, out path);
                    alarmPointPackages.Add(new AlarmPointsPackage(true, path, treeId, alarmTreeFolder.GetAlarmPointsFromAlarmTreeFolder()));
                }

                if (dataModelBase is AlarmTree) {
                    AlarmTree alarmTree = dataModelBase as AlarmTree;
                    string treeId = string.Empty;
                    string path = string.Empty;
                    alarmTree.GetTreeIdAndPath(out treeId, out path);
                    alarmPointPackages.Add(new AlarmPointsPackage(true, path, treeId, alarmTree.GetAlarmPointsFromAlarmTree()));
                }

                // A selected root gets no package of its own. Each AlarmTree under it gets one
                // with path "/", and a root without trees adds nothing.
                if (dataModelBase is AlarmTreesRoot) {
                    AlarmTreesRoot alarmTreesRoot = dataModelBase as AlarmTreesRoot;
                    string treeId = string.Empty;
                    string path = string.Empty;
                    if (alarmTreesRoot.SuccessorsCount > 0) {
                        foreach (NodeDataModel nodeDataModel in alarmTreesRoot.Successors) {
                            if (nodeDataModel is AlarmTree) {
                                AlarmTree alarmTree = nodeDataModel as AlarmTree;
                                alarmTree.GetTreeIdAndPath(out treeId, out path);
                                alarmPointPackages.Add(new AlarmPointsPackage(true, path, treeId, alarmTree.GetAlarmPointsFromAlarmTree()));
                            }
                        }
                    }
                }
            }
            // Duplicates are removed only among the loose points. A point selected individually
            // and also inside a selected folder still appears in both packages.
            RemoveDuplicateAlarmPoints(alarmPoints);
            // No loose package is added when nothing loose was selected, so the returned list can
            // be empty.
            if (alarmPoints.Count > 0) {
                alarmPointPackages.Add(new AlarmPointsPackage(false, string.Empty, string.Empty, alarmPoints));
            }

            return alarmPointPackages;
        }

        /// <summary>
        /// Empty selection gives an empty string. A single tree node or alarm point gives its Name,
        /// and a single item of another type also gives an empty string. Two or more items give the
        /// Group resource string.
        /// </summary>
        public static string GetName(IList items) {
            string name = string.Empty;
            if (items.Count > 0) {
                if (items.Count == 1) {
                    if (items[0] is TreeDataModel) {
                        return (items[0] as TreeDataModel).Name;
                    }
                    if (items[0] is AlarmPoint) {
                        return (items[0] as AlarmPoint).Name;
                    }
                } else {
                    return RALROVO.AlarmServer.DataModel.Resources.AlarmTreeHelpers.Group;
                }
            }
            return name;
        }
    }
}
