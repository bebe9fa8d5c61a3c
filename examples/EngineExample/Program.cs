using System;
using System.Xml;

using RALROVO.EvaluationEngine.FBD;
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.Examples.EngineExample
{
	/// <summary>
	/// Library example of the evaluation engine: a VariableBindingNode copies the variable
	/// "Setpoint" into the variable "Output". The engine is evaluated once, then the moved value and
	/// the engine saved as XML are printed.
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
		}
	}
}
