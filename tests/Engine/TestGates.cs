using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using RALROVO.EvaluationEngine.FBD;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.Tests.Engine
{
	/// <summary>
	/// Test gate library: an AND node offered through IFBDLibraryAccessor, as the host's gate
	/// libraries offer their nodes. The engine finds it by loading this test assembly from a folder.
	/// </summary>
	public class GateLibrary : IFBDLibraryAccessor
	{
		public static readonly Guid LibraryGuid = new Guid("5A7E0000-0000-4000-8000-00000000A0D1");

		public string LibraryName { get { return "Test gates"; } }

		public Guid LibraryGUID { get { return LibraryGuid; } }

		public FBDDescription GetFBD(string group, string name)
		{
			return name == "AND" ? new AndDescription() : null;
		}

		public FBDDescription GetFBD(FunctionNode node)
		{
			return node is AndGate ? new AndDescription() : null;
		}

		public FunctionNode CreateNode(string type_name, Guid guid)
		{
			return type_name == typeof(AndGate).FullName ? new AndGate(guid) : null;
		}

		public IEnumerator GetEnumerator()
		{
			return new FBDDescription[] { new AndDescription() }.GetEnumerator();
		}
	}

	/// <summary>
	/// Palette description of the AND gate.
	/// </summary>
	public class AndDescription : FBDDescription
	{
		public AndDescription() : base("Logic", "AND", "Logical AND of two inputs", null, null, null)
		{
		}

		public override FunctionNode CreateInstance(Guid guid)
		{
			return new AndGate(guid);
		}

		public override bool TypeEquals(FunctionNode node)
		{
			return node is AndGate;
		}
	}

	/// <summary>
	/// out = in1 AND in2. Reads its inputs through Terminal.Variable, so negated inputs work, and
	/// counts its evaluations.
	/// </summary>
	public class AndGate : FunctionNode
	{
		private TerminalCollection m_inputs = new TerminalCollection();
		private TerminalCollection m_outputs = new TerminalCollection();

		public int Evaluations;

		public AndGate(Guid guid) : base(guid)
		{
			foreach (string name in new string[] { "in1", "in2" })
			{
				m_inputs.AddTerminal(new InputTerminal(TerminalParameters.CreateParameters(this, name, null, new BoolVariable(name, "", false, this),
					TerminalStatus.Enabled, TerminalPresence.NotRestricted, new Type[] { typeof(BoolVariable) })));
			}
			m_outputs.AddTerminal(new OutputTerminal(TerminalParameters.CreateParameters(this, "out", new BoolVariable("out", "", false, this),
				new BoolVariable("out_man_val", "", false, this), TerminalStatus.Enabled, TerminalPresence.NotRestricted, null)));
		}

		public override TerminalCollection Inputs { get { return m_inputs; } }

		public override TerminalCollection Outputs { get { return m_outputs; } }

		public override TerminalCollection Parameters { get { return null; } }

		public override void Evaluate(RALROVO.EvaluationEngine.FBD.Environment environment)
		{
			Evaluations++;
			bool value = m_inputs["in1"].Variable.GetBoolValue() && m_inputs["in2"].Variable.GetBoolValue();
			m_outputs["out"].AttachedVariable.SetBoolValue(value, ValueAttributes.NowAndGood);
		}

		public override void Initialize(RALROVO.EvaluationEngine.FBD.Environment environment, InitializationReason reason)
		{
		}

		public override FunctionNode VirtualClone(Guid guid)
		{
			return new AndGate(guid);
		}
	}

	/// <summary>
	/// Code generator that writes down every call it receives.
	/// </summary>
	public class RecordingCodeGenerator : ICodeGenerator
	{
		public List<string> Calls = new List<string>();

		public void Initialize() { Calls.Add("Init"); }
		public void GroupStarted(ExpressionGroup group) { Calls.Add("G+" + group.Name); }
		public void GroupEnded(ExpressionGroup group) { Calls.Add("G-"); }
		public void ExpressionListStarted(ExpressionItemsList list) { Calls.Add("L+" + list.Name); }
		public void ExpressionListEnded(ExpressionItemsList list) { Calls.Add("L-"); }
		public void ExpressionStarted(ExpressionItem expression) { Calls.Add("E+" + expression.Name); }
		public void ExpressionEnded(ExpressionItem expression) { Calls.Add("E-"); }
		public void GenerateInitializationCode(FunctionNode node) { Calls.Add("I:" + node.NodeName); }
		public void GenerateEvaluationCode(FunctionNode node) { Calls.Add("V:" + node.NodeName); }
		public void GenerationDone() { Calls.Add("Done"); }
	}

	/// <summary>
	/// The folder "plugins" beside the tests, holding a copy of this test assembly, which carries the
	/// gate library and the driver and channel plug-ins.
	/// </summary>
	public static class PluginFolder
	{
		private static readonly Lazy<string> s_path = new Lazy<string>(delegate
		{
			string dir = System.IO.Path.Combine(AppContext.BaseDirectory, "plugins");
			Directory.CreateDirectory(dir);
			string assembly = typeof(PluginFolder).Assembly.Location;
			File.Copy(assembly, System.IO.Path.Combine(dir, System.IO.Path.GetFileName(assembly)), true);
			return dir;
		});

		public static string Path { get { return s_path.Value; } }
	}
}
