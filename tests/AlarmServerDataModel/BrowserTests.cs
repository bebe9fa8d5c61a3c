using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RALROVO.AlarmServer.ApplicationModel;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.ServerAccess;
using RALROVO.AlarmServer.Shared;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Core.Access.Server;
using RALROVO.Core.Collections.Tree;
using Xunit;
using AlarmServerConfiguration = RALROVO.AlarmServer.DataModel.Core.AlarmServerConfiguration;

namespace RALROVO.Tests.AlarmServerDataModel
{
    /// <summary>
    /// The Browser connected to the alarm server stand-in: live states, acknowledge and reset, and history queries.
    /// Data.AlarmServerConfiguration and Data.HistoryQuery need WPF's dispatcher, so the tests join the points,
    /// the updater and the history points as those classes do.
    /// </summary>
    [Collection(AlarmServers.AlarmPointsCollection)]
    public class BrowserTests : IDisposable
    {
        private readonly string m_Address = AlarmServers.NewAddress("AlarmServer");
        private readonly AlarmTreeFolder m_Hall;
        private readonly AlarmPointsUpdater m_Updater;
        private readonly Dictionary<string, AlarmPoint> m_AlarmPoints = new Dictionary<string, AlarmPoint>();

        /// <summary>
        /// Connects as the Browser's ConnectToServer does: downloads the configuration that the Editor uploaded,
        /// then builds the updater and the activated points on it.
        /// </summary>
        public BrowserTests()
        {
            AlarmServers.Upload(m_Address, ConfigurationTests.EditPlant(m_Address, out m_Hall).GetAlarmServerConfiguration());
            AlarmServerConfigurationDownloadWorker download = new AlarmServerConfigurationDownloadWorker(AlarmServers.Connect(m_Address));
            AlarmServers.RunToEnd(download);
            AlarmServerConfiguration configuration = new AlarmServerConfiguration();
            configuration.UpdateFromAlarmServerConfiguration(download.Data);
            configuration.AlarmServerIdentity = new ServerIdentity(m_Address, "operator", new PasswordEntry(PasswordEncoding.PlainText, "secret"));

            m_Updater = new AlarmPointsUpdater(configuration.AlarmServerIdentity);
            m_Updater.RefreshPeriod = 20;
            foreach (RALROVO.AlarmServer.Shared.Definition.AlarmPoint definition in configuration.AlarmPoints.Values)
            {
                AlarmPoint alarmPoint = new AlarmPoint(definition, m_Updater);
                alarmPoint.Activate();
                m_AlarmPoints.Add(alarmPoint.Id, alarmPoint);
            }
        }

        public void Dispose()
        {
            m_Updater.Dispose();
        }

        /// <summary>
        /// Queues a record for the updater to send, as Data.AlarmServerConfiguration.SetAlarmChange does.
        /// </summary>
        private void SetAlarmChange(AlarmRecord alarmRecord)
        {
            lock (((ICollection)m_Updater.SetRecordsQueue).SyncRoot)
            {
                m_Updater.SetRecordsQueue.Add(alarmRecord);
            }
        }

        [Fact]
        public void LiveStatesAreAcknowledgedAndResetThroughTheUpdater()
        {
            AlarmPoint pump = m_AlarmPoints["P1"];
            AlarmPoint valve = m_AlarmPoints["P2"];
            m_Updater.Start();
            AlarmServers.WaitUntil(() => m_Updater.ConnectionState.IsConnected);
            Assert.Equal("Updating", m_Updater.ConnectionState.Message);

            // A device reports the pump active again; the Browser sees it on its next poll.
            DateTime now = DateTime.UtcNow;
            AlarmServers.Connect(m_Address).SetAlarmChange(AlarmServers.Record("P1", State.Active, now));
            AlarmServers.WaitUntil(() => pump.ClientChangeTime == now);
            Assert.True(pump.GenericState.IsActive && !pump.GenericState.IsAcknowledged);

            // Acknowledge and reset as AcknowledgeAlarmPoint and ResetAlarmPoint build them, where the record allows.
            AlarmRecord acknowledge = pump.GetAlarmRecord();
            Assert.True(acknowledge.MakesSenseToBeAcknowledged());
            Assert.False(acknowledge.MakesSenseToBeReset());
            acknowledge.GenericState = State.Active;
            acknowledge.Command = AlarmCommand.Acknowledge;
            SetAlarmChange(acknowledge);
            AlarmRecord reset = valve.GetAlarmRecord();
            Assert.False(reset.MakesSenseToBeAcknowledged());
            Assert.True(reset.MakesSenseToBeReset());
            reset.Command = AlarmCommand.Reset;
            SetAlarmChange(reset);

            AlarmServers.WaitUntil(() => pump.GenericState.IsAcknowledged && valve.GenericState.IsOk);
            Assert.True(pump.GenericState.IsActive);
            Assert.Equal("operator", pump.User);
            Assert.False(pump.GetAlarmRecord().MakesSenseToBeAcknowledged());
            Assert.False(valve.GetAlarmRecord().MakesSenseToBeReset());

            // The Editor then sets the acknowledged pump OK, as SetAlarmPointState builds the record from the point's.
            AlarmRecord setOk = pump.GetAlarmRecord();
            setOk.GenericState = State.None;
            setOk.ChangeMethod = "AlarmEditor";
            SetAlarmChange(setOk);
            AlarmServers.WaitUntil(() => pump.GenericState.IsOk);
        }

        [Fact]
        public void UpdaterStopsAndReportsTheErrorWhenTheServerFails()
        {
            m_Updater.Start();
            AlarmServers.WaitUntil(() => m_Updater.ConnectionState.IsConnected);
            // The server no longer knows the point the first record is for; the record queued after it stays queued.
            AlarmRecord next = AlarmServers.Record("P1", State.Active, DateTime.UtcNow);
            lock (((ICollection)m_Updater.SetRecordsQueue).SyncRoot)
            {
                m_Updater.SetRecordsQueue.Add(AlarmServers.Record("P9", State.Active, DateTime.UtcNow));
                m_Updater.SetRecordsQueue.Add(next);
            }
            AlarmServers.WaitUntil(() => !m_Updater.IsActive);
            Assert.False(m_Updater.ConnectionState.IsConnected);
            Assert.Equal("Disconnected", m_Updater.ConnectionState.Message);
            Assert.Same(next, Assert.Single(m_Updater.SetRecordsQueue));

            // The next start sends that record, then fails on metadata for a tree the server does not have.
            SetMetadataItemCouple following = new SetMetadataItemCouple(new PathDefinition("no tree", "Hall"), new List<MetadataItem>());
            lock (((ICollection)m_Updater.SetMetadataQueue).SyncRoot)
            {
                m_Updater.SetMetadataQueue.Add(new SetMetadataItemCouple(new PathDefinition("no tree", "Hall"), new List<MetadataItem>()));
                m_Updater.SetMetadataQueue.Add(following);
            }
            m_Updater.Start();
            AlarmServers.WaitUntil(() => !m_Updater.IsActive);
            Assert.Empty(m_Updater.SetRecordsQueue);
            Assert.Same(following, Assert.Single(m_Updater.SetMetadataQueue));
        }

        [Fact]
        public void HistoryOfAFolderIsGroupedIntoAlarmSequences()
        {
            AlarmPoint pump = m_AlarmPoints["P1"];
            AlarmServerClient device = AlarmServers.Connect(m_Address);
            DateTime raised = DateTime.UtcNow.AddMinutes(-30);
            foreach (AlarmRecord record in new[] { AlarmServers.Record("P1", State.Active, raised), AlarmServers.Record("P1", State.Active | State.Acknowledged, raised.AddMinutes(1)),
                AlarmServers.Record("P1", State.None, raised.AddMinutes(2)), AlarmServers.Record("P1", State.Active, raised.AddMinutes(3)) })
            {
                device.SetAlarmChange(record);
            }

            // The Browser's history query on the folder Hall, as Data.History.AddHistoryQuery asks for it.
            AlarmTreeItem pumpItem = new AlarmTreeItem(pump);
            m_Hall.AddChild(pumpItem);
            AlarmPointsPackage package = Assert.Single(AlarmTreeHelpers.GetAlarmPointPackages(new[] { m_Hall }));
            Assert.True(package.HasPathAndId);
            Assert.Equal("T1", package.TreeId);
            Assert.Equal("/Hall", package.Path);
            Assert.Contains(pump, package.AlarmPoints);
            HistoryAlarmPoint pumpHistory = new HistoryAlarmPoint(pump, m_Updater);
            m_Updater.Start();
            m_Updater.GetHistory(package.TreeId, package.Path, raised, DateTime.UtcNow);
            AlarmServers.WaitUntil(() => pumpHistory.RecordsHistory.Count == 4);

            // The query's grouping, fed as HistoryQuery.DoUpdate feeds it, twice: records already grouped change nothing.
            AlarmSequenceGrouping grouping = new AlarmSequenceGrouping();
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (AlarmRecord record in pumpHistory.RecordsHistory.ToList())
                {
                    grouping.TryAddAlarmPoint(new AlarmPoint(pump, record));
                }
            }
            List<AlarmSequence> sequences = grouping.AlarmSequencesDictionary["P1"];
            Assert.Equal(2, sequences.Count);
            Assert.Equal(new[] { 3, 1 }, sequences.Select(sequence => sequence.AlarmPointsHistory.Count()));
            Assert.Equal(raised, sequences[0].RiseDateTime);
            Assert.True(sequences[0].LastAlarmPoint.GenericState.IsOk);
            Assert.Equal("/Hall/Pump", sequences[0].FullName);
            Assert.Same(sequences[1], sequences[1].LastAlarmPoint.AlarmSequence);
        }

        [Fact]
        public void AlarmStatesSortByUrgency()
        {
            State[] mostUrgentFirst = { State.Active, State.Active | State.Memory, State.Active | State.Acknowledged | State.Memory, State.Memory,
                State.Acknowledged, State.Ok, State.Unknown };
            AlarmState[] sorted = mostUrgentFirst.Reverse().Select(AlarmState.GetWrapper).OrderByDescending(state => state).ToArray();
            Assert.Equal(mostUrgentFirst, sorted.Select(state => state.Value));
            Assert.Same(AlarmState.GetWrapper(State.Ok), AlarmState.GetWrapper(State.Ok));
        }
    }
}
