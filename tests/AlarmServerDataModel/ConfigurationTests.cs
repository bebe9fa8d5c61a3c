/*
 * Builds one Editor plant model and checks that it survives two round trips: an upload to an alarm
 * server at a fresh address followed by a download, and a save to an Editor document file followed
 * by a load. EditPlant makes the model and AssertPlant checks it, so both round trips are held to
 * the same expectations; BrowserTests also uses EditPlant to seed its server. A third test checks
 * that a download from a server that cannot start finishes with an error status instead of
 * throwing.
 */
using System;
using System.IO;
using System.Linq;
using RALROVO.AlarmServer.ApplicationModel;
using RALROVO.AlarmServer.DataModel.Core;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.ApplicationModel;
using RALROVO.Core.Access.Control;
using RALROVO.Core.Access.Server;
using RALROVO.Core.Access.Tree;
using RALROVO.Core.Collections.Tree;
using RALROVO.JalmeDor.Domain.Shared.RemoteAccess;
using Xunit;
using AlarmServerConfiguration = RALROVO.AlarmServer.DataModel.Core.AlarmServerConfiguration;
using DomainServerConfiguration = RALROVO.AlarmServer.DataModel.Core.DomainServerConfiguration;

namespace RALROVO.Tests.AlarmServerDataModel
{
    /// <summary>
    /// The Editor's configuration as it goes to and comes from the alarm server stand-in, and as it is kept in the
    /// Editor's document.
    /// </summary>
    [Collection(AlarmServers.AlarmPointsCollection)]
    public class ConfigurationTests
    {
        /// <summary>
        /// A fixed UTC time keeps the records built below identical on every run.
        /// </summary>
        private static readonly DateTime s_Time = new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The Editor's model of a plant (the tree Plant, whose folder Hall holds the pump, with the valve beside
        /// it), as Data.AlarmServerConfiguration.GetAlarmServerConfiguration turns it into the configuration it
        /// uploads and saves; that class itself needs WPF's dispatcher.
        /// </summary>
        internal static AlarmServerConfiguration EditPlant(string address, out AlarmTreeFolder hall)
        {
            // The pump is P1 and starts active, and the valve is P2, in memory and acknowledged;
            // AssertPlant checks these ids and the valve's state, and BrowserTests looks the
            // points up by these ids.
            AlarmPoint pump = new AlarmPoint("Pump", AlarmServers.Record("P1", State.Active, s_Time));
            // The valve is built from a definition so that its metadata can be set on the
            // definition the data-model point is made from; AssertPlant reads that key back.
            RALROVO.AlarmServer.Shared.Definition.AlarmPoint valveDefinition =
                new RALROVO.AlarmServer.Shared.Definition.AlarmPoint("Valve", AlarmServers.Record("P2", State.Memory | State.Acknowledged, s_Time));
            valveDefinition.Metadata.Set(new MetadataItem("msg.blockAlarm.block", "true"));
            // No updater is passed, because this point only serves as a source for GetAlarmPoint
            // below.
            AlarmPoint valve = new AlarmPoint(valveDefinition, null);

            // The id, the name and the third argument come back after the round trip as Id, Name
            // and DefinesRights.
            AlarmTree plant = new AlarmTree("T1", "Plant", true, null);
            hall = new AlarmTreeFolder("Hall", null);
            // The folder gets one group permission, so both round trips must also carry permission
            // assignments; only the owner's name is checked.
            hall.PermissionAssignments.Add(new PermissionAssignment(new PermissionOwner(PermissionOwnerType.Group, "operators"), new Permissions()));
            // The order of these AddChild calls decides the order of the root nodes: Hall comes
            // first and the valve's item second, and AssertPlant reads them by index.
            plant.AddChild(hall);
            hall.AddChild(new AlarmTreeItem(pump));
            plant.AddChild(new AlarmTreeItem(valve));

            AlarmServerConfiguration configuration = new AlarmServerConfiguration();
            // The alarm server identity takes the caller's address; the domain server identity is
            // fixed, and only its address is checked later.
            configuration.AlarmServerIdentity = new ServerIdentity(address, "editor", new PasswordEntry(PasswordEncoding.PlainText, "secret"));
            configuration.DomainServerIdentity = new ServerIdentity("net.tcp://localhost:8501/Domain", "admin", new PasswordEntry(PasswordEncoding.PlainText, "admin"));
            foreach (AlarmPoint alarmPoint in new[] { pump, valve })
            {
                // Points are keyed by their definition's id, so the dictionary holds P1 and P2.
                RALROVO.AlarmServer.Shared.Definition.AlarmPoint definition = alarmPoint.GetAlarmPoint();
                configuration.AlarmPoints.Add(definition.Id, definition);
            }
            // GetAlarmTree turns the data-model tree into the form that is stored, which
            // AssertPlant expects back as AlarmTreeSerializable.
            configuration.AlarmTrees.Add(plant.GetAlarmTree());
            return configuration;
        }

        /// <summary>
        /// The plant's points, tree, folder, permissions and metadata as EditPlant made them.
        /// </summary>
        private static void AssertPlant(AlarmServerConfiguration configuration)
        {
            // The keys are sorted before the comparison, so dictionary order does not matter.
            Assert.Equal(new[] { "P1", "P2" }, configuration.AlarmPoints.Keys.OrderBy(id => id));
            Assert.Equal("Pump", configuration.AlarmPoints["P1"].Name);
            Assert.Equal(State.Memory | State.Acknowledged, configuration.AlarmPoints["P2"].CurrentRecord.GenericState);
            Assert.Equal("true", configuration.AlarmPoints["P2"].Metadata.MetadataList.Single(item => item.Key == "msg.blockAlarm.block").Value);
            Assert.Equal("net.tcp://localhost:8501/Domain", configuration.DomainServerIdentity.Uri);

            // Assert.Single fails when there is more than one tree and otherwise returns that tree
            // for the checks below.
            PermissionItemTree<AlarmPointTreeItem> plant = Assert.Single(configuration.AlarmTrees);
            Assert.IsType<AlarmTreeSerializable>(plant);
            Assert.Equal(new object[] { "T1", "Plant", true }, new object[] { plant.Id, plant.Name, plant.DefinesRights });
            TreeNode<AlarmPointTreeItem> hall = plant.RootNodes[0];
            Assert.True(hall.Item.IsFolder);
            // The folder's path is its bare name, without a leading separator.
            Assert.Equal("Hall", hall.Item.Path);
            Assert.Equal("operators", Assert.Single(hall.Item.PermissionAssignments).PermissionOwner.Name);
            Assert.Equal("P1", Assert.Single(hall.SubNodes).Item.AlarmPoint.Id);
            Assert.Equal("P2", plant.RootNodes[1].Item.AlarmPoint.Id);
        }

        [Fact]
        public void ConfigurationUploadedByTheEditorIsDownloadedFromTheAlarmServer()
        {
            string address = AlarmServers.NewAddress("AlarmServer");
            AlarmTreeFolder hall;
            // The upload takes the serializable configuration from GetAlarmServerConfiguration,
            // not the data-model object, and the folder returned through out is not used here.
            AlarmServers.Upload(address, EditPlant(address, out hall).GetAlarmServerConfiguration());

            AlarmServerConfigurationDownloadWorker download = new AlarmServerConfigurationDownloadWorker(AlarmServers.Connect(address));
            AlarmServers.RunToEnd(download);
            Assert.Equal(WorkItemStatus.Finished, download.WorkStatus);
            AlarmServerConfiguration downloaded = new AlarmServerConfiguration();
            // The downloaded Data fills a fresh data-model configuration, so AssertPlant compares
            // the same kind of object that EditPlant built.
            downloaded.UpdateFromAlarmServerConfiguration(download.Data);
            AssertPlant(downloaded);
        }

        [Fact]
        public void DownloadFromAServerThatCannotBeReachedEndsWithAnError()
        {
            // The stand-in cannot create its folder under a file, as a real client cannot reach a dead server.
            string address = AlarmServers.NewAddress("AlarmServer");
            string serverFolder = AlarmServers.GetServerFolder(address);
            // The parent folder is created first because File.WriteAllText does not create missing
            // folders.
            Directory.CreateDirectory(Path.GetDirectoryName(serverFolder));
            File.WriteAllText(serverFolder, string.Empty);

            AlarmServerConfigurationDownloadWorker download = new AlarmServerConfigurationDownloadWorker(AlarmServers.Connect(address));
            AlarmServers.RunToEnd(download);
            // The failure is reported through WorkStatus, Error and the state description, with
            // nothing thrown out of RunToEnd.
            Assert.Equal(WorkItemStatus.FinishedWithError, download.WorkStatus);
            Assert.NotNull(download.Error);
            Assert.Equal("An error occurred during the download", download.WorkItemStateDescription);
        }

        [Fact]
        public void EditorDocumentIsSavedAndOpened()
        {
            // The first user's id is kept so that group membership can be checked by id after
            // loading.
            Guid alice = Guid.NewGuid();
            DomainServerConfiguration domain = new DomainServerConfiguration();
            domain.ServerIdentity = new ServerIdentity("net.tcp://localhost:8501/Domain", "admin", new PasswordEntry(PasswordEncoding.PlainText, "admin"));
            domain.Users.Add(new UserInfo(alice, "alice", "a1", "+420 1", string.Empty, "alice@example.org", string.Empty, string.Empty, string.Empty, "operator"));
            domain.Users.Add(new UserInfo(Guid.NewGuid(), "bob", "b1", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty));
            // The group takes only the first user, so after loading it must hold exactly that one
            // member.
            domain.Groups.Add(new GroupInfo(Guid.NewGuid(), "operators", "shift", domain.Users.Take(1).ToList()));

            AlarmTreeFolder hall;
            AlarmServerEditorConfiguration document = new AlarmServerEditorConfiguration();
            // The domain configuration passes through the data-model wrapper and back to its
            // serializable form before it goes into the document.
            document.DomainServerConfiguration = new RALROVO.AlarmServer.DataModel.Data.DomainServerConfiguration(domain).GetDomainServerConfiguration();
            document.AlarmServerConfiguration = EditPlant("net.tcp://localhost:8510/AlarmServer", out hall);
            // GetTempFileName creates an empty file; Save writes into it, and the finally block
            // deletes it even when an assert fails.
            string file = Path.GetTempFileName();
            try
            {
                AlarmServerEditorConfiguration.Save(file, document);
                AlarmServerEditorConfiguration opened = AlarmServerEditorConfiguration.Load(file);

                AssertPlant(opened.AlarmServerConfiguration);
                // The document keeps the alarm server identity's user name and password text,
                // which AssertPlant does not check.
                Assert.Equal("editor", opened.AlarmServerConfiguration.AlarmServerIdentity.Name);
                Assert.Equal("secret", opened.AlarmServerConfiguration.AlarmServerIdentity.Password.Text);
                Assert.Equal(new[] { "alice", "bob" }, opened.DomainServerConfiguration.Users.Select(user => user.Name));
                // Users come back in the order they were added, so index 0 is the first user
                // created above.
                Assert.Equal("alice@example.org", opened.DomainServerConfiguration.Users[0].Email1);
                GroupInfo operators = Assert.Single(opened.DomainServerConfiguration.Groups);
                Assert.Equal(alice, Assert.Single(operators.Members).Id);
                Assert.Equal("admin", opened.DomainServerConfiguration.ServerIdentity.Name);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
