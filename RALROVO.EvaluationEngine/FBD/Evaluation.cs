using System;
using System.Xml;
using System.Collections;
using System.ComponentModel;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.EvaluationEngine.FBD.Terminals;

using Stopwatch = RALROVO.JalmeDor.SCADA.Runtime.Shared.Stopwatch.Stopwatch;



namespace RALROVO.EvaluationEngine.FBD
{
	/// <summary>
	/// Owns the variable storage and expression groups of one diagram. Initialization must run
	/// before evaluation, because it fills the per-run tables and the compiler results that the
	/// checks write into.
	/// </summary>
	public class Evaluation
	{
		// Variables
		private VariablesStorage m_variables;
		private ExpressionsGroups m_expression_groups;
		private Stopwatch m_stop_watch;
		private CompilerResults m_compiler_results;
		private Hashtable m_initialized_nodes;
		private Hashtable m_connected_variables;

		/// <summary>
		/// When set, it is written to XML as an attribute. When false, the attribute is left out,
		/// and loading then reads it back as false.
		/// </summary>
		private bool m_NoSaveRequest;



		public bool NoSaveRequest { get { return m_NoSaveRequest; } set { m_NoSaveRequest = value; } }



		/// <summary>
		/// Stays null until InitializeEnvironment runs. SimulationDeltaT and TotalSimulationTime
		/// read it without a null check.
		/// </summary>
		private Environment m_environment;



		public double SimulationDeltaT
		{
			get
			{
				return m_environment.SimulationDeltaT;
			}
		}



		public double TotalSimulationTime
		{
			get
			{
				return m_environment.CurrentSimulationTime;
			}
		}



		private RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations m_time_transformations = RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations.CreateDefaultTransformation(RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations.MIN_YEAR, RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations.MAX_YEAR);



		// Construction
		public Evaluation()
		{
			// Variables
			m_stop_watch = new Stopwatch();
			m_variables = new VariablesStorage();
			m_expression_groups = new ExpressionsGroups();
			m_compiler_results = null;
			m_NoSaveRequest = false;
		}


		// Properties
		public RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations TimeTransformations { get { return m_time_transformations; } set { m_time_transformations = value; } }

		public VariablesStorage Variables { get { return m_variables; } }

		public ExpressionsGroups ExpressionGroups { get { return m_expression_groups; } }

		public CompilerResults CompilerResults { get { return m_compiler_results; } }


		//
		// Saves the time zone information to an XML element.
		private void SaveTimeZoneInformation(XmlWriter text_writer)
		{
			// Time transformations can be set to null through the property or by a failed load. A
			// default is put back here so the saved XML always has a definition.
			if (m_time_transformations == null)
			{
				m_time_transformations = RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations.CreateDefaultTransformation(RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations.MIN_YEAR, RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations.MAX_YEAR);
			}

			m_time_transformations.SaveToXML(text_writer, false);
		}



		// Saves this engine object to an XML element.
		public void SaveToXML(XmlTextWriter text_writer, BoxPluginsManipulation box_plugins_manipulation)
		{
			text_writer.WriteStartElement("EvaluationEngine");

			// Written only when true. LoadFromXML starts from false, so a missing attribute and a
			// false one load the same way.
			if (m_NoSaveRequest) text_writer.WriteAttributeString("NoSaveRequest", XmlConvert.ToString(m_NoSaveRequest));

			SaveTimeZoneInformation(text_writer);

			NodeCreationParameters node_creation_params;

			// Each field of the struct is assigned before use, because a local struct must be
			// fully assigned before it is passed on.
			node_creation_params.BoxManipulation = box_plugins_manipulation;
			node_creation_params.Engine = this;

			// Variables are written before groups. Loading then inserts every variable before the
			// group nodes, which refer to them, are created.
			m_variables.SaveToXML(text_writer);
			m_expression_groups.SaveToXML(text_writer, node_creation_params);

			text_writer.WriteEndElement();		// EvaluationEngine
		}



		// Saves engine variables, that are marked for OPC access, to an XML element.
		public void SaveOPCVariables(XmlTextWriter text_writer)
		{
			m_variables.SaveOPCVariables(text_writer);
		}



		//
		// Loads this engine object from an XML element.
		public void LoadFromXML(NodeCreationParameters node_creation_params, XmlReader engine_reader)
		{
			// Reset first so that a missing or badly formed attribute makes the conversion throw,
			// and the value stays false.
			m_NoSaveRequest = false;
			string no_save_request_string = RALROVO.JalmeDor.SCADA.Runtime.Shared.Auxiliary.StringFromXMLAttribute(engine_reader, "NoSaveRequest");
			try
			{
				m_NoSaveRequest = XmlConvert.ToBoolean(no_save_request_string);
			}
			catch { }

			while (RALROVO.JalmeDor.SCADA.Runtime.Shared.Auxiliary.ReadAndMoveToContent(engine_reader))
			{
				// Empty elements are skipped, so an empty Variables or Groups element contributes
				// nothing.
				if ((engine_reader.NodeType == XmlNodeType.Element) && (!engine_reader.IsEmptyElement))
				{
					// Load time zone data if present
					if (engine_reader.LocalName == "TimeTransformationDefinition")
					{
						try
						{
							m_time_transformations = RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations.LoadFromXML(engine_reader);
						}
						catch
						{
							// A definition that cannot be read is not fatal. The null is replaced
							// with the default after the loop.
							m_time_transformations = null;
						}
					}

					if (engine_reader.LocalName == "Variables")
					{
						while (RALROVO.JalmeDor.SCADA.Runtime.Shared.Auxiliary.ReadAndMoveToContent(engine_reader))
						{
							if ((engine_reader.NodeType == XmlNodeType.Element) && (!engine_reader.IsEmptyElement))
							{
								if (engine_reader.LocalName == "Variable")
								{
									// Get more fundamental data from variable element
									string name_string = RALROVO.JalmeDor.SCADA.Runtime.Shared.Auxiliary.StringFromXMLAttribute(engine_reader, "Name");
									string unit_string = RALROVO.JalmeDor.SCADA.Runtime.Shared.Auxiliary.StringFromXMLAttribute(engine_reader, "Unit");
									string type_string = RALROVO.JalmeDor.SCADA.Runtime.Shared.Auxiliary.StringFromXMLAttribute(engine_reader, "Type");
									string guid_string = RALROVO.JalmeDor.SCADA.Runtime.Shared.Auxiliary.StringFromXMLAttribute(engine_reader, "GUID");

									// Create appropriate variable and add to global variable storage
									IVariable load_variable = IVariable.CreateVariable(name_string, unit_string, new Guid(guid_string), IVariable.GetVariableType(type_string), null);
									if (load_variable != null)
									{
										// Process child nodes
										load_variable.LoadFromXML(engine_reader, false);

										// Add at the end of loading
										node_creation_params.Engine.Variables.InsertVariable(load_variable.GUID, new VariableItem(load_variable));
									}
								}
							}

							// The inner loop ends on the Variables end tag. The outer check then
							// sees the same node, which is neither an element nor the engine end
							// tag, and moves on.
							if ((engine_reader.LocalName == "Variables") && (engine_reader.NodeType == XmlNodeType.EndElement))
							{
								break;
							}
						}
					}

					if (engine_reader.LocalName == "Groups")
					{
						m_expression_groups.LoadFromXML(node_creation_params, engine_reader, null);
					}
				}

				// Checked on every node, so reading stops at the engine's own end tag and leaves
				// the rest of the document for the caller.
				if ((engine_reader.LocalName == "EvaluationEngine") && (engine_reader.NodeType == XmlNodeType.EndElement))
				{
					break;
				}
			}

			if (m_time_transformations == null)
			{
				m_time_transformations = RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations.CreateDefaultTransformation(RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations.MIN_YEAR, RALROVO.JalmeDor.SCADA.Runtime.Shared.TimeTransformations.MAX_YEAR);
			}
		}



		public void LoadOPCAccess(XmlReader opc_access_node_reader)
		{
			while (RALROVO.JalmeDor.SCADA.Runtime.Shared.Auxiliary.ReadAndMoveToContent(opc_access_node_reader))
			{
				if ((opc_access_node_reader.NodeType == XmlNodeType.Element) && (!opc_access_node_reader.IsEmptyElement))
				{
					if (opc_access_node_reader.LocalName == "OPC")
					{
						try
						{
							// An entry that cannot be read as a GUID, or whose variable is
							// unknown, is ignored. The remaining entries are still applied.
							Guid opc_item_guid = XmlConvert.ToGuid(opc_access_node_reader.ReadString());
							VariableItem var_item = m_variables[opc_item_guid];
							if (var_item != null) var_item.OPCVisible = true;
						}
						catch { }
					}
				}

				if ((opc_access_node_reader.LocalName == "OPCAccess") && (opc_access_node_reader.NodeType == XmlNodeType.EndElement))
				{
					// Returns on the OPCAccess end tag so that the enclosing VariableProperties
					// loop goes on from there.
					return;
				}
			}
		}



		public void LoadVariableProperties(XmlReader properties_node_reader)
		{
			while (RALROVO.JalmeDor.SCADA.Runtime.Shared.Auxiliary.ReadAndMoveToContent(properties_node_reader))
			{
				if ((properties_node_reader.NodeType == XmlNodeType.Element) && (!properties_node_reader.IsEmptyElement))
				{
					if (properties_node_reader.LocalName == "OPCAccess")
					{
						LoadOPCAccess(properties_node_reader);
					}
				}

				if ((properties_node_reader.LocalName == "VariableProperties") && (properties_node_reader.NodeType == XmlNodeType.EndElement))
				{
					return;
				}
			}
		}



		// Initializes the evaluation environment.
		public void InitializeEnvironment(bool delete, SetSaveRequestDelegate save_request)
		{
			// Deleting only drops the environment. The next NewGeneration or forced evaluation
			// builds a new one.
			if (delete)
			{
				m_environment = null;
				return;
			}

			// The stopwatch is started again on every initialization, and the simulation time is
			// measured from here.
			m_stop_watch.Start();

			m_environment = new Environment(m_time_transformations, 0, 0, save_request);
		}


		public void NewGeneration()
		{
			if (m_environment != null)
			{
				// existing environment, moving to the new generation
				m_environment.CurrentGeneration++;
				m_environment.CurrentUtcTime = DateTime.UtcNow;
				// Simulation time follows wall-clock seconds since the last InitializeEnvironment.
				m_environment.UpdateSimulationTime(m_stop_watch.ElapsedSeconds);
			}
			else
			{
				// initialize new environment since none exists
				InitializeEnvironment(false, null);
			}
		}


		//
		// Iterates over all group of expressions and initializes them. After initialize method call, 
		// variables declared in initz methods are set. Subsequently, run time methods may be called.
		//
		public void InitializeExpressions(InitializationReason reason, SetSaveRequestDelegate save_request)
		{
			// These tables exist only during initialization. They collect visited nodes, which
			// breaks cycles, and counts of connected outputs, which drive E100. They are cleared
			// afterwards so that the next run starts empty.
			m_initialized_nodes = new Hashtable();
			m_connected_variables = new Hashtable();

			InitializeEnvironment(false, save_request);

			if (reason == InitializationReason.ProgramStart)
			{
				// Messages are collected only at program start. For any other reason the previous
				// results are kept, and the checks that add messages run only at program start.
				m_compiler_results = new CompilerResults();
				// Runs before the groups are initialized, so W003 warnings come before the
				// per-node errors.
				CheckVariableNames();		// Issuing W003 warning if needed.
			}

			m_expression_groups.InitializeGroups(this, reason);

			m_initialized_nodes = null;
			m_connected_variables = null;
		}



		//
		// Iterate through all variables and check if any names overlap. When they do, 
		// this is issued by warning W003. Note that is is hard to avoid that, since
		// created variables are always prefixed by the node name and new nodes dynamically
		// create new variables.
		//
		private void CheckVariableNames()
		{
			if (m_compiler_results != null)
			{
				Hashtable vars_ht = new Hashtable();

				// go variable-by-variable through the hash table
				foreach (DictionaryEntry items_dict_entry in m_variables)
				{
					VariableItem var_item = items_dict_entry.Value as VariableItem;
					if (var_item != null)
					{
						// The key is the prefix plus the name. For example, "Tank1.Level" found
						// twice gives one W003 for the second occurrence; the first one stays in
						// the table.
						string full_var_name = var_item.VariableNamePrefix + "." + var_item.EngineVariable.Name;
						if (vars_ht.Contains(full_var_name))
						{
							FunctionNode parent_of_var = var_item.EngineVariable.ParentNode;
							m_compiler_results.AddMessage(new CompilerMessage(CompilerMessageType.Warning, "W003", String.Format("The name of the variable \"{0}\" is not unique.", full_var_name), parent_of_var));
						}
						else
						{
							vars_ht.Add(full_var_name, var_item);
						}
					}
				}
			}
		}


		public void EvaluateAllExpressions()
		{
			NewGeneration();
			m_expression_groups.EvaluateGroups(this);
		}

		//
		// Recompute this evaluation engine due to newly received message.
		//
		public void EvaluateAllExpressionsWithForcedEnvironment(DateTime utcRtc, double totalElapsedSeconds)
		{
			// A forced evaluation can arrive before any initialization. An environment is built
			// here so the generation counter and clock can be set.
			if (m_environment == null)
			{
				// initialize new environment since none exists
				InitializeEnvironment(false, null);
			}

			// Bumping the generation marks every node as not yet evaluated in this pass, so
			// DoEvaluation visits each one at most once.
			m_environment.CurrentGeneration++;
			m_environment.CurrentUtcTime = utcRtc;
			m_environment.UpdateSimulationTime(totalElapsedSeconds);

			m_expression_groups.EvaluateGroups(this);
		}

		//
		// Evaluates within this engine the single given expression (= tree) and all the nodes used
		// in the tree.
		//
		public void EvaluateSingleExpression(FunctionNode expression)
		{
			// Uses the current environment as it is. The generation is not advanced, so nodes
			// already evaluated in this generation, this root included, are not evaluated again.
			if (expression.Generation != m_environment.CurrentGeneration)
				DoEvaluation(expression, m_environment);
		}


		//
		// Checks if the terminal is allowed to be connected to the existing variable, that is
		// set as its attachment.
		private static void CheckConnectedTypes(Evaluation evaluation, Terminal terminal, string id, string message)
		{
			bool connection_allowed = false;
			if (terminal.AllowedConnectionTypes != null)
			{
				// An input transformation variable accepts any source type, so the allowed-type
				// list is not checked.
				if (terminal.AttachedVariable is IInputTransformationVariable)
				{
					connection_allowed = true; // any kind of variable is allowed since this terminal is an input transformation
				}
				else
				{
					foreach (Type allowed_type in terminal.AllowedConnectionTypes)
					{
						// The type must match exactly. A subclass of an allowed type does not
						// count as a match.
						if (allowed_type == terminal.AttachedVariable.GetType())
						{
							connection_allowed = true;
							break;
						}
					}
				}


				if (!connection_allowed)
				{
					evaluation.CompilerResults.AddMessage(new CompilerMessage(CompilerMessageType.Error, id, String.Format(message, terminal.Name), terminal.ParentNode));
				}
			}
		}


		//
		// Initializes arrivee nodes of this tree (= expression). The arrivee nodes are nodes
		// that provide inputs for this expression.
		private static void InitializeTerminalsOfExpression(Evaluation evaluation, FunctionNode expression, TerminalCollection terminals, InitializationReason reason, string id, string message)
		{
			if (terminals == null) return;

			foreach (DictionaryEntry terminal_item in terminals)
			{
				Terminal terminal = terminal_item.Value as Terminal;
				if (terminal != null)
				{
					if (terminal.AttachedVariable != null)
					{
						// check for matching type of connection, if defined
						if (reason == InitializationReason.ProgramStart)
						{
							CheckConnectedTypes(evaluation, terminal, id, message);
						}

						FunctionNode termninal_var_parent_node = terminal.AttachedVariable.ParentNode;
						FunctionNode arrivee = termninal_var_parent_node;
						// Arrivee nodes that belong to a user node are skipped here. Nodes
						// initialized earlier are stopped by the visited table in
						// InitializeSingleExpression.
						if ((arrivee != null) && (arrivee != expression) && (!arrivee.IsUserNodeMember))
						{
							InitializeSingleExpression(evaluation, arrivee, reason);
						}
					}
				}
			}
		}


		//
		// Iterates through all the terminals and checks all of their involved connections.
		// If the terminal is disabled (DEBUG terminal), it is assigned its default value.
		//
		private static void CheckTerminalsConnectionsAndSetupSources(Evaluation evaluation, TerminalCollection terminals, string id, string message)
		{
			if (terminals == null) return;

			foreach (DictionaryEntry terminal_item in terminals)
			{
				Terminal terminal = terminal_item.Value as Terminal;
				if (terminal != null)
				{
					// input terminal
					if (terminal.Status == TerminalStatus.Enabled)
					{
						if (terminal.AttachedVariable == null)
						{
							evaluation.CompilerResults.AddMessage(new CompilerMessage(CompilerMessageType.Error, id, String.Format(message, terminal.Name), terminal.ParentNode));
						}
					}
					else
					{
						if (terminal.Status == TerminalStatus.Disabled)
						{
							// A disabled terminal is fed from its default value, so evaluation
							// never meets a null attached variable on it.
							terminal.AttachedVariable = terminal.DefaultValue;
						}
					}

					// Called for every terminal, whatever its status, after the attachment has
					// been decided.
					terminal.CreateTransformationVariables();
				}
			}
		}


		public void InitializeSingleExpressionForTestPurpose(FunctionNode expression, InitializationReason reason)
		{
			try
			{
				expression.Initialize(m_environment, reason);
			}
			catch
			{
			}

			// MaxValue is a generation the counter does not reach in normal use, so the node
			// counts as not yet evaluated in the first pass.
			expression.Generation = UInt32.MaxValue;
		}


		//
		// Performs initialization of given expression, including its arrivee expressions (arrivees of variable nodes holding all 
		// the inputs). Reason defines the reason of initialization, which is important for, e.g., FB node that calls INITZ on 
		// the program start, while on the equipment reset it may not call INITZ.
		//
		internal static void InitializeSingleExpression(Evaluation evaluation, FunctionNode expression, InitializationReason reason)
		{
			// At program start, W002 is added on every visit, before the cycle guard. A node reached
			// from several expressions can therefore produce duplicate warnings.
			if ((reason == InitializationReason.ProgramStart) && expression.IsObsoleteNode())
			{
				evaluation.CompilerResults.AddMessage(new CompilerMessage(CompilerMessageType.Warning, "W002", String.Format("The node \"{0}\" is obsolete. Consider its replacement.", expression.NodeName), expression));
			}

			// to avoid infinite recursion if there is a cyclic path in the expression graph
			if (evaluation.m_initialized_nodes.ContainsKey(expression.GUID)) return;

			evaluation.m_initialized_nodes.Add(expression.GUID, expression);

			//
			// Setup all sources for terminals (either check connection or use default constants)
			//
			if (reason == InitializationReason.ProgramStart)
			{
				CheckTerminalsConnectionsAndSetupSources(evaluation, expression.Inputs, "E001", "The input {0} must be connected.");
				CheckTerminalsConnectionsAndSetupSources(evaluation, expression.Parameters, "E002", "The parameter {0} must be connected.");

				// binding-specific checks
				VariableBindingNode bnode = expression as VariableBindingNode;
				if (bnode != null)
				{
					IVariable output_var = bnode.Outputs["dst"].AttachedVariable;
					if (output_var != null)
					{
						// The first binding to an output records a count of 1. Every later binding
						// to the same variable raises the count and produces an E100 error.
						if (evaluation.m_connected_variables.Contains(output_var.GUID))
						{
							int connect_count = (int)evaluation.m_connected_variables[output_var.GUID];
							evaluation.m_connected_variables[output_var.GUID] = connect_count + 1;
							evaluation.CompilerResults.AddMessage(new CompilerMessage(CompilerMessageType.Error, "E100", String.Format("The variable \"{0}\" must not be connected more than once.", output_var.Name), bnode));
						}
						else
						{
							evaluation.m_connected_variables.Add(output_var.GUID, 1);
						}

						// The indexer result is dereferenced directly. The output variable must be
						// present in the storage.
						if (evaluation.Variables[output_var.GUID].VariableOrigin == VariableOrigin.OutputAutomaticValue)
						{
							evaluation.CompilerResults.AddMessage(new CompilerMessage(CompilerMessageType.Warning, "W001", String.Format("The variable \"{0}\" should not appear among the outputs.", output_var.Name), bnode));
						}
					}
				}
			}
            
			//
			// Initialize direct terminal arrivee sources
			//
			InitializeTerminalsOfExpression(evaluation, expression, expression.Inputs, reason, "E003", "The input {0} is connected to an output with incompatibile type.");
			InitializeTerminalsOfExpression(evaluation, expression, expression.Parameters, reason, "E004", "The parameter {0} is connected to an output with incompatibile type.");

			// Initialize is called only at program start. For other reasons, arrivee traversal and
			// the generation reset are still done.
			if (reason == InitializationReason.ProgramStart)
			{
				// initialize this expression itself
				try
				{
					// Exceptions from a node are swallowed so that one failing node does not stop
					// the initialization of the rest.
					expression.Initialize(evaluation.m_environment, reason);
				}
				catch
				{
				}
			}

			expression.Generation = UInt32.MaxValue;
		}



		//
		// Recursively evaluates all arrivee expressions for all inputs and finally evaluates wished
		// expression (= tree of expressions).
		internal static void DoEvaluation(FunctionNode expression, Environment environment)
		{
			uint generation = environment.CurrentGeneration;

			//
			// Inputs and parameters are always static, however, we consider them as dynamic for this (future-safe) purpose
			//
			for (int input = 0; input < 2; input++)		// 0 - inputs, 1 - parameters
			{
				TerminalCollection terminal_array = (input == 0 ? expression.Inputs : expression.Parameters);

				if (terminal_array != null)
				{
					for (int key = 0; key < terminal_array.TerminalsListLength; key++)
					{
						Terminal terminal = terminal_array.TerminalsList[key] as Terminal;

						if (terminal != null)
						{
							if (terminal.AttachedVariable != null)		// the variable could have been deleted
							{
								FunctionNode arrivee = terminal.AttachedVariable.ParentNode;
								// Nodes of the user node being evaluated are skipped here, so they
								// are not evaluated again as if they were separate sources.
								if ((arrivee != null) && (arrivee != expression) && (arrivee.MemberOfUserNode != expression))
								{
									// The generation is set before recursing. This stops the
									// recursion on cycles and avoids evaluating the same node
									// twice in one pass.
									if (arrivee.Generation != generation)
									{
										arrivee.Generation = generation;
										DoEvaluation(arrivee, environment);
									}
								}
							}
						}
					}
				}
			}


			try
			{
				// A node that throws keeps its previous outputs. Evaluation goes on with the other
				// nodes.
				expression.Evaluate(environment);
			}
			catch
			{
			}

			// Manual outputs take priority to the ones coming from terminal variables
			// Otherwise, they are reset to the current value at the end of each evaluation
			expression.ReplaceManualOutputs();

			// Set even when Evaluate threw, so a failed node is not tried again in the same
			// generation.
			expression.Generation = environment.CurrentGeneration;
		}


		//
		// Recursively evaluates all arrivee expressions for all inputs and finally generates code for expression (= tree of expressions).
		internal static void DoGeneration(FunctionNode expression, Environment environment, Platforms.ICodeGenerator code_generator, RALROVO.EvaluationEngine.FBD.Platforms.CodeGeneration code_type)
		{
			uint generation = environment.CurrentGeneration;

			//
			// Inputs and parameters are always static, however, we consider them as dynamic for this (future-safe) purpose
			//
			for (int input = 0; input < 2; input++)		// 0 - inputs, 1 - parameters
			{
				TerminalCollection terminal_array = (input == 0 ? expression.Inputs : expression.Parameters);

				if (terminal_array != null)
				{
					for (int key = 0; key < terminal_array.TerminalsListLength; key++)
					{
						Terminal terminal = terminal_array.TerminalsList[key] as Terminal;

						if (terminal != null)
						{
							if (terminal.AttachedVariable != null)		// the variable could have been deleted
							{
								FunctionNode arrivee = terminal.AttachedVariable.ParentNode;
								if ((arrivee != null) && (arrivee != expression) && (arrivee.MemberOfUserNode != expression))
								{
									// Same visit-once rule as in evaluation. The generation
									// counter decides which nodes already have code in this pass.
									if (arrivee.Generation != generation)
									{
										arrivee.Generation = generation;
										DoGeneration(arrivee, environment, code_generator, code_type);
									}
								}
							}
						}
					}
				}
			}

			switch (code_type)
			{
				case RALROVO.EvaluationEngine.FBD.Platforms.CodeGeneration.InitializationCode:
					code_generator.GenerateInitializationCode(expression);
					break;

				case RALROVO.EvaluationEngine.FBD.Platforms.CodeGeneration.EvaluationCode:
					code_generator.GenerateEvaluationCode(expression);
					break;
			}

			expression.Generation = environment.CurrentGeneration;
		}



		public void GenerateCode(Platforms.ICodeGenerator code_generator)
		{
			// Reinitializing resets the environment and the generation counter, so the
			// initialization pass visits every node.
			InitializeEnvironment(false, null);

			code_generator.Initialize();

			// run initialization code first
			m_expression_groups.GenerateCode(this, code_generator, Platforms.CodeGeneration.InitializationCode);

			// A new generation is needed between the two passes. Without it, every node would keep
			// the generation of the initialization pass and emit no evaluation code.
			NewGeneration();

			// run evaluation code next
			m_expression_groups.GenerateCode(this, code_generator, Platforms.CodeGeneration.EvaluationCode);

			code_generator.GenerationDone();
		}



		//
		// Generates code for just one expression.
		//
		public void GenerateCodeForSingleExpression(FunctionNode expression, Platforms.ICodeGenerator code_generator, Platforms.CodeGeneration code_type)
		{
			DoGeneration(expression, m_environment, code_generator, code_type);
		}



		//
		// Updates variables upon the node rename.
		//
		public void NodeRenamed(FunctionNode node)
		{
			m_variables.RenameNodeVariables(node);
		}


		//
		// Deletes node variables from the storage. This must be performed upon the 
		// node deletion.
		//
		public void NodeDeleted(FunctionNode node)
		{
			m_variables.DeleteNodesVariables(node);
		}



		public void ClearAll(bool hw_variables, bool variables, bool expressions)
		{
			m_variables.ClearAll(hw_variables, variables);

			if (expressions)
			{
				m_expression_groups.ClearAllExpressions();
			}
		}
	}
}
