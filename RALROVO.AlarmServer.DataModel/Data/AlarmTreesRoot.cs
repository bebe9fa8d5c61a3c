/*
 * Holds the top-level alarm trees under one configuration that is fixed at construction. Paste
 * builds an AlarmTree from a permission item tree using that configuration, renames it on a name
 * clash and adds it as a child. Clear and enumeration both act on the Successors collection.
 */
namespace RALROVO.AlarmServer.DataModel.Data {
    using System;
    using System.Collections;
    using System.Windows;
    using System.Collections.Generic;

    using RALROVO.AlarmServer.DataModel.Core;
    using RALROVO.AlarmServer.DataModel.Resources;
    using RALROVO.AlarmServer.Shared.Data;
    using RALROVO.Core.Access.Tree;
    using RALROVO.Core.Collections.Tree;
    using RALROVO.DataModel;
    using RALROVO.DataModel.Collections;
    using RALROVO.DataModel.UndoRedo;
    using RALROVO.Core.Persistence.Serialization;

    /// <summary>
    /// The root holding all alarm trees; it cannot be copied but accepts pasted trees.
    /// </summary>
    [Undoable]
    public class AlarmTreesRoot : TreeDataModel, ICopyPaste, IEnumerable {

        /// <summary>
        /// Handed unchanged to every pasted AlarmTree; nothing here checks it for null.
        /// </summary>
        private AlarmServerConfiguration m_AlarmServerConfiguration;
        public AlarmServerConfiguration AlarmServerConfiguration {
            get { return m_AlarmServerConfiguration; }
            private set { m_AlarmServerConfiguration = value; }
        }

        public AlarmTreesRoot(AlarmServerConfiguration alarmServerConfiguration) {
            this.NodeType = TreeNodeType.Root;
            // The root's display name is a single backslash.
            this.Name = "\\";
            m_AlarmServerConfiguration = alarmServerConfiguration;
        }

        public void Clear() {
            this.ClearSuccessors();
        }

        #region ICopyPaste Members

        public bool CanCopy() {
            return false;
        }

        /// <summary>
        /// Only whole permission item trees qualify; folder or leaf payloads, other types and null
        /// all give false.
        /// </summary>
        public bool CanPaste(IRalrovoSerializable o) {
            if (o is PermissionItemTree<AlarmPointTreeItem>) {
                return true;
            }
            return false;
        }

        public IRalrovoSerializable Copy() {
            // Callers must check CanCopy first, which always returns false, or this throws.
            throw new NotSupportedException();
        }

        public void Paste(IRalrovoSerializable o) {
            if (o is PermissionItemTree<AlarmPointTreeItem>) {
                // Objects that fail the same type test as CanPaste are silently ignored.
                var alarmTree = new AlarmTree(o as PermissionItemTree<AlarmPointTreeItem>, m_AlarmServerConfiguration);
                // Same-name siblings get a prefix, once per match found in successor order.
                foreach (NodeDataModel successor in this.Successors) {                    
                    var td = successor as TreeDataModel;
                    if (td != null) {
                        if (td.Name == alarmTree.Name) {
                            // Example: pasting "Main" beside an existing "Main" gives CopyOf +
                            // "Main"; if a later sibling already has that name, the prefix is
                            // added again.
                            alarmTree.Name = Resources.AlarmServerEditor.CopyOf + alarmTree.Name;
                        }
                    }
                }           
                this.AddChild(alarmTree);
            }
        } 
        #endregion ICopyPaste Members

        #region IEnumerable Members

        /// <summary>
        /// Explicit implementation, so it is reached only through IEnumerable and yields the
        /// Successors collection.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() {
            return this.Successors.GetEnumerator();
        }
        #endregion
    }
}
