using System;
using RALROVO.AlarmServer.Shared;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.DataModel.VisitorPattern;
using RALROVO.DataModel.WrapperViews;
using Xunit;
using Data = RALROVO.AlarmServer.DataModel.Data;
using View = RALROVO.AlarmServer.DataModel.View;

namespace RALROVO.Tests.AlarmServerView
{
    /// <summary>
    /// What the alarm tree views show beside each root, tree and folder: the points under it, the
    /// points in each state and the most urgent point. The view model's timers run the visitors over
    /// the data tree (the timers themselves need the WPF dispatcher); the results land on the views
    /// that ViewsManager keeps for the data nodes.
    /// </summary>
    [Collection(AlarmServerDataModel.AlarmServers.AlarmPointsCollection)]
    public class AlarmTreeSummaryTests
    {
        private readonly Data.AlarmTreesRoot m_Root = new Data.AlarmTreesRoot(null);
        private readonly Data.AlarmTree m_Tree = new Data.AlarmTree("T1", "Plant", false, null);
        private readonly Data.AlarmTreeFolder m_Folder = new Data.AlarmTreeFolder("Pumps", null);
        private readonly Data.AlarmPoint m_EarlierActive = Point("earlier active", State.Active, 9);
        private readonly Data.AlarmPoint m_Acknowledged = Point("acknowledged", State.Acknowledged, 12);
        private readonly Data.AlarmPoint m_LaterActive = Point("later active", State.Active | State.Acknowledged, 10);
        private readonly Data.AlarmPoint m_Memory = Point("memory", State.Memory, 13);

        /// <summary>
        /// The root holds the tree, which holds the folder and two points; the folder holds two
        /// points. The views are registered as View.AlarmServerConfiguration registers them.
        /// </summary>
        public AlarmTreeSummaryTests()
        {
            ViewsManager.CurrentManager.AddNamedViewFor("view", typeof(Data.AlarmTreeFolder), typeof(View.AlarmTreeFolder), true);
            ViewsManager.CurrentManager.AddNamedViewFor("view", typeof(Data.AlarmTree), typeof(View.AlarmTree), true);
            ViewsManager.CurrentManager.AddNamedViewFor("view", typeof(Data.AlarmTreesRoot), typeof(View.AlarmTreesRoot), true);
            m_Folder.AddChild(new Data.AlarmTreeItem(m_EarlierActive));
            m_Folder.AddChild(new Data.AlarmTreeItem(m_Acknowledged));
            m_Tree.AddChild(m_Folder);
            m_Tree.AddChild(new Data.AlarmTreeItem(m_LaterActive));
            m_Tree.AddChild(new Data.AlarmTreeItem(m_Memory));
            m_Root.AddChild(m_Tree);
        }

        private static Data.AlarmPoint Point(string name, State state, int hour)
        {
            AlarmRecord record = new AlarmRecord();
            record.GenericState = state;
            record.ClientChangeTime = new DateTime(2025, 3, 1, hour, 0, 0, DateTimeKind.Utc);
            return new Data.AlarmPoint(name, record);
        }

        private static T ViewOf<T>(object data)
        {
            return (T)ViewsManager.CurrentManager.GetNamedViewFor("view", data);
        }

        [Fact]
        public void PointsAndStatesAreSummedUpTheTree()
        {
            new InterruptibleTraverser(new View.AlarmPointsCounterVisitor()).RunVisitorOn(m_Root);
            new InterruptibleTraverser(new View.GenericStateCounterVisitor()).RunVisitorOn(m_Root);

            View.AlarmTreeFolder folder = ViewOf<View.AlarmTreeFolder>(m_Folder);
            Assert.Equal(2, folder.AlarmPointsCount);
            Assert.Equal(new[] { 1, 1, 0 }, new[] { folder.IsActiveCount, folder.IsAcknowledgedCount, folder.IsMemoryCount });
            View.AlarmTree tree = ViewOf<View.AlarmTree>(m_Tree);
            Assert.Equal(4, tree.AlarmPointsCount);
            Assert.Equal(new[] { 2, 2, 1 }, new[] { tree.IsActiveCount, tree.IsAcknowledgedCount, tree.IsMemoryCount });
            View.AlarmTreesRoot root = ViewOf<View.AlarmTreesRoot>(m_Root);
            Assert.Equal(4, root.AlarmPointsCount);
            Assert.Equal(2, root.IsActiveCount);
        }

        /// <summary>
        /// An active point outranks a later acknowledged or memory one, and of two active points the
        /// later one is shown.
        /// </summary>
        [Fact]
        public void TheMostUrgentPointIsShownOnEachNode()
        {
            new InterruptibleTraverser(new View.LastAlarmVisitor()).RunVisitorOn(m_Root);

            Assert.Same(m_EarlierActive, ViewOf<View.AlarmTreeFolder>(m_Folder).LastAlarmPoint);
            Assert.Same(m_LaterActive, ViewOf<View.AlarmTree>(m_Tree).LastAlarmPoint);
            Assert.Same(m_LaterActive, ViewOf<View.AlarmTreesRoot>(m_Root).LastAlarmPoint);
        }
    }
}
