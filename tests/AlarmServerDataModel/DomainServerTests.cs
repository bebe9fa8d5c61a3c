using System;
using System.IO;
using System.Linq;
using RALROVO.AlarmServer.ApplicationModel;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.ApplicationModel;
using Xunit;

namespace RALROVO.Tests.AlarmServerDataModel
{
    /// <summary>
    /// Users and groups downloaded from the domain server stand-in, as the Editor downloads them with the
    /// configuration.
    /// </summary>
    public class DomainServerTests
    {
        [Fact]
        public void UsersAndGroupsAreDownloadedFromTheDomainServer()
        {
            string address = AlarmServers.NewAddress("DomainServer");
            Guid alice = Guid.NewGuid(), bob = Guid.NewGuid(), operators = Guid.NewGuid();
            string folder = AlarmServers.GetServerFolder(address);
            // The folder and file must exist before the download starts; GetServerFolder has
            // already asserted that the folder lies inside this run's temporary folder.
            Directory.CreateDirectory(folder);
            // The group lists alice's id and a fourth new Guid that matches no user, so only alice
            // should remain a member; bob has a name only.
            File.WriteAllText(Path.Combine(folder, "domain.xml"), string.Format(
                "<domainServer xmlns=\"http://dev.jalmedor.eu/SCADA\"><users><user id=\"{0}\" name=\"alice\" password=\"a1\" email1=\"alice@example.org\"/>"
                + "<user id=\"{1}\" name=\"bob\"/></users><groups><group id=\"{2}\" name=\"operators\"><members><user id=\"{0}\"/>"
                + "<user id=\"{3}\"/></members></group></groups></domainServer>", alice, bob, operators, Guid.NewGuid()));

            DomainServerConfigurationDownloadWorker download = new DomainServerConfigurationDownloadWorker(
                new RALROVO.Dialogs.Wpf.ServerIdentity { Address = address, UserName = "admin", Password = "admin" });
            // A listener that reads the data once the download has finished gets it.
            DomainServerConfiguration dataAtFinish = null;
            download.PropertyChanged += (sender, e) =>
            {
                // Capturing ParsedData when WorkStatus turns Finished proves the data is already
                // set at that moment.
                if (e.PropertyName == "WorkStatus" && download.WorkStatus == WorkItemStatus.Finished)
                    dataAtFinish = download.ParsedData;
            };
            AlarmServers.RunToEnd(download);
            Assert.Equal(WorkItemStatus.Finished, download.WorkStatus);
            Assert.Same(download.ParsedData, dataAtFinish);
            Assert.Equal("Data downloaded from the server", download.WorkItemStateDescription);

            DomainServerConfiguration domain = download.ParsedData;
            // The sequence comparison expects the users in the order the file lists them.
            Assert.Equal(new[] { "alice", "bob" }, domain.Users.Select(user => user.Name));
            Assert.Equal("a1", domain.Users.GetValue(alice).Password);
            Assert.Equal("alice@example.org", domain.Users.GetValue(alice).Email1);
            // A member the domain does not know is left out.
            Group group = Assert.IsType<Group>(domain.GetEntity(operators));
            // Assert.Same requires the group to hold the very user object kept in Users.
            Assert.Same(domain.Users.GetValue(alice), Assert.Single(group.Users));
            // GetEntity finds users as well as groups, and returns null for an unknown id.
            Assert.Same(domain.Users.GetValue(bob), domain.GetEntity(bob));
            Assert.Null(domain.GetEntity(Guid.NewGuid()));
            Assert.Equal(address, domain.GetDomainServerConfiguration().ServerIdentity.Uri);
        }
    }
}
