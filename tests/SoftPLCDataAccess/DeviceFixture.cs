/*
 * Sets up one device for the SoftPLC data-access tests and tears it down afterwards. It writes a
 * settings file into a fresh temporary directory with one user, and fills a variable storage with
 * typed variables plus a node output's mode variable set to Manual. It builds a SoftPLCDevice over
 * both, then starts a Listener on a free loopback port and polls until a connection succeeds.
 * Tests then use Connect and LogIn with the fixture's User and Password. Dispose closes the
 * listener before deleting the directory.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using RALROVO.SoftPLC.DataAccess;
using RALROVO.SoftPLC.DataAccess.Client;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLC.Device;
using Xunit;

namespace RALROVO.SoftPLC.DataAccess.Tests
{
	/// <summary>
	/// One device stand-in served by the real Listener on a free loopback port. Its settings file
	/// holds one user with a password made for this run.
	/// </summary>
	public class DeviceFixture : IDisposable
	{
		public const string User = "operator";
		/// <summary>
		/// A new 32-hex-digit password is made for every fixture instance; LogIn sends this same
		/// value.
		/// </summary>
		public readonly string Password = Guid.NewGuid().ToString("N");
		public readonly string Directory;
		public readonly VariablesStorage Variables = new VariablesStorage();
		public readonly IVariable Level, Running, Label, Programme, Blob;
		public readonly IVariable PumpMode;
		public readonly OutputTerminal PumpOutput;
		public readonly SoftPLCDevice Device;
		public readonly int Port;
		private readonly Listener m_listener;

		public DeviceFixture()
		{
			// The path ends with a separator character before it is handed to the device.
			Directory = Path.Combine(Path.GetTempPath(), "softplc-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			// The System.IO qualifier is needed because the Directory field hides the Directory
			// class inside this class.
			System.IO.Directory.CreateDirectory(Directory);
			string settings = Path.Combine(Directory, "device.config");
			// The keys written here are users, password.<user> and project; the password key is
			// built from the same User constant that LogIn sends.
			File.WriteAllText(settings, "<?xml version=\"1.0\"?>\n<configuration><appSettings>"
				+ "<add key=\"users\" value=\"" + User + "\"/>"
				+ "<add key=\"password." + User + "\" value=\"" + Password + "\"/>"
				+ "<add key=\"project\" value=\"Tanks\"/>"
				+ "</appSettings></configuration>");

			// Each variable gets a fresh GUID and an initial value, and Add stores it by that
			// GUID.
			Level = Add(IVariable.CreateVariable("Tank.Level", "m", Guid.NewGuid(), typeof(double), 2.5));
			Running = Add(IVariable.CreateVariable("Tank.Running", "", Guid.NewGuid(), typeof(bool), true));
			Label = Add(IVariable.CreateVariable("Tank.Label", "", Guid.NewGuid(), typeof(string), "north"));
			TPGItem step = new TPGItem(TimeSpan.FromHours(8), TimeSpan.FromHours(16), true, 3, 21.5, "day", 1);
			Programme = Add(IVariable.CreateVariable("Tank.Programme", "", Guid.NewGuid(), typeof(TPGValue), TPGValue.CreateWellDefined(new TPGItem[] { step })));
			Blob = Add(IVariable.CreateVariable("Tank.Blob", "", Guid.NewGuid(), typeof(ByteArrayValue), new ByteArrayValue(Guid.NewGuid(), new byte[] { 1, 2, 3 })));

			// A node output in manual mode: its mode variable is what "set everything to automatic" resets.
			VariableBindingNode pump = new VariableBindingNode(Guid.NewGuid());
			pump.NodeName = "Pump";
			pump.VariableNamePrefix = "Pump";
			// The node's "dst" output is cast to an OutputTerminal so its mode variable can be
			// taken.
			PumpOutput = Terminal.SafeTypeCastToOutputTerminal(pump.Outputs["dst"]);
			PumpMode = PumpOutput.OutputMode;
			// The mode variable is named and given a GUID here, because it is stored by GUID
			// below.
			PumpMode.Name = "Pump.dst_man_mode";
			PumpMode.GUID = Guid.NewGuid();
			PumpMode.SetValue((long)OutputMode.Manual, ValueAttributes.NowAndGood);
			PumpMode.CommitValue(true, false);
			// Unlike the variables stored through Add, this item also carries its node and the
			// OutputMode origin.
			Variables.InsertVariable(PumpMode.GUID, new VariableItem(PumpMode, pump, VariableOrigin.OutputMode));

			Device = new SoftPLCDevice(settings, Variables, Directory);
			// Port 0 lets the operating system choose a free port; the probe is stopped so the
			// Listener can bind that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			m_listener = new Listener(Port, Device);

			// The listener starts on a thread of its own: wait until it accepts.
			SocketClient probe_client = new SocketClient("127.0.0.1", Port);
			// Up to 50 attempts 100 ms apart, about five seconds in all; if none succeeds, the
			// constructor still returns.
			for (int i = 0; i < 50 && !probe_client.Connected; i++)
			{
				probe_client.Connect(false);
				if (!probe_client.Connected)
				{
					Thread.Sleep(100);
				}
			}
			// The probe connection is only for waiting; tests open their own connections through
			// Connect.
			probe_client.Close();
		}

		private IVariable Add(IVariable variable)
		{
			Variables.InsertVariable(variable.GUID, new VariableItem(variable));
			return variable;
		}

		/// <summary>
		/// A client connected to the listener.
		/// </summary>
		public SocketClient Connect()
		{
			SocketClient client = new SocketClient("127.0.0.1", Port);
			client.Connect(true);
			return client;
		}

		/// <summary>
		/// A device access logged in with the challenge login.
		/// </summary>
		public DeviceAccess LogIn(SocketClient client)
		{
			DeviceAccess access = new DeviceAccess(client);
			// The login must succeed with the Normal algorithm and the fixture's credentials, or
			// the calling test fails here.
			Assert.True(access.SoftPLCDeviceConfiguration.Login(LoginAlgorithm.Normal, User, Password).Success);
			return access;
		}

		public void Dispose()
		{
			// The listener is closed before the directory, with everything in it, is deleted.
			m_listener.Close();
			System.IO.Directory.Delete(Directory, true);
		}
	}
}
