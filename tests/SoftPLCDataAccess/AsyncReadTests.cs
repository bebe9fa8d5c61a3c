/*
 * Checks that messages written by Send can be parsed back by the non-blocking ReadNonBlock even
 * when the bytes arrive in small pieces. Each message is sent into a memory stream, the stream is
 * moved past the leading four bytes, and it is fed to ReadNonBlock through a communicator that
 * hands over at most three bytes per call. The receiving objects are built on the fixture device's
 * data storage or configuration, so GenerateResponse works against the fixture's variables.
 * StringResult is also read with the blocking Read, to show that both read paths accept the same
 * bytes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.SoftPLC.DataAccess.Client;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLC.Device;
using RALROVO.SoftPLCProxy.Engine;
using Xunit;

namespace RALROVO.SoftPLC.DataAccess.Tests
{
	/// <summary>
	/// The ReadNonBlock hooks of a host's non-blocking server read what the client's Send writes.
	/// </summary>
	public class AsyncReadTests : IClassFixture<DeviceFixture>
	{
		/// <summary>
		/// xUnit builds one DeviceFixture and shares it among all tests of this class.
		/// </summary>
		private readonly DeviceFixture m_fixture;

		public AsyncReadTests(DeviceFixture fixture)
		{
			m_fixture = fixture;
		}

		/// <summary>
		/// Hands on the bytes of a stream a few at a time, as a connection does.
		/// </summary>
		private class StreamCommunicator : IDataCommunicator
		{
			private readonly Stream m_source;

			public StreamCommunicator(Stream source)
			{
				m_source = source;
			}

			/// <summary>
			/// Whatever count is asked for, at most three bytes are delivered per call, so
			/// ReadNonBlock must call again for the rest. Running out of source bytes throws
			/// EndOfStreamException, so a reader that expects more than Send wrote fails instead of
			/// waiting.
			/// </summary>
			public Task Read(Stream stream, int count, TimeSpan timeout)
			{
				// For example, a request for 8 bytes gets 3 on this call, and the remaining 5 come
				// on later calls.
				byte[] buffer = new byte[Math.Min(count, 3)];
				int read = m_source.Read(buffer, 0, buffer.Length);
				if (read == 0)
				{
					throw new EndOfStreamException();
				}
				stream.Write(buffer, 0, read);
				return Task.CompletedTask;
			}
		}

		/// <summary>
		/// Sends the message as the client does and reads it back with ReadNonBlock, past its type code.
		/// </summary>
		private static async Task<T> SendAndReadNonBlock<T>(IMessageObject sent, T received) where T : IMessageObject
		{
			MemoryStream wire = new MemoryStream();
			// Send takes this value by ref; whatever it leaves there is not used here.
			ActionAfterSend action_after_send = ActionAfterSend.ReceiveResponseAndReturn;
			sent.Send(new BinaryWriter(wire), null, ref action_after_send);
			// The first four bytes hold the type code, and ReadNonBlock expects only the body that
			// follows.
			wire.Position = 4;
			await received.ReadNonBlock(new StreamCommunicator(wire), new MemoryStreamWithDifferentReadAndWritePosition());
			return received;
		}

		[Fact]
		public async Task RequestsAndStringResult_ReadNonBlockWhatSendWrites()
		{
			ISoftPLCDevice device = m_fixture.Device;

			// The request is sent with Level's GUID; the receiver, bound to the device storage,
			// must answer with that same variable.
			DataRequest data = await SendAndReadNonBlock(new DataRequest(null, new[] { m_fixture.Level.GUID }), new DataRequest(device.SoftPLCDataStorage));
			Assert.Equal(m_fixture.Level.GUID, ((DataResponse)data.GenerateResponse()).TransferredVariables[0].GUID);

			// A selection of alarms is expected to produce an empty description list.
			ListDataRequest list = await SendAndReadNonBlock(new ListDataRequest(null, VariableSelection.Alarms), new ListDataRequest(device.SoftPLCDataStorage));
			Assert.Equal(0, ((ListDataResponse)list.GenerateResponse()).TransferredDescriptions.Count);

			Guid[] guids = { m_fixture.Label.GUID };
			HwPriorityUpdateRequest priority = await SendAndReadNonBlock(new HwPriorityUpdateRequest(null, guids, TimeSpan.FromSeconds(3)), new HwPriorityUpdateRequest(device.SoftPLCDeviceConfiguration));
			// Generating the response applies the received GUID list and three-second period to
			// the device configuration, which the next assertions read back.
			priority.GenerateResponse();
			DeviceConfiguration device_configuration = (DeviceConfiguration)device.SoftPLCDeviceConfiguration;
			Assert.Equal(guids, device_configuration.HwPriorityVariables);
			Assert.Equal(TimeSpan.FromSeconds(3), device_configuration.HwPriorityUpdatePeriod);

			Assert.Equal("ok", (await SendAndReadNonBlock(new StringResult("ok"), new StringResult())).Value);
			MemoryStream wire = new MemoryStream();
			ActionAfterSend action_after_send = ActionAfterSend.ReceiveResponseAndReturn;
			// The same bytes are written again, this time for the blocking Read on a BinaryReader,
			// also past the four-byte type code.
			new StringResult("ok").Send(new BinaryWriter(wire), null, ref action_after_send);
			wire.Position = 4;
			StringResult result = new StringResult();
			result.Read(new BinaryReader(wire));
			Assert.Equal("ok", result.Value);
		}

		[Fact]
		public async Task FileManagerCommandResponse_ReadNonBlockWhatSendWrites()
		{
			FileManagerCommandResult environment = new FileManagerCommandResult(FileManagerCommandType.GetEnvironment);
			// The non-ASCII separator character checks that a character outside ASCII survives the
			// round trip.
			environment.DeviceEnvironment = new DeviceEnvironment { DirectorySeparatorChar = '\u00a7', DeviceDirectory = "dev", ConfigurationFile = "cfg" };
			// The receiver uses the four-argument constructor and is filled entirely by
			// ReadNonBlock.
			FileManagerCommandResponse read = await SendAndReadNonBlock(new FileManagerCommandResponse(null, null, environment, null, null), new FileManagerCommandResponse(null, null, null, null));
			Assert.Equal(environment.DeviceEnvironment, read.Value.DeviceEnvironment);

			FileManagerCommandResult directory = new FileManagerCommandResult(FileManagerCommandType.GetDirectory);
			directory.FileItems = new System.Collections.ArrayList { new FileItem { ItemType = FileItemType.File, Name = "a.txt", Size = 5, Date = new DateTime(2026, 12, 14) } };
			read = await SendAndReadNonBlock(new FileManagerCommandResponse(null, null, directory, null, null), new FileManagerCommandResponse(null, null, null, null));
			// Assert.Single fails unless exactly one item arrived, and returns that item for the
			// equality check.
			Assert.Equal(directory.FileItems[0], Assert.Single(read.Value.FileItems));
		}
	}
}
