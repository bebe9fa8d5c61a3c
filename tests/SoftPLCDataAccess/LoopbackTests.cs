/*
 * Runs the data access client end to end against a device held by one DeviceFixture, which xUnit
 * shares among all tests of the class. Each test opens its own SocketClient, through the fixture's
 * Connect or directly on its port, and logs in. It then drives the configuration, data storage or
 * statistics view of DeviceAccess and checks the replies against the fixture's variables,
 * terminals and device objects. Because the fixture is shared, any state a test changes stays for
 * the tests after it unless the test puts it back, as the browse test does with the pump output
 * terminal.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using RALROVO.SoftPLC.DataAccess.Client;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLC.Device;
using Xunit;

namespace RALROVO.SoftPLC.DataAccess.Tests
{
	/// <summary>
	/// The client's jobs against the device stand-in, through the real Listener and SocketServer.
	/// </summary>
	public class LoopbackTests : IClassFixture<DeviceFixture>
	{
		private readonly DeviceFixture m_fixture;

		public LoopbackTests(DeviceFixture fixture)
		{
			m_fixture = fixture;
		}

		/// <summary>
		/// Inside the fixture's time programme step, Monday 8:00 to 16:00.
		/// </summary>
		private static readonly DateTime MondayAtTen = new DateTime(2024, 1, 1, 10, 0, 0);

		/// <summary>
		/// Picks the value of the one image with the given GUID. Single throws if the list holds
		/// none or more than one, which fails the calling test.
		/// </summary>
		private static object ValueOf(VariableImageList images, Guid guid)
		{
			return images.Cast<VariableImage>().Single(image => image.GUID == guid).Value;
		}

		[Fact]
		public void ChallengeAndSimplifiedLogin_GiveTheRuntimeVersion()
		{
			using (SocketClient client = m_fixture.Connect())
			{
				// A successful normal login also records the server's runtime version on the
				// client.
				LoginResult result = new DeviceAccess(client).SoftPLCDeviceConfiguration.Login(LoginAlgorithm.Normal, DeviceFixture.User, m_fixture.Password);
				Assert.True(result.Success);
				Assert.Equal("0.7.0.0", client.ConnectedVersion.ToString());
			}
			// A fresh connection tries the simplified algorithm, and reading the project name
			// afterwards shows the session is usable.
			using (SocketClient client = m_fixture.Connect())
			{
				DeviceAccess access = new DeviceAccess(client);
				Assert.True(access.SoftPLCDeviceConfiguration.Login(LoginAlgorithm.Simplified, DeviceFixture.User, m_fixture.Password).Success);
				Assert.Equal("Tanks", access.SoftPLCDeviceConfiguration.Properties.Name);
			}
		}

		[Fact]
		public void WrongPasswordAndRequestBeforeLogin_AreRefused()
		{
			foreach (LoginAlgorithm algorithm in new[] { LoginAlgorithm.Normal, LoginAlgorithm.Simplified })
			{
				using (SocketClient client = m_fixture.Connect())
				{
					DeviceAccess access = new DeviceAccess(client);
					// Appending one character makes the password wrong for both algorithms.
					Assert.False(access.SoftPLCDeviceConfiguration.Login(algorithm, DeviceFixture.User, m_fixture.Password + "x").Success);
					// The server closes the connection on the first request that is not a login.
					Assert.Throws<SocketClientException>(() => access.SoftPLCDeviceConfiguration.RunMode);
					Assert.False(client.Connected);
				}
			}
		}

		[Fact]
		public void Browse_AllUsedAndByName()
		{
			using (SocketClient client = m_fixture.Connect())
			{
				ISoftPLCDataStorage storage = m_fixture.LogIn(client).SoftPLCDataStorage;

				VariableDescriptionList all = storage.ListAvailableVariables(VariableSelection.All);
				Assert.Equal(VariableType.VT_Double, all[m_fixture.Level.GUID].VariableType);
				Assert.Equal("SW.Tank.Level", all[m_fixture.Level.GUID].CompleteName);
				Assert.Equal("m", all[m_fixture.Level.GUID].Unit);
				// The list for All holds the real-time clock variable under
				// VariablesStorage.RTC_GUID as well as the fixture's own variables.
				Assert.NotNull(all[VariablesStorage.RTC_GUID]);

				// A node output is used while its terminal is enabled.
				Assert.NotNull(storage.ListAvailableVariables(VariableSelection.Used)[m_fixture.PumpMode.GUID]);
				// The status is put back right after the listing and before any assert, so a
				// failing assert cannot leave the shared terminal disabled for later tests.
				m_fixture.PumpOutput.Status = TerminalStatus.Disabled;
				VariableDescriptionList used = storage.ListAvailableVariables(VariableSelection.Used);
				m_fixture.PumpOutput.Status = TerminalStatus.Enabled;
				Assert.Null(used[m_fixture.PumpMode.GUID]);
				Assert.NotNull(used[m_fixture.Level.GUID]);

				// Names that match nothing are left out, not returned empty: two names go in and
				// one description comes out.
				VariableDescriptionList named = storage.GetDescriptionsByName(new[] { "Tank.Label", "Tank.Missing" });
				Assert.Equal(1, named.Count);
				Assert.Equal(m_fixture.Label.GUID, named[0].GUID);
				Assert.Equal(VariableType.VT_String, named[0].VariableType);
			}
		}

		[Fact]
		public void ReadValues_InChunksOfThePlatformLimit()
		{
			using (SocketClient client = m_fixture.Connect())
			{
				ISoftPLCDataStorage storage = m_fixture.LogIn(client).SoftPLCDataStorage;
				// The platform set here replaces the one recorded at login for the reads below.
				// The next assert expects all five images back in the order asked.
				client.ConnectedPlatform = new GeneralLimitationPlatform(false, 2, 100);
				Guid[] guids = { m_fixture.Level.GUID, m_fixture.Running.GUID, m_fixture.Label.GUID, m_fixture.Programme.GUID, m_fixture.Blob.GUID };

				VariableImageList images = storage.GetVariablesByGUIDs(guids);

				Assert.Equal(guids, images.Cast<VariableImage>().Select(image => image.GUID));
				Assert.Equal(true, ValueOf(images, m_fixture.Running.GUID));
				Assert.Equal("north", ValueOf(images, m_fixture.Label.GUID));
				// The time programme value is read at MondayAtTen, inside its Monday step, where
				// it gives 21.5.
				Assert.Equal(21.5, TPGValue.GetDoubleValue(MondayAtTen, (TPGValue)ValueOf(images, m_fixture.Programme.GUID)));
				Assert.Equal(new byte[] { 1, 2, 3 }, ((ByteArrayValue)ValueOf(images, m_fixture.Blob.GUID)).DataArray);

				// Arguments 1 and 2 select the second and third of the five GUIDs, Running and
				// Label.
				VariableImageList window = storage.GetVariablesByGUIDs(guids, 1, 2);
				Assert.Equal(new[] { m_fixture.Running.GUID, m_fixture.Label.GUID }, window.Cast<VariableImage>().Select(image => image.GUID));
			}
		}

		[Fact]
		public async Task AsyncLoginAndRead_DecodeWhatTheServerSends()
		{
			// Connects straight to the fixture's port instead of through Connect, so the
			// asynchronous connect and login paths are the ones used.
			using (SocketClient client = new SocketClient("127.0.0.1", m_fixture.Port))
			{
				await client.ConnectAsync(true);
				DeviceAccess access = new DeviceAccess(client);
				Assert.True((await access.SoftPLCDeviceConfiguration.LoginAsync(LoginAlgorithm.Normal, DeviceFixture.User, m_fixture.Password)).Success);
				Assert.Equal("0.7.0.0", client.ConnectedVersion.ToString());

				VariableImageList images = await access.SoftPLCDataStorage.GetVariablesByGUIDsAsync(new[] { m_fixture.Level.GUID, m_fixture.Label.GUID, m_fixture.Programme.GUID, m_fixture.Blob.GUID });

				Assert.Equal(2.5, ValueOf(images, m_fixture.Level.GUID));
				Assert.Equal("north", ValueOf(images, m_fixture.Label.GUID));
				TPGValue programme = (TPGValue)ValueOf(images, m_fixture.Programme.GUID);
				// At MondayAtTen the programme step carries both a text and a number, here day and
				// 21.5.
				Assert.Equal(("day", 21.5), (TPGValue.GetStringValue(MondayAtTen, programme), TPGValue.GetDoubleValue(MondayAtTen, programme)));
				ByteArrayValue blob = (ByteArrayValue)ValueOf(images, m_fixture.Blob.GUID);
				Assert.Equal(new byte[] { 1, 2, 3 }, blob.DataArray);
				// The array identification travels with the bytes and matches the one on the
				// device's own blob value.
				Assert.Equal(((ByteArrayValue)m_fixture.Blob.GetValue()).ArrayIdentification, blob.ArrayIdentification);
			}
		}

		[Fact]
		public void WriteValues_AndStoredUnsettableValues_ReadBack()
		{
			using (SocketClient client = m_fixture.Connect())
			{
				DeviceAccess access = m_fixture.LogIn(client);
				Guid guid = Guid.NewGuid();
				// A fresh GUID adds a variable that no other test reads, starting at 1.0, so only
				// the write below can make it 7.25.
				m_fixture.Variables.InsertVariable(guid, new VariableItem(IVariable.CreateVariable("Tank.Setpoint", "", guid, typeof(double), 1.0)));
				VariableImageList values = new VariableImageList();
				values.AddVariable(new VariableImage(guid, 7.25, VariableType.VT_Double, ValueAttributes.NowAndGood));

				access.SoftPLCDataStorage.SetVariables(values, client.ConnectedVersion);
				Assert.Equal(7.25, ValueOf(access.SoftPLCDataStorage.GetVariablesByGUIDs(new[] { guid }), guid));

				// A write kept back after a failure goes out before the next read.
				VariableImageList kept = new VariableImageList();
				kept.AddVariable(new VariableImage(guid, 9.5, VariableType.VT_Double, ValueAttributes.NowAndGood));
				access.StoreUnsettableVariables(kept);
				// Reading 9.5 and not 7.25 shows that the kept write reached the device before
				// this read was served.
				Assert.Equal(9.5, ValueOf(access.SoftPLCDataStorage.GetVariablesByGUIDs(new[] { guid }), guid));
			}
		}

		[Fact]
		public void SetEverythingToAutomat_PutsManualOutputsBack()
		{
			using (SocketClient client = m_fixture.Connect())
			{
				ISoftPLCDataStorage storage = m_fixture.LogIn(client).SoftPLCDataStorage;
				// Output modes come back as long values, and the fixture's pump output is expected
				// to start in Manual.
				Assert.Equal((long)OutputMode.Manual, ValueOf(storage.GetVariablesByGUIDs(new[] { m_fixture.PumpMode.GUID }), m_fixture.PumpMode.GUID));

				// This leaves the shared pump output in Automatic for any test that runs after
				// this one.
				storage.SetEverythingToAutomat();

				Assert.Equal((long)OutputMode.Automatic, ValueOf(storage.GetVariablesByGUIDs(new[] { m_fixture.PumpMode.GUID }), m_fixture.PumpMode.GUID));
			}
		}

		[Fact]
		public void RunStopAndRunMode()
		{
			using (SocketClient client = m_fixture.Connect())
			{
				ISoftPLCDeviceConfiguration configuration = m_fixture.LogIn(client).SoftPLCDeviceConfiguration;

				// Run returns a collection that is expected to be empty here, and the run mode
				// then reads EvaluationOnly.
				Assert.Empty(configuration.Run(false, DeviceRunMode.EvaluationOnly));
				Assert.Equal(DeviceRunMode.EvaluationOnly, configuration.RunMode);
				ISoftPLCDeviceConfiguration stopped = null;
				// Stop hands the configuration it stopped to the callback, which the test captures
				// to check that it is the same object.
				configuration.Stop(device => stopped = device, true);
				Assert.Same(configuration, stopped);
				Assert.Equal(DeviceRunMode.Stopped, configuration.RunMode);
			}
		}

		[Fact]
		public void ProjectPropertiesLicenceRtcAndStatistics()
		{
			using (SocketClient client = m_fixture.Connect())
			{
				DeviceAccess access = m_fixture.LogIn(client);
				ISoftPLCDeviceConfiguration configuration = access.SoftPLCDeviceConfiguration;

				Assert.Equal("Tanks", configuration.Properties.Name);
				Assert.Equal(m_fixture.Device.SoftPLCDeviceConfiguration.Properties.GUID, configuration.Properties.GUID);

				LicenseInfo licence = configuration.LicensingInfo;
				// The licence is expected to be unauthorised, with a comment that says so.
				Assert.False(licence.Authorized);
				Assert.Contains("not authorised", licence.Comment);

				DateTime set = new DateTime(2001, 1, 1, 12, 0, 0);
				configuration.RTC = set;
				// The device clock keeps running once it is set, so the read may be up to one
				// minute past the set time.
				Assert.InRange(configuration.RTC, set, set.AddMinutes(1));

				BasicDeviceStatistics statistics = access.SoftPLCStatistics.BasicStatistics;
				Assert.Equal(DeviceStatus.OK, statistics.Status);
				// An uptime above zero shows the statistics come from a running device.
				Assert.True(statistics.UpTime > 0);
			}
		}

		[Fact]
		public void HwPriorityUpdate_ReachesTheDevice()
		{
			using (SocketClient client = m_fixture.Connect())
			{
				ISoftPLCDeviceConfiguration configuration = m_fixture.LogIn(client).SoftPLCDeviceConfiguration;
				Guid[] guids = { m_fixture.Level.GUID, m_fixture.Running.GUID };

				configuration.SetHwPriorityUpdate(guids, TimeSpan.FromMilliseconds(250));
				Assert.Equal("Tanks", configuration.Properties.Name); // a reply: the one-way request before it is served

				// The cast reaches the device-side configuration object, so the test reads what
				// the server stored and not what the client sent.
				DeviceConfiguration device_configuration = (DeviceConfiguration)m_fixture.Device.SoftPLCDeviceConfiguration;
				Assert.Equal(guids, device_configuration.HwPriorityVariables);
				Assert.Equal(TimeSpan.FromMilliseconds(250), device_configuration.HwPriorityUpdatePeriod);
			}
		}

		[Fact]
		public void FileManager_DrivesDirectoryUploadDownloadDeleteAndDirectories()
		{
			// The trailing separator lets file names and prefixes be appended by plain
			// concatenation, as in local + "data.bin" below.
			string local = Path.Combine(Path.GetTempPath(), "softplc-local-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(local);
			try
			{
				using (SocketClient client = m_fixture.Connect())
				{
					ISoftPLCDeviceConfiguration configuration = m_fixture.LogIn(client).SoftPLCDeviceConfiguration;
					string remote = m_fixture.Directory;

					Assert.Equal(new[] { remote }, configuration.ExecuteFileManagerCommand(new FileManagerCommand(FileManagerCommandType.GetLogicalDrives), null).LogicalDrives);
					DeviceEnvironment environment = configuration.ExecuteFileManagerCommand(new FileManagerCommand(FileManagerCommandType.GetEnvironment), null).DeviceEnvironment;
					Assert.Equal(remote, environment.DeviceDirectory);
					Assert.Equal(Path.DirectorySeparatorChar, environment.DirectorySeparatorChar);

					// Upload 40 kB, more than two transfer chunks.
					byte[] content = new byte[40000];
					// A fixed seed gives the same content on every run.
					new Random(1).NextBytes(content);
					File.WriteAllBytes(local + "data.bin", content);
					FileManagerCommand upload = new FileManagerCommand(FileManagerCommandType.SendFile);
					// PrepareFileToSend builds the transfer description from the local and remote
					// folders. The file is then compared byte for byte on the device side.
					upload.FileOperation = FileManagerCommand.PrepareFileToSend("data.bin", local, remote, false);
					Assert.Equal(FileManagerErrorCode.OK, configuration.ExecuteFileManagerCommand(upload, null).FileOperationResult.ErrorCode);
					Assert.Equal(content, File.ReadAllBytes(remote + "data.bin"));

					FileManagerCommand list = new FileManagerCommand(FileManagerCommandType.GetDirectory);
					list.CommandPath = remote;
					ArrayList items = configuration.ExecuteFileManagerCommand(list, null).FileItems;
					Assert.Equal(40000, items.Cast<FileItem>().Single(item => item.Name == "data.bin").Size);

					FileManagerCommand download = new FileManagerCommand(FileManagerCommandType.GetFile);
					// LocalDirectory carries the prefix down-, so the download is written beside
					// the original as down-data.bin instead of over it.
					download.FileOperation = new FileOperationInfo { FileName = "data.bin", LocalDirectory = local + "down-", RemoteDirectory = remote };
					Assert.Equal(FileManagerErrorCode.OK, configuration.ExecuteFileManagerCommand(download, null).FileOperationResult.ErrorCode);
					Assert.Equal(content, File.ReadAllBytes(local + "down-data.bin"));

					FileManagerCommand delete = new FileManagerCommand(FileManagerCommandType.DeleteFile);
					delete.FileOperation = new FileOperationInfo { FileName = "data.bin", LocalDirectory = "", RemoteDirectory = remote };
					Assert.Equal(FileManagerErrorCode.OK, configuration.ExecuteFileManagerCommand(delete, null).FileOperationResult.ErrorCode);
					Assert.False(File.Exists(remote + "data.bin"));

					FileManagerCommand mkdir = new FileManagerCommand(FileManagerCommandType.DirectoryOperation);
					mkdir.DirectoryOperation = new DirectoryOperationInfo { CreateDirectory = true, DirectoryName = "sub", RemoteDirectory = remote };
					// The create result is not asserted. The directory's existence is checked
					// instead.
					configuration.ExecuteFileManagerCommand(mkdir, null);
					Assert.True(Directory.Exists(remote + "sub"));
					FileManagerCommand rmdir = new FileManagerCommand(FileManagerCommandType.DirectoryOperation);
					rmdir.DirectoryOperation = new DirectoryOperationInfo { CreateDirectory = false, DirectoryName = "sub", RemoteDirectory = remote };
					Assert.Equal(FileManagerErrorCode.OK, configuration.ExecuteFileManagerCommand(rmdir, null).FileOperationResult.ErrorCode);
					Assert.False(Directory.Exists(remote + "sub"));
				}
			}
			finally
			{
				// Removes the local folder and everything in it, even when an assert inside the
				// try fails.
				Directory.Delete(local, true);
			}
		}

		[Fact]
		public void ClientConfig_SavedLoadedAndUsedToLogIn()
		{
			string file = Path.Combine(m_fixture.Directory, "client.xml");
			// A config built from an empty root element starts with no connections.
			XmlDocument empty = new XmlDocument();
			empty.LoadXml("<clientConfig/>");
			ClientConfig config = new ClientConfig(empty);
			ConnectionConfig connection = new ConnectionConfig("127.0.0.1", m_fixture.Port, "plc1");
			connection.Credentials.User = DeviceFixture.User;
			connection.Credentials.Password = m_fixture.Password;
			connection.Timeouts.Read = TimeSpan.FromSeconds(30);
			// The value 3 shows up again below as MaxRequestDataLen of a platform built from the
			// loaded connection.
			connection.Platform.TCPNativeConfig.MaxDataRequestLen = 3;
			config.AddConnection(connection);
			using (XmlWriter writer = XmlWriter.Create(file))
			{
				// The test writes the clientConfig root element itself, in the client config
				// namespace, around what SaveToXML writes.
				writer.WriteStartElement("clientConfig", ClientConfig.RALROVO_TCP_CLIENT_CONFIG_NAMESPACE);
				config.SaveToXML(writer);
				writer.WriteEndElement();
			}

			// Loading the file by path and indexing by the name plc1 returns the saved connection.
			ConnectionConfig loaded = new ClientConfig(file)["plc1"];

			Assert.Equal(("127.0.0.1", m_fixture.Port), (loaded.Host, loaded.Port));
			Assert.Equal(TimeSpan.FromSeconds(30), loaded.Timeouts.Read);
			Assert.Equal(3, new GeneralLimitationPlatform(loaded).Capabilities.MaxRequestDataLen);
			using (SocketClient client = new SocketClient(loaded.Host, loaded.Port))
			{
				client.Connect(true);
				// Logging in with the loaded credentials shows that the user and password came
				// through the file round trip.
				Assert.True(new DeviceAccess(client).SoftPLCDeviceConfiguration.Login(LoginAlgorithm.Normal, loaded.Credentials.User, loaded.Credentials.Password).Success);
			}
		}
	}
}
