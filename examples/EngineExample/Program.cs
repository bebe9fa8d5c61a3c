using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

using RALROVO.EvaluationEngine.FBD;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.SoftPLC.DataAccess;
using RALROVO.SoftPLC.DataAccess.Client;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLC.Device;

namespace RALROVO.Examples.EngineExample
{
	/// <summary>
	/// Library example of the evaluation engine: a VariableBindingNode copies the variable
	/// "Setpoint" into the variable "Output". The engine is evaluated once, then the moved value and
	/// the engine saved as XML are printed. Last, the engine's variables are served through the soft-PLC
	/// Listener and read back with DeviceAccess.
	/// </summary>
	internal static class Program
	{
		private static void Main()
		{
			Evaluation engine = new Evaluation();

			// two user variables in the engine's variables storage
			DoubleVariable setpoint = new DoubleVariable("Setpoint", "bar", Guid.NewGuid(), 2.5);
			DoubleVariable output = new DoubleVariable("Output", "bar", Guid.NewGuid(), 0.0);
			engine.Variables.InsertVariable(setpoint.GUID, new VariableItem(setpoint));
			engine.Variables.InsertVariable(output.GUID, new VariableItem(output));

			// one expression, Output := Setpoint, in list "Main" of group "Example"
			VariableBindingNode binding = new VariableBindingNode(setpoint, output, Guid.Empty);
			binding.NodeName = "Binding";
			ExpressionItemsList list = new ExpressionItemsList("Main");
			list.AddExpression("Output", binding);
			ExpressionGroup group = new ExpressionGroup("Example");
			group.AddExpressionsList(list);
			engine.ExpressionGroups.AddGroup(group);

			// initialise (compile check), then evaluate once
			engine.InitializeExpressions(InitializationReason.ProgramStart, null);
			foreach (CompilerMessage message in engine.CompilerResults)
				Console.WriteLine("{0} {1}", message.ID, message.Message);
			Console.WriteLine("{0} = {1} {2}", output.Name, output.GetStringValue(null), output.Unit);
			engine.EvaluateAllExpressions();
			Console.WriteLine("{0} = {1} {2} after evaluation", output.Name, output.GetStringValue(null), output.Unit);

			// the engine saved as XML
			XmlTextWriter writer = new XmlTextWriter(Console.Out);
			writer.Formatting = Formatting.Indented;
			engine.SaveToXML(writer, null);
			writer.Flush();
			Console.WriteLine();

			// the engine's variables served through the Listener and read back over a loopback socket
			ServeAndReadBack(engine, new string[] { setpoint.Name, output.Name });
		}

		/// <summary>
		/// Serves the engine's variables with the device stand-in on a free loopback port and
		/// prints the named ones as DeviceAccess reads them back. The stand-in's settings hold one
		/// user whose password is made for this run.
		/// </summary>
		private static void ServeAndReadBack(Evaluation engine, string[] names)
		{
			string directory = Path.Combine(Path.GetTempPath(), "engine-example-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			string user = "operator";
			string password = Guid.NewGuid().ToString("N");
			string settings = Path.Combine(directory, "device.config");
			File.WriteAllText(settings, "<?xml version=\"1.0\"?>\n<configuration><appSettings>"
				+ "<add key=\"users\" value=\"" + user + "\"/><add key=\"password." + user + "\" value=\"" + password + "\"/>"
				+ "</appSettings></configuration>");

			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Listener listener = new Listener(port, new SoftPLCDevice(settings, engine.Variables, directory));
			SocketClient client = new SocketClient("127.0.0.1", port);
			try
			{
				// the listener starts on a thread of its own; the last try throws if it never came up
				for (int i = 0; i < 50 && !client.Connected; i++)
				{
					client.Connect(i == 49);
					if (!client.Connected)
						Thread.Sleep(100);
				}
				DeviceAccess device = new DeviceAccess(client);
				LoginResult login = device.SoftPLCDeviceConfiguration.Login(LoginAlgorithm.Normal, user, password);
				Console.WriteLine("Logged in to the device: {0}, runtime version {1}", login.Success, login.Version);

				VariableDescriptionList descriptions = device.SoftPLCDataStorage.GetDescriptionsByName(names);
				Guid[] guids = new Guid[descriptions.Count];
				for (int i = 0; i < descriptions.Count; i++)
					guids[i] = descriptions[i].GUID;
				foreach (VariableImage image in device.SoftPLCDataStorage.GetVariablesByGUIDs(guids))
					Console.WriteLine("{0} = {1} {2} read back over the socket", descriptions[image.GUID].Name, image.Value, descriptions[image.GUID].Unit);
			}
			finally
			{
				client.Close();
				listener.Close();
				Directory.Delete(directory, true);
			}
		}
	}
}
