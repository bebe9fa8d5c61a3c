/*
 * Reads the shared AppConfig.Current and checks each browser setting the test host's configuration
 * file supplies: connection, startup, fullscreen window, message log and status bar notification
 * groups.
 */
using System.Linq;
using RALROVO.AlarmServer.Browser;
using RALROVO.AlarmServer.DataModel.AppConfig;
using Xunit;

namespace RALROVO.Tests.AlarmServerDataModel
{
    /// <summary>
    /// The Browser's alarmBrowserSettings section, here in the test host's configuration file (testhost.dll.config).
    /// </summary>
    public class AppConfigTests
    {
        [Fact]
        public void BrowserSettingsAreReadFromTheApplicationConfiguration()
        {
            // AppConfig.Current is process-wide, so these values come from the configuration file
            // the test process loaded and not from anything the test sets.
            AppConfig config = AppConfig.Current;
            // Error is checked first so that a section that failed to read fails here, not on one
            // of the values below.
            Assert.False(config.Error);
            Assert.True(config.SimpleViewMode);
            Assert.Equal("net.tcp://localhost:8510/AlarmServer", config.Uri);
            Assert.Equal("operator", config.UserName);
            Assert.Equal("secret", config.Password);
            Assert.True(config.LoadSettingsOnStartup);
            Assert.True(config.AlarmFullscreenWindowSettings.HideAckButtons);
            Assert.True(config.AlarmFullscreenWindowSettings.WakeUpMonitor);
            Assert.Equal("messages", config.MessageLogSettings.Path);
            // Groups and their points are compared as ordered sequences, so the file's order must
            // be kept; the second group has no points and must come back as an empty list, not
            // null.
            Assert.Equal(new[] { "Hall", "Yard" }, config.StatusBarSettings.NotificationGroups.Select(group => group.Name));
            Assert.Equal(new[] { "P1", "P2" }, config.StatusBarSettings.NotificationGroups[0].AlarmPoints.Select(alarmPoint => alarmPoint.Id));
            Assert.Empty(config.StatusBarSettings.NotificationGroups[1].AlarmPoints);
        }
    }
}
