/*
 * Saves two connection profiles to an XML file under a new temporary folder and loads them back
 * with a fresh service. The test checks the names, the alarm server identity's fields and each
 * identity's checked flag. Before anything is saved, loading from the missing path gives an empty
 * list. The folder is deleted afterwards whether or not the asserts pass.
 */
using System.Collections.Generic;
using System.IO;
using RALROVO.Dialogs.Wpf;
using Xunit;

namespace RALROVO.Tests.ControlsWpf
{
    /// <summary>
    /// The profiles the ConnectionDialog edits are kept by FileConnectionProfilesService, and the
    /// Browser and the Editor read the chosen servers from them at the next start.
    /// </summary>
    public class FileConnectionProfilesServiceTests
    {
        [Fact]
        public void SavedProfilesAreLoadedBackAndAMissingFileHoldsNone()
        {
            // A random folder name keeps runs apart, and the file sits two levels below that
            // folder, so the save here has to create the missing folders.
            string folder = Path.Combine(Path.GetTempPath(), "RALROVO.Tests." + Path.GetRandomFileName());
            string fileName = Path.Combine(folder, "RALROVO", "ConnectionProfiles.xml");
            try
            {
                // No file exists yet, and loading gives an empty list rather than throwing.
                Assert.Empty(new FileConnectionProfilesService(fileName).LoadConnectionProfiles());

                ConnectionProfile plant = new ConnectionProfile { Name = "Plant" };
                ServerIdentity alarmServer = plant.GetOrAddServerIdentity("AlarmServer");
                alarmServer.Address = "net.tcp://localhost:8510/AlarmServer";
                alarmServer.UserName = "operator";
                alarmServer.Password = "secret";
                // The DomainServer entry is added only to clear its flag; the AlarmServer entry
                // keeps its default checked state, which is read back as true below.
                plant.GetOrAddServerIdentity("DomainServer").IsChecked = false;
                ConnectionProfile test = new ConnectionProfile { Name = "Test" };
                new FileConnectionProfilesService(fileName).SaveConnectionProfiles(new List<ConnectionProfile> { plant, test });

                IList<ConnectionProfile> loaded = new FileConnectionProfilesService(fileName).LoadConnectionProfiles();

                Assert.Equal(new[] { "Plant", "Test" }, new[] { loaded[0].Name, loaded[1].Name });
                ServerIdentity loadedAlarmServer = loaded[0].GetServerIdentity("AlarmServer");
                Assert.Equal(("net.tcp://localhost:8510/AlarmServer", "operator", "secret"),
                    (loadedAlarmServer.Address, loadedAlarmServer.UserName, loadedAlarmServer.Password));
                Assert.True(loaded[0].IsServerIdentityChecked("AlarmServer"));
                Assert.False(loaded[0].IsServerIdentityChecked("DomainServer"));
                // The Test profile was saved without identities, so asking it for one gives null.
                Assert.Null(loaded[1].GetServerIdentity("AlarmServer"));
            }
            finally
            {
                // The folder may not exist if the test failed before the save, which is why its
                // existence is checked first.
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
