/*
 * Writes a named function-block expression to XML and rebuilds one from it. Saving starts at the
 * root node and writes a FunctionNode element with its library GUID, type, GUID, names, properties
 * and terminal sections. It then follows the slave terminals of its inputs and parameters to the
 * nodes that feed them and writes those as sibling elements. ExpressionsGroups keeps the registry
 * of saved nodes, so each node GUID is written once. Loading reads those siblings in order,
 * creates each node, restores its terminals and properties, and registers variables in the
 * engine's storage. The first node read becomes the returned root.
 */
using System;
using System.Collections;
using System.Xml;
using System.Reflection;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.EvaluationEngine.FBD
{
	/// <summary>
	/// Pairs a name with the root FunctionNode of an expression graph. Both are set by the
	/// constructor and only exposed read-only.
	/// </summary>
	public class ExpressionItem
	{
		private string m_name;
		/// <summary>
		/// Root of the graph. SaveToXML writes nothing at all when this node's GUID is already in
		/// the saved-node registry.
		/// </summary>
		private FunctionNode m_expression;

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		public FunctionNode Expression
		{
			get
			{
				return m_expression;
			}
		}

		public ExpressionItem(String name, FunctionNode expression)
		{
			m_name = name;
			m_expression = expression;
		}
		
		/// <summary>
		/// Walks upstream. For every SlaveTerminal whose attached variable has a ParentNode, it
		/// writes that producing node through SaveExpressionToXML. It skips terminals attached
		/// indirectly and producers that are user node members. Entries that are not SlaveTerminals
		/// are ignored, and a null collection writes nothing.
		/// </summary>
		private void SaveConnectedNodesToXML(XmlWriter text_writer, NodeCreationParameters node_creation_params, TerminalCollection terminals)
		{
			if (terminals == null)
				return;

			foreach (DictionaryEntry pair in terminals)
			{
				SlaveTerminal term = pair.Value as SlaveTerminal;

				if (term != null)
					if (term.AttachedVariable != null)
						if (term.AttachedVariable.ParentNode != null)
							if (!term.AttachedIndirectly && !term.AttachedVariable.ParentNode.IsUserNodeMember)
								SaveExpressionToXML(text_writer, node_creation_params, term.AttachedVariable.ParentNode);
			}
		}

		/// <summary>
		/// Writes one wrapper element named after the terminal type, such as "Inputs", which the
		/// loader's switch matches by name. Each Terminal saves itself with the node name and a dot
		/// as prefix, so node "Add1" passes "Add1.". A null collection writes no element at all,
		/// not even an empty one.
		/// </summary>
		private void SaveTerminals(XmlWriter text_writer, FunctionNode base_node, TerminalType term_type, TerminalCollection terminals)
		{
			if (terminals == null)
				return;

			text_writer.WriteStartElement(term_type.ToString());

			foreach (DictionaryEntry pair in terminals)
			{
				Terminal term = pair.Value as Terminal;

				if (term != null)
					term.SaveToXML(text_writer, base_node.NodeName + ".");
			}

			text_writer.WriteEndElement();
		}

		private void SaveTerminalConfiguration(XmlWriter text_writer, FunctionNode base_node)
		{
			SaveTerminals(text_writer, base_node, TerminalType.Inputs, base_node.Inputs);

			// The check is on the exact runtime type, so only a VariableBindingNode itself is
			// limited to its Inputs section.
			if (base_node.GetType() != typeof(Variables.VariableBindingNode))
			{
				SaveTerminals(text_writer, base_node, TerminalType.Parameters, base_node.Parameters);
				SaveTerminals(text_writer, base_node, TerminalType.Outputs, base_node.Outputs);
			}
		}

		/// <summary>
		/// Binding nodes get Guid.Empty because the loader builds them directly from the type name
		/// and never looks up their library. All other nodes report the GUID the plugin manager
		/// gives for their assembly.
		/// </summary>
		private Guid RetrieveAssemblyGuid(BoxPluginsManipulation bm, FunctionNode node)
		{
			if (node.GetType() == typeof(Variables.VariableBindingNode))
				return Guid.Empty;

			return bm.GetAssemblyGuid(node.GetType().Assembly);
		}

        /// <summary>
        /// The registry check makes a node shared by several consumers, or reached again through a
        /// feedback loop, appear only once in the output.
        /// </summary>
        private void SaveExpressionToXML(XmlWriter text_writer, NodeCreationParameters node_creation_params, FunctionNode base_node)
        {
            if (ExpressionsGroups.SavedNodeRegistered(base_node.GUID))
                return;

            // Registration has to happen before the upstream recursion below. Otherwise a loop
            // leading back to this node would recurse without end.
            ExpressionsGroups.RegisterSavedNode(base_node.GUID, null);

            text_writer.WriteStartElement("FunctionNode");
            text_writer.WriteAttributeString("LibraryGUID", XmlConvert.ToString(RetrieveAssemblyGuid(node_creation_params.BoxManipulation, base_node)));
            text_writer.WriteAttributeString("Type", base_node.GetType().FullName);
            text_writer.WriteAttributeString("GUID", XmlConvert.ToString(base_node.GUID));
            text_writer.WriteAttributeString("Name", base_node.NodeName);
            text_writer.WriteAttributeString("NamePrefix", base_node.VariableNamePrefix);

            text_writer.WriteStartElement("Properties");
            base_node.SaveToXML(text_writer);
            text_writer.WriteEndElement();

            SaveTerminalConfiguration(text_writer, base_node);

            // The element is closed before the upstream nodes are written. This makes the output a
            // flat list of FunctionNode siblings inside Expression, which is the shape the loader
            // iterates over.
            text_writer.WriteEndElement();

            SaveConnectedNodesToXML(text_writer, node_creation_params, base_node.Inputs);
            SaveConnectedNodesToXML(text_writer, node_creation_params, base_node.Parameters);
        }

		/// <summary>
		/// Public save entry. If another traversal has already written the root node, no Expression
		/// element is produced at all.
		/// </summary>
		public void SaveToXML(XmlWriter text_writer, NodeCreationParameters node_creation_params)
		{
            if (ExpressionsGroups.SavedNodeRegistered(m_expression.GUID))
                return;

			text_writer.WriteStartElement("Expression");
			text_writer.WriteAttributeString("Name", m_name);

			SaveExpressionToXML(text_writer, node_creation_params, m_expression);

			text_writer.WriteEndElement();
        }

        /// <summary>
        /// Restores Status, Negated and AttachedIndirectly from attributes. Status defaults to
        /// Enabled. If parsing Status throws, the catch keeps that default and leaves the flags
        /// untouched. If a later step throws, the parsed status is still applied.
        /// </summary>
        private static void SetTerminalProperties(Terminal terminal, XmlReader terminal_node_reader)
        {
            string status_string = Auxiliary.StringFromXMLAttribute(terminal_node_reader, "Status");
            TerminalStatus terminal_status = TerminalStatus.Enabled;

            try
            {
                terminal_status = (TerminalStatus)Auxiliary.EnumParse(typeof(TerminalStatus), status_string);

                SlaveTerminal slave_term = Terminal.SafeTypeCastToSlaveTerminal(terminal);

                if (slave_term != null)
                {
                    string negation_string = Auxiliary.StringFromXMLAttribute(terminal_node_reader, "Negated");
                    string indirect_attach_string = Auxiliary.StringFromXMLAttribute(terminal_node_reader, "AttachedIndirectly");

                    // A flag is true only when the attribute equals XmlConvert's text for true,
                    // which is "true". A missing or different value gives false.
                    if (negation_string == XmlConvert.ToString(true))
                        slave_term.Negated = true;
                    else
                        slave_term.Negated = false;

                    if (indirect_attach_string == XmlConvert.ToString(true))
                        slave_term.AttachedIndirectly = true;
                    else
                        slave_term.AttachedIndirectly = false;
                }
            }
            catch
            { }

            terminal.Status = terminal_status;
        }

        /// <summary>
        /// Builds a variable from a Variable element. It reads the name, unit, type name and GUID,
        /// then lets the new variable read the rest of its own XML.
        /// </summary>
        private static IVariable CreateVariableItemFromSelfValue(XmlReader variable_node_reader, ImportMappings import_mappings)
        {
            string var_name = Auxiliary.StringFromXMLAttribute(variable_node_reader, "Name");
            string unit = Auxiliary.StringFromXMLAttribute(variable_node_reader, "Unit");
            string type_string = Auxiliary.StringFromXMLAttribute(variable_node_reader, "Type");
            string var_guid_string = Auxiliary.StringFromXMLAttribute(variable_node_reader, "GUID");

            Type var_type = IVariable.GetVariableType(type_string);

            if (var_type == null)
            {
                // These fallbacks compare the stored type name with the full type name of the two
                // value classes. Any other unresolved name leaves var_type null when it is passed
                // to CreateVariable.
                if (type_string == typeof(TPGValue).ToString())
                    var_type = typeof(TPGValue);

                if (type_string == typeof(ByteArrayValue).ToString())
                    var_type = typeof(ByteArrayValue);
            }

            // The GUID attribute must hold a valid GUID, because the Guid constructor throws on
            // empty or malformed text.
            Guid var_guid = new Guid(var_guid_string);

            if (import_mappings != null)
                var_guid = import_mappings.CreateAndAddNewGUID(var_guid);

            IVariable var_item = IVariable.CreateVariable(var_name, unit, var_guid, var_type, null);

            var_item.LoadFromXML(variable_node_reader, false);

            return var_item;
        }

		/// <summary>
		/// Reads forward until the end tag of the element the reader started on, such as
		/// DefaultValue. Only the first non-empty Variable element is used. It is created,
		/// prefixed, wrapped in a VariableItem owned by the terminal's parent node with the given
		/// origin, and inserted into storage under its GUID. The method returns null when there is
		/// no such element.
		/// </summary>
		private static IVariable RegisterVariables(XmlReader value_node_reader, Terminal terminal, string variable_name_prefix, VariableOrigin origin, VariablesStorage variables_storage, ImportMappings import_mappings)
		{
			IVariable variable_in_default_value = null;

			string default_value_local_name = value_node_reader.LocalName;

			while (Auxiliary.ReadAndMoveToContent(value_node_reader))
			{
				if (value_node_reader.NodeType == XmlNodeType.Element && !value_node_reader.IsEmptyElement)
				{
					if (value_node_reader.LocalName == "Variable" && variable_in_default_value == null)
                    {
						variable_in_default_value = CreateVariableItemFromSelfValue(value_node_reader, import_mappings);
						// With prefix "Add1" and stored name "Out", the variable becomes
						// "Add1.Out".
						variable_in_default_value.Name = variable_name_prefix + "." + variable_in_default_value.Name;
						VariableItem new_variable = new VariableItem(variable_in_default_value, terminal.ParentNode, origin);

                        variables_storage.InsertVariable(variable_in_default_value.GUID, new_variable);
                    }
				}

				// Stopping at the matching end tag leaves the reader where the caller expects it,
				// so the caller resumes after this value block.
				if (value_node_reader.LocalName == default_value_local_name && value_node_reader.NodeType == XmlNodeType.EndElement)
					break;
			}

			return variable_in_default_value;
		}

        /// <summary>
        /// Scans the children of one Terminal element until its end tag. DefaultValue is registered
        /// with the caller's origin. ComputedValue and OutputMode are read only for output
        /// terminals and get fixed origins.
        /// </summary>
        private static void LoadDefaultValues(Terminal terminal, string variable_name_prefix, XmlReader terminal_definition_reader, NodeCreationParameters node_creation_parameters, VariableOrigin origin, ImportMappings import_mappings)
        {
            while (Auxiliary.ReadAndMoveToContent(terminal_definition_reader))
            {
                if (terminal_definition_reader.NodeType == XmlNodeType.Element && !terminal_definition_reader.IsEmptyElement)
                {
                    if (terminal_definition_reader.LocalName == "DefaultValue")
                        terminal.DefaultValue = RegisterVariables(terminal_definition_reader, terminal, variable_name_prefix, origin, node_creation_parameters.Engine.Variables, import_mappings);

                    if (Terminal.SafeTypeCastToOutputTerminal(terminal) != null)
                    {
                        if (terminal_definition_reader.LocalName == "ComputedValue")
                            terminal.AttachedVariable = RegisterVariables(terminal_definition_reader, terminal, variable_name_prefix, VariableOrigin.OutputAutomaticValue, node_creation_parameters.Engine.Variables, import_mappings);

                        // The "as" cast means an OutputMode variable that is not an Int64Variable
                        // sets OutputMode to null.
                        if (terminal_definition_reader.LocalName == "OutputMode")
                            Terminal.SafeTypeCastToOutputTerminal(terminal).OutputMode = RegisterVariables(terminal_definition_reader, terminal, variable_name_prefix, VariableOrigin.OutputMode, node_creation_parameters.Engine.Variables, import_mappings) as Int64Variable;
                    }
                }

                if (terminal_definition_reader.LocalName == "Terminal" && terminal_definition_reader.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Restores a single terminal from its XML element. When the name lookup gave null, nothing
        /// is read and the reader is not advanced.
        /// </summary>
        private static void LoadBasicTerminal(XmlReader terminal_node_reader, Terminal terminal, string variable_name_prefix, NodeCreationParameters node_creation_parameters, VariableOrigin origin, ImportMappings import_mappings, bool can_load_default_values)
        {
            string attached_var_string = Auxiliary.StringFromXMLAttribute(terminal_node_reader, "AttachedVariable");

            if (terminal != null)
            {
                // A missing or empty attribute gives Guid.Empty. That value still goes through the
                // import mapping, so the terminal gets whatever the mapping returns for it.
                Guid attached_var_guid = (attached_var_string != "" ? new Guid(attached_var_string) : Guid.Empty);

                if (import_mappings != null)
                    attached_var_guid = import_mappings.CreateAndAddNewGUID(attached_var_guid);

                terminal.VariableAccessGUID = attached_var_guid;

                SetTerminalProperties(terminal, terminal_node_reader);

                // Inputs never read nested values. can_load_default_values is false for a
                // self-closing element; reading children there would run past it into the
                // following terminals' elements.
                if (!terminal.IsInput)
                {
                    if (can_load_default_values)
                        LoadDefaultValues(terminal, variable_name_prefix, terminal_node_reader, node_creation_parameters, origin, import_mappings);
                }
            }
        }

		/// <summary>
		/// Resets every terminal to Disabled, unattached and not negated, so a terminal missing
		/// from the XML stays disconnected. It then loads each Terminal and TransparentTerminal
		/// element up to the end of this section. It returns the non-input terminals whose values
		/// still need registering.
		/// </summary>
		private static TerminalCollection LoadTerminals(FunctionNode function_node, XmlReader terminal_definitions_reader, TerminalCollection terminals, NodeCreationParameters node_creation_parameters, VariableOrigin origin, ImportMappings import_mappings)
		{
            // make everything disconnected by default, compatibility break from prior terminal implementation
            foreach (DictionaryEntry pair in terminals)
            {
                Terminal term = pair.Value as Terminal;

                if (term != null)
                {
                    term.Status = TerminalStatus.Disabled;
                    term.VariableAccessGUID = Guid.Empty;

                    InputTerminal input_term = Terminal.SafeTypeCastToInputTerminal(term);

                    if (input_term != null)
                        input_term.Negated = false;
                }
            }

			string terminal_local_name = terminal_definitions_reader.LocalName;

			while (Auxiliary.ReadAndMoveToContent(terminal_definitions_reader))
			{
                // Only elements that carry attributes are considered. Child elements such as value
                // blocks are consumed by the nested readers rather than here.
                if (terminal_definitions_reader.NodeType == XmlNodeType.Element && terminal_definitions_reader.HasAttributes)
                {
                    bool can_load_default_values = !terminal_definitions_reader.IsEmptyElement;

                    if (terminal_definitions_reader.LocalName == "Terminal")
                    {
                        string terminal_name = Auxiliary.StringFromXMLAttribute(terminal_definitions_reader, "Name");

                        LoadBasicTerminal(terminal_definitions_reader, terminals[terminal_name], function_node.NodeName, node_creation_parameters, origin, import_mappings, can_load_default_values);
                    }

                    // A transparent terminal wraps nested Terminal elements that all load into the
                    // terminal found under the full name. The variable prefix is the node name
                    // plus the part of that name before the terminal's own Name. For "Inner.Gain"
                    // with Name "Gain", LastIndexOf gives 6 and Substring(0, 5) gives "Inner", so
                    // the prefix is "Add1.Inner".
                    if (terminal_definitions_reader.LocalName == "TransparentTerminal")
                    {
                        string transparent_terminal_name = Auxiliary.StringFromXMLAttribute(terminal_definitions_reader, "Name");
                        Terminal transparent_terminal = Terminal.SafeTypeCastToBasicTerminal(terminals[transparent_terminal_name]);

                        while (Auxiliary.ReadAndMoveToContent(terminal_definitions_reader))
                        {
                            if (terminal_definitions_reader.NodeType == XmlNodeType.Element && !terminal_definitions_reader.IsEmptyElement)
                            {
                                if (terminal_definitions_reader.LocalName == "Terminal")
                                    LoadBasicTerminal(terminal_definitions_reader, terminals[transparent_terminal_name], function_node.NodeName + "." + transparent_terminal_name.Substring(0, transparent_terminal_name.LastIndexOf(transparent_terminal.Name) - 1), node_creation_parameters, origin, import_mappings, can_load_default_values);
                            }

                            if (terminal_definitions_reader.LocalName == "TransparentTerminal" && terminal_definitions_reader.NodeType == XmlNodeType.EndElement)
                                break;
                        }
                    }
                }

				if (terminal_definitions_reader.LocalName == terminal_local_name && terminal_definitions_reader.NodeType == XmlNodeType.EndElement)
					break;
			}

			// Collects terminals whose values have no identity from the XML.
			TerminalCollection orphan_terminals = new TerminalCollection();

			foreach (DictionaryEntry pair in terminals)
			{
				Terminal term = pair.Value as Terminal;

				if (term != null && !term.IsInput)
				{
					bool need_to_continue = false;

					if (term.DefaultValue != null)
					{
						// A default value still carrying Guid.Empty did not get its GUID from a
						// loaded Variable element, so the caller has storage register it.
						if (term.DefaultValue.GUID == Guid.Empty)
						{
							orphan_terminals.AddTerminal(term);
							// This flag stops an output that is already collected for its default
							// value from being added a second time for its attached variable.
							need_to_continue = true;
						}
					}

					if (!need_to_continue && term.IsOutput && term.AttachedVariable != null)
						if (term.AttachedVariable.GUID == Guid.Empty)
						{
							orphan_terminals.AddTerminal(term);
						}
				}
			}

			return orphan_terminals;
		}

        /// <summary>
        /// Handles the children of one FunctionNode element up to its end tag. Inputs, Parameters
        /// and Outputs go through LoadTerminals, and Properties goes to the node's own LoadFromXML
        /// together with the engine. Orphan terminals are handed to storage for registration after
        /// each section.
        /// </summary>
        private static void LoadAndRegisterTerminalConfiguration(FunctionNode function_node, NodeCreationParameters node_creation_parameters, XmlReader function_node_definition_reader, ImportMappings import_mappings)
		{
			while (Auxiliary.ReadAndMoveToContent(function_node_definition_reader))
			{
				if (function_node_definition_reader.NodeType == XmlNodeType.Element && !function_node_definition_reader.IsEmptyElement)
				{
					TerminalCollection orphan_terminals = null;

					switch (function_node_definition_reader.LocalName)
					{
						case "Inputs":

							orphan_terminals = LoadTerminals(function_node,
																function_node_definition_reader,
																function_node.Inputs,
																node_creation_parameters,
																VariableOrigin.InputDefault,
																import_mappings);

                            if (orphan_terminals.Count > 0)
                                node_creation_parameters.Engine.Variables.RegisterTerminals(function_node, orphan_terminals, VariableOrigin.InputDefault);

                            break;

						case "Parameters":

							orphan_terminals = LoadTerminals(function_node,
																function_node_definition_reader, 
																function_node.Parameters, 
																node_creation_parameters,
                                                                VariableOrigin.ParameterDefault,
                                                                import_mappings);

                            if (orphan_terminals.Count > 0)
                                node_creation_parameters.Engine.Variables.RegisterTerminals(function_node, orphan_terminals, VariableOrigin.ParameterDefault);

                            break;

						case "Outputs":

							orphan_terminals = LoadTerminals(function_node,
																function_node_definition_reader,
																function_node.Outputs,
																node_creation_parameters,
																VariableOrigin.OutputManualValue,
																import_mappings);

                            if (orphan_terminals.Count > 0)
                            {
                                // Orphan outputs are registered once for each of the three output
                                // origins: manual value, automatic value and mode.
                                node_creation_parameters.Engine.Variables.RegisterTerminals(function_node, orphan_terminals, VariableOrigin.OutputManualValue);
                                node_creation_parameters.Engine.Variables.RegisterTerminals(function_node, orphan_terminals, VariableOrigin.OutputAutomaticValue);
                                node_creation_parameters.Engine.Variables.RegisterTerminals(function_node, orphan_terminals, VariableOrigin.OutputMode);
                            }

                            break;

						case "Properties":

							function_node.LoadFromXML(function_node_definition_reader, node_creation_parameters.Engine);
							break;
					}
				}

				if (function_node_definition_reader.LocalName == "FunctionNode" && function_node_definition_reader.NodeType == XmlNodeType.EndElement)
					break;
			}
		}

		/// <summary>
		/// Reads each non-empty FunctionNode element inside Expression until the Expression end
		/// tag. Because the saver writes the root first, the first node created here is returned as
		/// the root.
		/// </summary>
		private static FunctionNode LoadStuffFromInsideXML(Hashtable loaded_nodes, NodeCreationParameters node_creation_parameters, ExpressionItemsList parent_list, XmlReader expression_item_reader, ImportMappings import_mappings)
		{
			FunctionNode root_node = null;

			while (Auxiliary.ReadAndMoveToContent(expression_item_reader))
			{
				if (expression_item_reader.NodeType == XmlNodeType.Element && !expression_item_reader.IsEmptyElement)
                {
                    if (expression_item_reader.LocalName == "FunctionNode")
                    {
                        // The GUID and LibraryGUID attributes must both parse, otherwise the Guid
                        // constructor throws.
                        Guid node_guid = new Guid(Auxiliary.StringFromXMLAttribute(expression_item_reader, "GUID"));
                        Guid library_guid = new Guid(Auxiliary.StringFromXMLAttribute(expression_item_reader, "LibraryGUID"));
                        string node_type_string = Auxiliary.StringFromXMLAttribute(expression_item_reader, "Type");
                        string node_name = Auxiliary.StringFromXMLAttribute(expression_item_reader, "Name");
                        string node_name_prefix = Auxiliary.StringFromXMLAttribute(expression_item_reader, "NamePrefix");

                        if (import_mappings != null)
                            node_guid = import_mappings.CreateAndAddNewGUID(node_guid);

                        FunctionNode node = null;

                        // The exact full type name matches what the saver writes from
                        // GetType().FullName. Such a node is created without consulting the plugin
                        // manager.
                        if (node_type_string == "RALROVO.EvaluationEngine.FBD.Variables.VariableBindingNode")
                            node = new VariableBindingNode(node_guid);
                        else
                            node = node_creation_parameters.BoxManipulation.CreateNode(library_guid, node_type_string, node_guid);

                        if (node != null)
                        {
                            node.NodeName = node_name;
                            node.VariableNamePrefix = node_name_prefix;

                            LoadAndRegisterTerminalConfiguration(node, node_creation_parameters, expression_item_reader, import_mappings);

                            if (root_node == null)
                                root_node = node;

                            // Nodes are keyed by their GUID after any import mapping.
                            // Hashtable.Add throws if the same GUID was already loaded into this
                            // table.
                            loaded_nodes.Add(node_guid, node);
                        }
                        else
                            throw new ApplicationException(string.Format("Installed libraries don't contain the node {0} of the type {1} from the library {2}", node_name, node_type_string, library_guid));
                    }
                }

				if (expression_item_reader.LocalName == "Expression" && expression_item_reader.NodeType == XmlNodeType.EndElement)
					break;
			}

			return root_node;
		}

		/// <summary>
		/// Public load entry. It returns the root node, or null when the Expression element
		/// contains no FunctionNode.
		/// </summary>
		public static FunctionNode LoadFromXML(Hashtable loaded_nodes, NodeCreationParameters node_creation_params, ExpressionItemsList parent_list, XmlReader expression_item_reader, ImportMappings import_mappings)
		{
			FunctionNode root_node = LoadStuffFromInsideXML(loaded_nodes, node_creation_params, parent_list, expression_item_reader, import_mappings);

			return root_node;
		}
	}
}
