/*
 * Checks that the channel and driver managers, both built over the same plug-in folder, create
 * instances by a type GUID and give null for a GUID they do not know. Also checks that the
 * configuration reader serves appSettings values by key and returns changed values only after
 * RereadConfigFile.
 */
using System;
using System.IO;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Configuration;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.DataUpdating;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Drivers;
using RALROVO.Tests.Engine;
using Xunit;

namespace RALROVO.Tests.Shared
{
	/// <summary>
	/// Driver and channel plug-ins loaded from a folder, and the appSettings reader.
	/// </summary>
	public class PluginAndConfigurationTests
	{
		[Fact]
		public void DriverAndChannelPluginsAreFoundByTheirStaticGuidField()
		{
			ChannelsManager channels = new ChannelsManager(PluginFolder.Path);
			Guid instance = Guid.NewGuid();
			IDataUpdateChannel channel = channels.CreateChannelInstance(LoopChannel.ChannelGUID, "COM-Loop", instance);
			Assert.Equal("COM-Loop", channel.Name);
			Assert.Equal(instance, channel.InstanceGUID);
			// A GUID that no loaded channel type carries gives null instead of an exception.
			Assert.Null(channels.CreateChannelInstance(Guid.NewGuid(), "COM-Loop", instance));

			DriversManager drivers = new DriversManager(PluginFolder.Path);
			// Exactly one driver type is expected from the folder.
			Assert.Single(drivers);
			IDataUpdatingDriver driver = drivers.CreateDriverInstance(DummyDriver.DriverGUID, channel);
			Assert.IsType<DummyDriver>(driver);
			Assert.Same(channel, driver.AssociatedChannel);
			Assert.Null(drivers.CreateDriverInstance(Guid.NewGuid(), channel));
		}

		[Fact]
		public void AppSettingsAreReadAndReread()
		{
			string file = Path.GetTempFileName();
			// The {0} placeholder holds the port, so the same text gives both versions of the
			// file, first with 5000 and then with 6000.
			string settings = "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"DriversPath\" value=\"/opt/drv\"/><add key=\"Port\" value=\"{0}\"/></appSettings></configuration>";
			try
			{
				File.WriteAllText(file, string.Format(settings, 5000));
				ConfigurationReader reader = new ConfigurationReader(file);
				Assert.Equal("/opt/drv", reader["DriversPath"]);
				Assert.Equal("5000", reader["Port"]);
				Assert.False(reader.Contains("X"));

				File.WriteAllText(file, string.Format(settings, 6000));
				// The new port is expected only after this reread.
				reader.RereadConfigFile();
				Assert.Equal("6000", reader["Port"]);
			}
			finally
			{
				// The temporary file is removed even when an assertion fails.
				File.Delete(file);
			}
		}
	}
}
