using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RALROVO.EvaluationEngine.FBD;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.SoftPLC.DataAccess;
using RALROVO.SoftPLC.DataAccess.Client;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLC.Device;

namespace SoftPLCExample
{
	/// <summary>
	/// Serves an evaluation engine's variables through the Listener with the device stand-in, and
	/// reads them back over a loopback socket with DeviceAccess.
	/// </summary>
	public static class Program
	{
		public static int Main()
		{
			// The engine and its variables.
			Evaluation engine = new Evaluation();
			foreach (IVariable variable in new IVariable[] {
				IVariable.CreateVariable("Tank.Level", "m", Guid.NewGuid(), typeof(double), 2.5),
				IVariable.CreateVariable("Tank.Running", "", Guid.NewGuid(), typeof(bool), true),
				IVariable.CreateVariable("Tank.Label", "", Guid.NewGuid(), typeof(string), "north") })
			{
				engine.Variables.InsertVariable(variable.GUID, new VariableItem(variable));
			}

			// The device's folder and settings, with one user whose password is made for this run.
			string directory = Path.Combine(Path.GetTempPath(), "softplc-example-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			string user = "operator";
			string password = Guid.NewGuid().ToString("N");
			string settings = Path.Combine(directory, "device.config");
			File.WriteAllText(settings, "<?xml version=\"1.0\"?>\n<configuration><appSettings>"
				+ "<add key=\"users\" value=\"" + user + "\"/><add key=\"password." + user + "\" value=\"" + password + "\"/>"
				+ "<add key=\"project\" value=\"Example\"/></appSettings></configuration>");

			// Serve the device on a free loopback port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Listener listener = new Listener(port, new SoftPLCDevice(settings, engine.Variables, directory));

			int exit_code = 1;
			SocketClient client = new SocketClient("127.0.0.1", port);
			try
			{
				// The listener starts on a thread of its own.
				for (int i = 0; i < 50 && !client.Connected; i++)
				{
					client.Connect(i == 49);
					if (!client.Connected)
					{
						Thread.Sleep(100);
					}
				}
				DeviceAccess device = new DeviceAccess(client);
				LoginResult login = device.SoftPLCDeviceConfiguration.Login(LoginAlgorithm.Normal, user, password);
				Console.WriteLine("Logged in: {0}, runtime version {1}", login.Success, login.Version);

				VariableDescriptionList descriptions = device.SoftPLCDataStorage.GetDescriptionsByName(new string[] { "Tank.Level", "Tank.Running", "Tank.Label" });
				Guid[] guids = new Guid[descriptions.Count];
				for (int i = 0; i < descriptions.Count; i++)
				{
					guids[i] = descriptions[i].GUID;
				}
				foreach (VariableImage image in device.SoftPLCDataStorage.GetVariablesByGUIDs(guids))
				{
					VariableDescription description = descriptions[image.GUID];
					Console.WriteLine("{0} = {1} {2}", description.Name, image.Value, description.Unit);
				}
				exit_code = descriptions.Count == 3 ? 0 : 1;
			}
			finally
			{
				client.Close();
				listener.Close();
				Directory.Delete(directory, true);
			}
			return exit_code;
		}
	}
}
