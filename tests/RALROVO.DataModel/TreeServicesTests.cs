/*
 * Covers two tree services. The first copies TreeNode subtrees to XML text and back through
 * CopyHelper. The second uses a visitor to store leaf counts on named views of TreeDataModel
 * nodes. NodeCopy wraps a TreeNode so it serializes under its SerializationGuid. The counting test
 * registers a view type with ViewsManager, runs LeafCounter through InterruptibleTraverser, and
 * reads the results from the views. Each lookup must return the same view instance, or the stored
 * counts would be lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALROVO.Core.Collections.Tree;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.VisitorPattern;
using RALROVO.DataModel;
using RALROVO.DataModel.Helpers;
using RALROVO.DataModel.VisitorPattern;
using RALROVO.DataModel.WrapperViews;
using Xunit;

namespace RALROVO.Tests.DataModel
{
    /// <summary>
    /// What the alarm server editor does with its trees beside editing them: copy and paste of
    /// subtrees through XML text, and counting the points of each node on the nodes' views.
    /// </summary>
    public class TreeServicesTests
    {
        private const string NS = "http://dev.jalmedor.eu/SCADA";

        public class Item : IRalrovoSerializable
        {
            public string Name;
            public string DefaultName { get { return "item"; } }
            public Guid TypeId { get { return Guid.Empty; } }
            public void ReadFrom(IReader reader) { Name = reader.ReadValueAsAttribute(NS, "name", string.Empty); }
            public void WriteTo(IWriter writer) { writer.WriteValueAsAttribute(NS, "name", Name); }
        }

        /// <summary>
        /// FromXml is expected to recreate a NodeCopy without any type registration, so this Guid
        /// is what ties the pasted XML back to the class.
        /// </summary>
        [SerializationGuid("3E9B7A21-55C4-4F0E-9D1B-2A6C8E4F7B10")]
        public class NodeCopy : TreeNodeSerializable<Item>
        {
            public NodeCopy() { }
            public NodeCopy(TreeNode<Item> treeNode) : base(treeNode) { }
        }

        [Fact]
        public void CopiedSubtreesComeBackFromXml()
        {
            TreeNode<Item> folder = new TreeNode<Item>(new Item { Name = "folder" });
            folder.SubNodes.Add(new TreeNode<Item>(new Item { Name = "point" }));
            folder.SubNodes[0].SubNodes.Add(new TreeNode<Item>(new Item { Name = "deep" }));
            // Two roots go into one XML string, a three-level chain and a single leaf, so the test
            // checks both depth and several top-level items.
            string xml = CopyHelper.ToXml(new List<IRalrovoSerializable> { new NodeCopy(folder), new NodeCopy(new TreeNode<Item>(new Item { Name = "leaf" })) });

            List<IRalrovoSerializable> pasted = CopyHelper.FromXml(xml).ToList();
            TreeNode<Item> copy = Assert.IsType<NodeCopy>(pasted[0]).TreeNode;
            Assert.Equal("folder", copy.Item.Name);
            Assert.Equal("point", copy.SubNodes.Single().Item.Name);
            Assert.Equal("deep", copy.SubNodes[0].SubNodes.Single().Item.Name);
            // The pasted leaf must come back with an empty SubNodes list, not a null one.
            Assert.Empty(Assert.IsType<NodeCopy>(pasted[1]).TreeNode.SubNodes);
        }

        private class Node : TreeDataModel
        {
            /// <summary>
            /// Children are attached with AddChild in argument order, so a node's whole subtree
            /// already exists when its parent is built.
            /// </summary>
            public Node(string name, TreeNodeType type, params Node[] children)
            {
                Name = name;
                NodeType = type;
                foreach (Node child in children)
                {
                    AddChild(child);
                }
            }
        }

        private class NodeView : WrapperViewBase
        {
            public int Count;
            public string LastChange;
            public NodeView(Node node) : base(node) { }
            /// <summary>
            /// The test renames a node and expects the property name here, which shows the view
            /// hears its wrapped node's changes.
            /// </summary>
            protected override void OnWrappedItemPropertyChanged(string propertyName) { LastChange = propertyName; }
        }

        /// <summary>
        /// Counts the leaves under folders and trees on their views, like the editor's point counter.
        /// </summary>
        private class LeafCounter : IVisitor
        {
            /// <summary>
            /// Leaves and the folder named "skipped" are not entered; the test expects no count for
            /// "skipped", so OnVisited runs only for entered nodes.
            /// </summary>
            public bool OnVisiting(object o) { return !((Node)o).IsLeaf && ((Node)o).Name != "skipped"; }

            /// <summary>
            /// A node gets 1 for each leaf child plus each other child's stored count, so children
            /// must be counted first. For "t": f gives 2, skipped gives 0 because it was never
            /// counted, and p4 gives 1, for a total of 3.
            /// </summary>
            public void OnVisited(object o)
            {
                int count = 0;
                foreach (Node successor in ((Node)o).Successors)
                {
                    count += successor.IsLeaf ? 1 : View(successor).Count;
                }
                View((Node)o).Count = count;
            }
        }

        private static NodeView View(Node node)
        {
            // The view is looked up by name on every call; the test asserts the same instance
            // comes back, which is why a count written here can be read later.
            return (NodeView)ViewsManager.CurrentManager.GetNamedViewFor("counter", node);
        }

        [Fact]
        public void VisitorCountsBottomUpOnTheNodesViews()
        {
            // This registration must come before any call to View, which casts whatever the
            // manager returns to NodeView.
            ViewsManager.CurrentManager.AddNamedViewFor("counter", typeof(Node), typeof(NodeView), true);
            Node skipped = new Node("skipped", TreeNodeType.Folder, new Node("p3", TreeNodeType.Leaf));
            Node folder = new Node("f", TreeNodeType.Folder, new Node("p1", TreeNodeType.Leaf), new Node("p2", TreeNodeType.Leaf));
            Node tree = new Node("t", TreeNodeType.Tree, folder, skipped, new Node("p4", TreeNodeType.Leaf));

            // The Root node named "\\" wraps the tree; the root's own count is not asserted.
            new InterruptibleTraverser(new LeafCounter()).RunVisitorOn(new Node("\\", TreeNodeType.Root, tree));

            Assert.Equal(2, View(folder).Count);
            // "skipped" was never entered, so its view keeps Count 0 and adds nothing to the
            // tree's total.
            Assert.Equal(0, View(skipped).Count);
            Assert.Equal(3, View(tree).Count);
            Assert.Same(View(tree), View(tree));
            folder.Name = "renamed";
            Assert.Equal("Name", View(folder).LastChange);
        }
    }
}
