/*
 * Tests of the evaluation engine on one small plant: user variables A, B and C, an AND gate
 * reading A and B, and a binding node that copies the gate's output into C. Plant builds and
 * registers the whole graph, and every evaluating test calls InitializeExpressions before any
 * evaluation. Save and Load round-trip an engine through an XML string, using a
 * BoxPluginsManipulation that finds the gate's library in the plugin folder. Messages flattens the
 * compiler results into "ID text" strings so that whole lists can be compared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using RALROVO.EvaluationEngine.FBD;
using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using Xunit;

namespace RALROVO.Tests.Engine
{
	/// <summary>
	/// Build, initialise, evaluate, save, load, import and generate code for an engine holding
	/// C := A AND B, the AND gate bound to C by a VariableBindingNode (expression E1, list L1,
	/// group G1). The tests share one class because the engine's saved-node registry is static.
	/// </summary>
	public class EvaluationTests
	{
		/// <summary>
		/// The engine of the tests with its user variables A, B and C.
		/// </summary>
		private class Plant
		{
			public Evaluation Engine = new Evaluation();
			public BoolVariable A, B, C;
			public AndGate And;
			public VariableBindingNode Bind;
			/// <summary>
			/// Kept as a field so that tests can add more expressions to L1 after construction, and
			/// those expressions share E1's group.
			/// </summary>
			public ExpressionItemsList List = new ExpressionItemsList("L1");

			/// <summary>
			/// Takes the gate from outside so that a gate created through the library manager can
			/// be used as well. With A false and B true, C evaluates to false until A is set.
			/// </summary>
			public Plant(AndGate and)
			{
				// Each variable gets a fresh GUID, which is its key in the storage, and its last
				// argument is the initial value.
				A = AddUserVariable(new BoolVariable("A", "", Guid.NewGuid(), false));
				B = AddUserVariable(new BoolVariable("B", "", Guid.NewGuid(), true));
				C = AddUserVariable(new BoolVariable("C", "", Guid.NewGuid(), false));
				And = and;
				// The name is set before RegisterNodeVariables, and the registered variables carry
				// it, as in "AND1.out".
				And.NodeName = "AND1";
				And.Inputs["in1"].AttachedVariable = A;
				And.Inputs["in2"].AttachedVariable = B;
				// Adds the gate's own output variables to the storage; the binding below uses that
				// output variable as its source.
				Engine.Variables.RegisterNodeVariables(And);
				// Source is the gate output and target is C; the "src" input that the import test
				// reads is this source.
				Bind = new VariableBindingNode(And.Outputs["out"].AttachedVariable, C, Guid.Empty);
				Bind.NodeName = "BIND1";
				// The root of E1 is the binding node; the code generator test shows that the gate
				// is still visited under E1, before the binding.
				List.AddExpression("E1", Bind);
				ExpressionGroup group = new ExpressionGroup("G1");
				group.AddExpressionsList(List);
				Engine.ExpressionGroups.AddGroup(group);
			}

			public Plant() : this(new AndGate(Guid.Empty))
			{
			}

			/// <summary>
			/// Generic, so the caller keeps the concrete type (BoolVariable, DoubleVariable,
			/// TPGVariable). The variable is stored under its own GUID.
			/// </summary>
			public T AddUserVariable<T>(T variable) where T : IVariable
			{
				Engine.Variables.InsertVariable(variable.GUID, new VariableItem(variable));
				return variable;
			}
		}

		/// <summary>
		/// A Set call only stages the value; the commit makes GetBoolValue return it, as
		/// VariableTests shows.
		/// </summary>
		private static void Set(IVariable variable, bool value)
		{
			variable.SetBoolValue(value, ValueAttributes.NowAndGood);
			variable.CommitValue(true, true);
		}

		private static List<string> Messages(Evaluation engine)
		{
			List<string> messages = new List<string>();
			foreach (CompilerMessage message in engine.CompilerResults)
				messages.Add(message.ID + " " + message.Message);
			return messages;
		}

		/// <summary>
		/// Fields are assigned on an unassigned local, so NodeCreationParameters is a struct, and
		/// all its fields must be set before it is returned.
		/// </summary>
		private static NodeCreationParameters Creation(Evaluation engine, BoxPluginsManipulation libraries)
		{
			NodeCreationParameters parameters;
			parameters.BoxManipulation = libraries;
			parameters.Engine = engine;
			return parameters;
		}

		private static string Save(Evaluation engine, BoxPluginsManipulation libraries)
		{
			StringWriter text = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(text);
			engine.SaveToXML(writer, libraries);
			// Flushes the buffered XML into the StringWriter before ToString reads it.
			writer.Flush();
			return text.ToString();
		}

		private static Evaluation Load(string xml, BoxPluginsManipulation libraries)
		{
			Evaluation engine = new Evaluation();
			XmlReader reader = XmlReader.Create(new StringReader(xml));
			// Moves the reader onto the root element before LoadFromXML. The creation parameters
			// name the new engine itself.
			reader.MoveToContent();
			engine.LoadFromXML(Creation(engine, libraries), reader);
			return engine;
		}

		[Fact]
		public void BindingNodeMovesTheGateOutputIntoTheVariable()
		{
			Plant plant = new Plant();

			plant.Engine.InitializeExpressions(InitializationReason.ProgramStart, null);
			Assert.Empty(Messages(plant.Engine));

			// A false AND B true gives C false.
			plant.Engine.EvaluateAllExpressions();
			Assert.False(plant.C.GetBoolValue());

			// After A is committed as true, true AND true makes C true.
			Set(plant.A, true);
			plant.Engine.EvaluateAllExpressions();
			Assert.True(plant.C.GetBoolValue());
		}

		[Fact]
		public void InitializationReportsUnconnectedMistypedAndTwiceBoundTerminals()
		{
			// Every added expression sits in L1 beside E1, so one initialisation reports all of
			// them. The list is sorted ordinally, so the comparison does not depend on the order
			// of the reports.
			Plant plant = new Plant();
			// AND2 has neither input attached, which gives the two E001 lines.
			plant.List.AddExpression("Unconnected", new AndGate(Guid.Empty) { NodeName = "AND2" });
			// A second binding to C gives E100.
			plant.List.AddExpression("SecondBindingToC", new VariableBindingNode(plant.A, plant.C, Guid.Empty));
			AndGate mistyped = new AndGate(Guid.Empty) { NodeName = "AND3" };
			// in1 accepts only BoolVariable, so a DoubleVariable gives E003.
			mistyped.Inputs["in1"].AttachedVariable = plant.AddUserVariable(new DoubleVariable("D", "", Guid.NewGuid(), 1.0));
			mistyped.Inputs["in2"].AttachedVariable = plant.B;
			plant.List.AddExpression("Mistyped", mistyped);
			// A binding whose target is a gate output gives W001 naming "AND1.out".
			plant.List.AddExpression("BindingToAnOutput", new VariableBindingNode(plant.A, plant.And.Outputs["out"].AttachedVariable, Guid.Empty));

			plant.Engine.InitializeExpressions(InitializationReason.ProgramStart, null);

			List<string> messages = Messages(plant.Engine);
			messages.Sort(StringComparer.Ordinal);
			Assert.Equal(new string[] {
				"E001 The input in1 must be connected.",
				"E001 The input in2 must be connected.",
				"E003 The input in1 is connected to an output with incompatibile type.",
				"E100 The variable \"C\" must not be connected more than once.",
				"W001 The variable \"AND1.out\" should not appear among the outputs." }, messages);
		}

		[Fact]
		public void NegatedInputAndManualOutputModeChangeTheBoundValue()
		{
			Plant plant = new Plant();
			Set(plant.A, true);
			SlaveTerminal in2 = Terminal.SafeTypeCastToSlaveTerminal(plant.And.Inputs["in2"]);
			// With in2 negated the gate sees NOT B, which is false, so C stays false even though A
			// is true.
			in2.Negated = true;
			plant.Engine.InitializeExpressions(InitializationReason.ProgramStart, null);

			plant.Engine.EvaluateAllExpressions();
			Assert.False(plant.C.GetBoolValue());
			// Text written through the negated input reaches B inverted, so "False" keeps B true.
			in2.Variable.SetStringValue("False", ValueAttributes.NowAndGood);
			plant.B.CommitValue(true, true);
			Assert.True(plant.B.GetBoolValue());

			// The test calls CreateTransformationVariables after clearing Negated and before the
			// next evaluation reads in2.Variable; then true AND true gives C true.
			in2.Negated = false;
			in2.CreateTransformationVariables();
			plant.Engine.EvaluateAllExpressions();
			Assert.True(plant.C.GetBoolValue());

			// In manual mode the output takes its manual value (false) whatever the inputs are.
			Int64Variable mode = Terminal.SafeTypeCastToOutputTerminal(plant.And.Outputs["out"]).OutputMode;
			// out_man_val starts false, which is the manual value expected here.
			mode.SetInt64Value((long)OutputMode.Manual, ValueAttributes.NowAndGood);
			mode.CommitValue(true, true);
			plant.Engine.EvaluateAllExpressions();
			Assert.False(plant.C.GetBoolValue());
		}

		[Fact]
		public void NodeThatIsARootAndAnInputIsEvaluatedOncePerGeneration()
		{
			Plant plant = new Plant();
			// The same gate is now both the root of E2 and the source of E1's binding.
			plant.List.AddExpression("E2", plant.And);
			plant.Engine.InitializeExpressions(InitializationReason.ProgramStart, null);

			plant.Engine.EvaluateAllExpressionsWithForcedEnvironment(new DateTime(2026, 12, 14, 12, 0, 0, DateTimeKind.Utc), 1.0);
			// One pass counts one evaluation, not one for each place the gate appears.
			Assert.Equal(1, plant.And.Evaluations);

			plant.Engine.EvaluateAllExpressions();
			// The counter goes up once more for each further pass.
			Assert.Equal(2, plant.And.Evaluations);
		}

		[Fact]
		public void DefaultTimeTransformationGivesLocalTimeInTheCurrentAndComingYears()
		{
			Evaluation engine = new Evaluation();
			foreach (int year in new int[] { 2026, 2040 })
			{
				bool success;
				// Only the success flag is checked; the converted time is discarded.
				engine.TimeTransformations.GetLocalTime(new DateTime(year, 12, 14, 12, 0, 0), out success);
				Assert.True(success);
			}
		}

		[Fact]
		public void SavedEngineReloadsAndEvaluatesWithTheGateFromItsLibrary()
		{
			BoxPluginsManipulation libraries = new BoxPluginsManipulation(PluginFolder.Path);
			// The gate comes from the library manager so that saving writes the gate's library
			// GUID.
			Plant plant = new Plant((AndGate)libraries.CreateNode(GateLibrary.LibraryGuid, typeof(AndGate).FullName, Guid.Empty));
			Set(plant.A, true);
			// A time-programme variable with a null initial value; the test checks that its type
			// survives the round trip.
			TPGVariable programme = plant.AddUserVariable(new TPGVariable("T", "", Guid.NewGuid(), (object)null));

			string xml = Save(plant.Engine, libraries);
			// The binding node is written with its full type name inside the nested Group,
			// Expressions and Expression elements.
			Assert.Contains("<Group Name=\"G1\"><Expressions Name=\"L1\" TextDescription=\"\"><Expression Name=\"E1\"><FunctionNode LibraryGUID=\"00000000-0000-0000-0000-000000000000\" Type=\"RALROVO.EvaluationEngine.FBD.Variables.VariableBindingNode\"", xml);
			// The gate is written with its library's GUID and type name, which Load hands to the
			// library manager to recreate it.
			Assert.Contains("<FunctionNode LibraryGUID=\"" + GateLibrary.LibraryGuid.ToString() + "\" Type=\"RALROVO.Tests.Engine.AndGate\"", xml);

			Evaluation loaded = Load(xml, libraries);
			Assert.IsType<TPGVariable>(loaded.Variables[programme.GUID].EngineVariable);
			loaded.InitializeExpressions(InitializationReason.ProgramStart, null);
			Assert.Empty(Messages(loaded));
			// Variables are looked up by their original GUIDs, so GUIDs survive save and load.
			IVariable c = loaded.Variables[plant.C.GUID].EngineVariable;
			loaded.EvaluateAllExpressions();
			// A was committed true before saving, so the loaded engine gives true AND true.
			Assert.True(c.GetBoolValue());

			Set(loaded.Variables[plant.A.GUID].EngineVariable, false);
			loaded.EvaluateAllExpressions();
			Assert.False(c.GetBoolValue());
		}

		[Fact]
		public void ImportGivesNewGuidsAndKeepsTheConnectionsInsideTheImport()
		{
			BoxPluginsManipulation libraries = new BoxPluginsManipulation(PluginFolder.Path);
			Plant plant = new Plant((AndGate)libraries.CreateNode(GateLibrary.LibraryGuid, typeof(AndGate).FullName, Guid.Empty));
			string xml = Save(plant.Engine, libraries);
			// The loaded engine already holds the original graph. The import below adds a second
			// copy of the Groups section to it.
			Evaluation engine = Load(xml, libraries);

			ImportMappings mappings = new ImportMappings();
			XmlReader reader = XmlReader.Create(new StringReader(xml));
			// Positions the reader on the Groups element that the group loader reads.
			reader.ReadToFollowing("Groups");
			engine.ExpressionGroups.LoadFromXML(Creation(engine, libraries), reader, mappings);

			FunctionNode bind = engine.ExpressionGroups[0][0][0];
			IVariable source = bind.Inputs["src"].AttachedVariable;
			// The test expects CreateAndAddNewGUID to return the GUID already mapped during the
			// import, so each old GUID can be compared with its new one.
			Assert.Equal(mappings.CreateAndAddNewGUID(plant.Bind.GUID), bind.GUID);
			Assert.NotEqual(plant.Bind.GUID, bind.GUID);
			Assert.Equal(mappings.CreateAndAddNewGUID(plant.And.Outputs["out"].AttachedVariable.GUID), source.GUID);
			Assert.Equal(mappings.CreateAndAddNewGUID(plant.And.GUID), source.ParentNode.GUID);
			// The imported output variable is registered under its new GUID, and its parent is the
			// imported gate.
			Assert.Same(source, engine.Variables[source.GUID].EngineVariable);
			// The original output variable remains registered under its old GUID.
			Assert.NotNull(engine.Variables[plant.And.Outputs["out"].AttachedVariable.GUID]);
		}

		[Fact]
		public void BoxLibraryIsFoundInAFolderAndCreatesItsNodes()
		{
			BoxPluginsManipulation libraries = new BoxPluginsManipulation(PluginFolder.Path);

			// The plugin folder holds one copy of the test assembly, and that copy gives one
			// library.
			Assert.Equal(1, libraries.Count);
			Guid guid = Guid.NewGuid();
			FunctionNode node = libraries.CreateNode(GateLibrary.LibraryGuid, typeof(AndGate).FullName, guid);
			Assert.IsType<AndGate>(node);
			Assert.Equal(guid, node.GUID);
			Assert.Equal("AND", libraries.GetNodeDescription(node).Name);
			Assert.Equal(GateLibrary.LibraryGuid, libraries.GetAssemblyGuid(node.GetType().Assembly));
			// An unknown library GUID gives null rather than an exception.
			Assert.Null(libraries.CreateNode(Guid.NewGuid(), typeof(AndGate).FullName, guid));
		}

		[Fact]
		public void CodeGeneratorIsCalledForInitializationThenEvaluation()
		{
			Plant plant = new Plant();
			RecordingCodeGenerator generator = new RecordingCodeGenerator();

			// The engine is not initialised before generating code.
			plant.Engine.GenerateCode(generator);

			// Expected order: a first walk over group, list and expression with an I: call for
			// each node, then a second walk with V: calls, and the gate comes before the binding
			// each time.
			Assert.Equal("Init G+G1 L+L1 E+E1 I:AND1 I:BIND1 E- L- G- G+G1 L+L1 E+E1 V:AND1 V:BIND1 E- L- G- Done", string.Join(" ", generator.Calls));
		}
	}
}
