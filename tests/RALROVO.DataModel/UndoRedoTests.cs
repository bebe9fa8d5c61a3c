using System.Linq;
using RALROVO.Core.UndoRedo;
using RALROVO.DataModel;
using RALROVO.DataModel.UndoRedo;
using Xunit;

namespace RALROVO.Tests.DataModel
{
    /// <summary>
    /// Undo and redo of tree edits, recorded through the data models' context the way the alarm
    /// server editor's configuration records them.
    /// </summary>
    public class UndoRedoTests
    {
        /// <summary>
        /// Context shaped like the editor's configuration: counts changes and leaves the undo
        /// manager alone while it replays.
        /// </summary>
        private class Context : IDataModelContext
        {
            private readonly UndoManager m_UndoManager = new UndoManager();
            public int Changes;
            public UndoManager UndoManager { get { return m_UndoManager; } }
            public void PushTransaction() { m_UndoManager.PushTransaction(); }
            public void PopTransaction() { m_UndoManager.PopTransaction(); }
            public long TransactionId { get { return Changes; } }
            public bool CanChangeUndoManager { get { return !m_UndoManager.PerformingUndoRedo; } }
            public void OnDataModelChange(IDataModel obj, long changeId) { Changes++; }
        }

        [Undoable]
        private class Root : TreeDataModel
        {
            public Root() { NodeType = TreeNodeType.Root; Name = "\\"; }
        }

        [Undoable]
        private class Folder : TreeDataModel
        {
            public Folder(string name) { NodeType = TreeNodeType.Folder; Name = name; }
        }

        /// <summary>
        /// Not marked [Undoable]: its changes reach the context but are not recorded.
        /// </summary>
        private class Leaf : TreeDataModel
        {
            public Leaf(string name) { NodeType = TreeNodeType.Leaf; Name = name; }
        }

        [Fact]
        public void RenameAndMoveUndoAndRedoStepByStep()
        {
            Context context = new Context();
            Root root = new Root { Context = context };
            Folder a = new Folder("a");
            Folder b = new Folder("b");
            root.AddChild(a);
            a.Name = "renamed";
            // A move in nested transactions is one step.
            context.PushTransaction();
            root.RemoveChild(a);
            context.PushTransaction();
            root.AddChild(b);
            b.AddChild(a);
            context.PopTransaction();
            context.PopTransaction();
            Assert.Same(b, a.ParentNode);

            context.UndoManager.Undo();
            Assert.Equal(new[] { a }, root.ChildNodes);
            Assert.Same(root, a.ParentNode);
            Assert.Null(b.ParentNode);
            Assert.Equal(0, b.SuccessorsCount);
            Assert.Equal("renamed", a.Name);

            context.UndoManager.Undo();
            Assert.Equal("a", a.Name);
            context.UndoManager.Undo();
            Assert.Empty(root.ChildNodes);
            Assert.Null(a.ParentNode);
            Assert.False(context.UndoManager.CanUndo());

            context.UndoManager.Redo();
            context.UndoManager.Redo();
            Assert.Equal("renamed", a.Name);
            context.UndoManager.Redo();
            Assert.Equal(new[] { b }, root.Successors.ToArray());
            Assert.Same(b, a.ParentNode);
            Assert.False(context.UndoManager.CanRedo());
        }

        [Fact]
        public void OnlyEditsOfUndoableModelsInAContextAreRecorded()
        {
            Context context = new Context();
            Root root = new Root { Context = context };
            Leaf leaf = new Leaf("x");
            Folder detached = new Folder("d");
            detached.Name = "no context";
            Assert.Equal(0, context.Changes);

            root.AddChild(leaf);
            leaf.Name = "y";
            Assert.Equal(2, context.Changes);
            Assert.True(leaf.CheckIsUndoRedoPossible());
            // An empty transaction adds no step.
            context.PushTransaction();
            context.PopTransaction();

            context.UndoManager.Undo();
            Assert.Equal("y", leaf.Name);
            Assert.Null(leaf.ParentNode);
            Assert.False(leaf.CheckIsUndoRedoPossible());
            Assert.False(context.UndoManager.CanUndo());

            // A new edit drops what could be redone.
            root.AddChild(new Folder("z"));
            Assert.False(context.UndoManager.CanRedo());

            // Clearing removes the children one by one, so it undoes as well.
            root.AddChild(detached);
            root.ClearSuccessors();
            Assert.Null(detached.ParentNode);
            context.UndoManager.Undo();
            context.UndoManager.Undo();
            Assert.Equal(new[] { "z", "no context" }, root.ChildNodes.Select(n => n.Name));
            Assert.Same(root, detached.ParentNode);
        }
    }
}
