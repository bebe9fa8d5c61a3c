/*
 * Saves one manager's profiles and selected profile to a memory stream, then loads that stream
 * into two other managers, once replacing their profiles and once adding to them. The second
 * argument of Load chooses between the two. With false, the profiles the manager held are dropped.
 * With true, they are kept, but a loaded profile replaces a kept one of the same name, and the
 * loaded profiles follow the kept ones.
 */
using System.IO;
using System.Linq;
using RALROVO.AlarmServer.DataModel;
using Xunit;

namespace RALROVO.Tests.AlarmServerView
{
    /// <summary>
    /// The download dialog keeps its connection profiles and the one chosen last in isolated
    /// storage and reads them back when it opens; its "..." button adds the profiles of a file.
    /// </summary>
    public class ConnectionProfilesManagerTests
    {
        [Fact]
        public void SavedProfilesComeBackWithTheChoiceAndReplaceThoseOfTheirName()
        {
            ConnectionProfilesManager saved = new ConnectionProfilesManager();
            ConnectionProfile plant = new ConnectionProfile { Name = "Plant" };
            plant.AlarmServerIdentity.Address = "net.tcp://localhost:8510/AlarmServer";
            plant.DomainServerIdentity.UserName = "admin";
            saved.AddConnectionProfile(plant);
            saved.AddConnectionProfile(new ConnectionProfile { Name = "Lab" });
            // The selection is saved with the profiles, and after loading it resolves to the
            // loaded instance, not to this object.
            saved.SetSelectedConnectionProfile(plant);
            MemoryStream stream = new MemoryStream();
            saved.Save(stream);

            ConnectionProfilesManager history = new ConnectionProfilesManager();
            history.AddConnectionProfile(new ConnectionProfile { Name = "Old" });
            // The stream is rewound before each Load because Save leaves it at the end.
            stream.Position = 0;
            history.Load(stream, false);
            Assert.Equal(new[] { "Plant", "Lab" }, history.ConnectionProfiles.Select(profile => profile.Name));
            ConnectionProfile chosen = history.GetSelectedConnectionProfile(true);
            Assert.Same(history.ConnectionProfiles[0], chosen);
            Assert.Equal("net.tcp://localhost:8510/AlarmServer", chosen.AlarmServerIdentity.Address);
            Assert.Equal("admin", chosen.DomainServerIdentity.UserName);

            ConnectionProfilesManager added = new ConnectionProfilesManager();
            added.AddConnectionProfile(new ConnectionProfile { Name = "Lab" });
            added.AddConnectionProfile(new ConnectionProfile { Name = "Other" });
            stream.Position = 0;
            added.Load(stream, true);
            // The loaded Lab replaced the held Lab, so Other stays first and the two loaded
            // profiles follow in their saved order.
            Assert.Equal(new[] { "Other", "Plant", "Lab" }, added.ConnectionProfiles.Select(profile => profile.Name));
            Assert.True(added.CheckIfNameExist("Plant"));

            // Removing the selected profile also clears the selection, so the getter returns null
            // even when passed true.
            history.RemoveConnectionProfile(chosen);
            Assert.Null(history.GetSelectedConnectionProfile(true));
        }
    }
}
