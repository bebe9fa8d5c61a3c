/*
 * Keeps engine variables in one Hashtable keyed by access GUID: fixed system variables created at
 * construction, and variables registered from a function node's terminals. Entries enter through
 * InsertVariable, directly or via RegisterNodeVariables. They are later renamed, replaced or
 * removed by GUID or by owning node, and each successful change raises the matching event after
 * the table or item has changed. Bulk removals first collect matching items into a list and delete
 * them afterwards, because the table must not change while it is enumerated. Two writers serialize
 * parts of the store to XML: the plain project variables and the list of OPC-visible GUIDs.
 * Deriving from MarshalByRefObject lets another application domain use the store by reference.
 */
using System;
using System.Collections;
using System.Xml;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using RALROVO.EvaluationEngine.FBD.Variables;


namespace RALROVO.EvaluationEngine.FBD.Variables
{

	#region class VariablesStorage

	/// <summary>
	/// This class is responsible for creating and maintaining variables in the entire project using the Engine
	/// </summary>
	public class VariablesStorage : MarshalByRefObject, IEnumerable
	{
		#region PUBLIC FIELDS

        /// <summary>
        /// Fixed access keys of the system variables that CreateSystemVariables builds. Each of
        /// these 24 GUIDs is used there exactly once, so code holding one can fetch that variable
        /// through the indexer without knowing its name.
        /// </summary>
        public static readonly Guid RTC_GUID = new Guid("DEA651C3-8748-4D0D-B0A4-FA64AF79BED4");
        public static readonly Guid RTC_UTC_GUID = new Guid("BB1A7256-AE0B-4421-A984-29AC312B3896");
        public static readonly Guid RTC_DAYLIGHT_GUID = new Guid("3FA9384D-B2DF-4719-BA9B-98DFE3D47FD4");
        public static readonly Guid ALARM_INDICATOR_MODE_MANUAL_GUID = new Guid("8E8B5BB1-BF75-44cd-939B-7E90B0019BAD");
        public static readonly Guid ALARM_INDICATOR_MANUAL_STATE_GUID = new Guid("04E06DB5-CD2C-478d-994F-5A5641406674");
        public static readonly Guid ALARM_COUNT_ACTIVE_GUID = new Guid("3B7E4E57-E6F0-4af6-A5D5-D1475ED30704");
        public static readonly Guid ALARM_COUNT_ACKNOWLEDGED_GUID = new Guid("5BB808EB-E56A-4772-96A9-643FE4746605");
        public static readonly Guid ALARM_COUNT_MEMORY_GUID = new Guid("1DD542E3-06DB-48bb-8F7D-7AF361AC420F");
        public static readonly Guid STOP_REQUEST_GUID = new Guid("2052F934-8D59-4896-83E6-1FEE3465372C");
        public static readonly Guid STOP_ALLOWED_GUID = new Guid("7CAD12A9-41C5-480b-8C68-F4501DC1CFDA");
        public static readonly Guid WAIT_FOR_APPLICATION_STOP_GUID = new Guid("1551A85F-7DA9-4218-BAAB-1F13CAE55A95");
        public static readonly Guid SOFTPLC_PROXY_STATUS_GUID = new Guid("D87D48E9-141F-4fea-8DF7-2C3CD19BE549");
        public static readonly Guid RCWARE_DB_STATUS_GUID = new Guid("B466DF63-D371-43b4-92B0-D163AA3EFD32");
        public static readonly Guid RCWARE_DB_SAVING_ENABLED = new Guid("FEE04DD6-1509-4085-9741-AC2BFEBFA8B6");
        public static readonly Guid RCWARE_DB_SAVE_NOW = new Guid("8A274314-E1C5-4136-8E78-53FDEB274554");
        public static readonly Guid RUN_MODE_GUID = new Guid("E332BD69-FFDA-4509-93B5-A795EE73434E");
        public static readonly Guid COMM_BLOCK_GUID = new Guid("112C4CAB-4725-4e01-B717-1E3DC6579EED");        
        public static readonly Guid CORRECT_VALUES_LOADED_GUID = new Guid("F1BE158F-B87C-4599-92EA-62ECBF86419E");
        public static readonly Guid LOGGER_ENABLE = new Guid("06EA8095-93DA-4744-ABCC-2C02F988BC4E");
        public static readonly Guid LOGGER_LOGFACILITIES = new Guid("18CAA2E6-8949-4631-86C3-3460BFD96D11");
        public static readonly Guid LOGGER_LOGLEVEL = new Guid("18572E06-3234-4F2B-B009-86BC1F8E1295");
        public static readonly Guid FORCE_SAVE_VALUES = new Guid("AE9D3AEC-A7D1-4BFF-9D94-DE977067EFEE");
        public static readonly Guid VALUES_LAST_SAVE_TIME = new Guid("4CE3543C-B682-4E35-B71E-5DC69C60C7B0");
        public static readonly Guid ALARM_SERVER_STATUS_GUID = new Guid("1F20F444-663D-42e6-A77B-CC0AC6084AEC");

        /// <summary>
        /// Raised synchronously on the calling thread with the affected VariableItem, only after
        /// the change has been applied. Every raise is preceded by a null check, so the store works
        /// with no subscribers.
        /// </summary>
        public event VariableActionDelegate OnVariableAdded;
		public event VariableActionDelegate OnVariableRenamed;
		public event VariableActionDelegate OnVariableRemoved;
		public event VariableActionDelegate OnVariableReplaced;
		/// <summary>
		/// Raised only by LaunchNodeEdited; no other member of the store raises it.
		/// </summary>
		public event NodeActionDelegate OnNodeEdited;

		#endregion PUBLIC FIELDS


		//PRIVATE FIELDS =========================================================================

		private Hashtable m_variables_store;

		//CONSTRUCTORS ===========================================================================

		/// <summary>
		/// Default constructor
		/// </summary>
		public VariablesStorage()
		{
			// The table must exist before CreateSystemVariables runs, because every system
			// variable is inserted through InsertVariable.
			m_variables_store = new Hashtable();
			// No handler can be attached before the constructor returns, so the system variables
			// are added without any OnVariableAdded notification.
			CreateSystemVariables();
		}

		/// <summary>
		/// Create and register internal variables
		/// </summary>
		private void CreateSystemVariables()
		{
			// RTC Variable
			DateTimeVariable rtc_var = new DateTimeVariable("System.RTC", "", RTC_GUID, DateTime.Now);
			// The SW system type set on this and every variable below keeps them out of SaveToXML
			// and out of the variables group of ClearAll. Rename and Remove also leave them alone
			// unless their override flag is true.
			rtc_var.SystemType = SystemVariableType.SW;
			// Registered under its fixed GUID, so the access key equals the variable's own GUID,
			// which Replace depends on when it looks up by engine_var.GUID.
			this.InsertVariable(rtc_var.GUID, new VariableItem(rtc_var));

			// RTC UTC Variable
			rtc_var = new DateTimeVariable("System.RTCUTC", "", RTC_UTC_GUID, DateTime.UtcNow);
			rtc_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_var.GUID, new VariableItem(rtc_var));

			// RTC Daylight
			BoolVariable rtc_bool_var = new BoolVariable("System.RTCDaylight", "", RTC_DAYLIGHT_GUID, TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.UtcNow));
			rtc_bool_var.SystemType = SystemVariableType.SW;
            this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// Wait for application to stop
			rtc_bool_var = new BoolVariable("System.WaitForApplicationStop", "", WAIT_FOR_APPLICATION_STOP_GUID, false);
			rtc_bool_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// Stop request
			rtc_bool_var = new BoolVariable("System.StopRequest", "", STOP_REQUEST_GUID, false);
			rtc_bool_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// Stop allowed
            rtc_bool_var = new BoolVariable("System.StopAllowed", "", STOP_ALLOWED_GUID, false);
			rtc_bool_var.SystemType = SystemVariableType.SW;
            this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// Alarm indicator manual state
			rtc_bool_var = new BoolVariable("System.Alarms.IndicatorManualState", "", ALARM_INDICATOR_MANUAL_STATE_GUID, false);
			rtc_bool_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// Alarm indicator mode manual
			rtc_bool_var = new BoolVariable("System.Alarms.IndicatorModeManual", "", ALARM_INDICATOR_MODE_MANUAL_GUID, false);
			rtc_bool_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// Alarms acknowledged count
			Int64Variable rtc_int_var = new Int64Variable("System.Alarms.AcknowledgedCount", "", ALARM_COUNT_ACKNOWLEDGED_GUID, 0);
			rtc_int_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_int_var.GUID, new VariableItem(rtc_int_var));

			// Alarms active count
			rtc_int_var = new Int64Variable("System.Alarms.ActiveCount", "", ALARM_COUNT_ACTIVE_GUID, 0);
			rtc_int_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_int_var.GUID, new VariableItem(rtc_int_var));

			// Alarms memory count
			rtc_int_var = new Int64Variable("System.Alarms.MemoryCount", "", ALARM_COUNT_MEMORY_GUID, 0);
			rtc_int_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_int_var.GUID, new VariableItem(rtc_int_var));

			// Run mode
			rtc_int_var = new Int64Variable("System.RunMode", "", RUN_MODE_GUID, 0L);
			rtc_int_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_int_var.GUID, new VariableItem(rtc_int_var));

			// SoftPLCProxy Status
			//  Value -2 means that status was not yet checked
			//  Value -1 means that proxy could not be activated
			//  Value 0 means that proxy is started but not connected to plc
			//  Value 1 means that proxy is started but offline
			//  Value 2 means that proxy is started and connected
			rtc_int_var = new Int64Variable("System.SoftPLCProxy.Status", "", SOFTPLC_PROXY_STATUS_GUID, -2L);
			rtc_int_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_int_var.GUID, new VariableItem(rtc_int_var));

			// RCWareDB Status
			//  Value -2 means that status was not yet checked
			//  Value -1 means that database could not be opened
			//  Value 0 means that database is opened
			rtc_int_var = new Int64Variable("System.RcWareDB.Status", "", RCWARE_DB_STATUS_GUID, -2L);
			rtc_int_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_int_var.GUID, new VariableItem(rtc_int_var));

			// RCWareDB Value saving
            //  Value false means that value saving is disabled
            //  Value true means that value saving is enabled
            rtc_bool_var = new BoolVariable("System.RcWareDB.SavingEnabled", "", RCWARE_DB_SAVING_ENABLED, true);
			rtc_bool_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// RCWareDB Save Now Value saving
            rtc_bool_var = new BoolVariable("System.RcWareDB.SaveNow", "", RCWARE_DB_SAVE_NOW, false);
			rtc_bool_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// Alarm server connection status
			//  Value -1 means that the connection is not established
			//  Value 0 means that the connection is on test
			//  Value 1 means that the connection is working but is not active
			//  Value 2 means that the connection is working and is active
			rtc_int_var = new Int64Variable("System.Alarms.AlarmServerConnection.Status", "", ALARM_SERVER_STATUS_GUID, -1L);
			rtc_int_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_int_var.GUID, new VariableItem(rtc_int_var));

			// CurrentValuesLoaded
            rtc_bool_var = new BoolVariable("System.Variables.CurrentValuesLoaded", "", CORRECT_VALUES_LOADED_GUID, false);
			rtc_bool_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// COMM_BLOCK
            rtc_int_var = new Int64Variable("System.Communication.Block", "", COMM_BLOCK_GUID, 0);
			rtc_int_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_int_var.GUID, new VariableItem(rtc_int_var));

			// LOGGER_ENABLE
            rtc_bool_var = new BoolVariable("System.Logger.Enable", "", LOGGER_ENABLE, false);
			rtc_bool_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// LOGGER_LOGFACILITIES
			rtc_int_var = new Int64Variable("System.Logger.Facilities", "", LOGGER_LOGFACILITIES, -1 /*Everything*/ );
			rtc_int_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_int_var.GUID, new VariableItem(rtc_int_var));

			// LOGGER_LOGLEVEL
			rtc_int_var = new Int64Variable("System.Logger.Level", "", LOGGER_LOGLEVEL, 0x0B);
			rtc_int_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_int_var.GUID, new VariableItem(rtc_int_var));

			// FORCE_SAVE_VALUES
			rtc_bool_var = new BoolVariable("System.ForceSaveValues", "", FORCE_SAVE_VALUES, false);
			rtc_bool_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_bool_var.GUID, new VariableItem(rtc_bool_var));

			// VALUES_LAST_SAVE_TIME
			rtc_var = new DateTimeVariable("System.ValuesLastSaveTime", "", VALUES_LAST_SAVE_TIME, DateTime.UtcNow);
			rtc_var.SystemType = SystemVariableType.SW;
			this.InsertVariable(rtc_var.GUID, new VariableItem(rtc_var));

		}

		/// <summary>
		/// Writes a Variables element holding only items with SW origin and no system type. The
		/// system variables above are therefore skipped, and so are items inserted by
		/// RegisterTerminals, which carry a terminal origin. Each qualifying variable serializes
		/// itself. Hashtable order is not defined, so child order can differ between runs.
		/// </summary>
		public void SaveToXML(XmlWriter text_writer)
		{
			text_writer.WriteStartElement("Variables");
			foreach(DictionaryEntry entry in m_variables_store)
			{
				VariableItem item = entry.Value as VariableItem;
				if(item.VariableOrigin == VariableOrigin.SW && item.EngineVariable.SystemType == SystemVariableType.None)
				{
					item.EngineVariable.SaveToXML(text_writer, true, null);
				}
			}
			text_writer.WriteEndElement();
		}

		/// <summary>
		/// Writes one OPC element for each item flagged OPCVisible, holding only the engine
		/// variable's GUID in XmlConvert text form. The OPCAccess element is written even when no
		/// item qualifies.
		/// </summary>
		public void SaveOPCVariables(XmlTextWriter text_writer)
		{
			text_writer.WriteStartElement("OPCAccess");
			foreach(DictionaryEntry entry in m_variables_store)
			{
				VariableItem item = entry.Value as VariableItem;
				if(item != null && item.OPCVisible)
				{
					text_writer.WriteElementString("OPC", XmlConvert.ToString(item.EngineVariable.GUID));
				}
			}
			text_writer.WriteEndElement();
		}

		//METHODS ================================================================================

		//Private methods --------------------------------------------------------------------------

		private void ClearVariableItemsList(ArrayList to_clear)
		{
            // Removes each item by the AccessGUID that InsertVariable assigned and raises
            // OnVariableRemoved once per item, in list order. Callers build the list beforehand so
            // the table is not changed while its own enumerator is running.
            foreach (VariableItem var_item in to_clear)
            {
                m_variables_store.Remove(var_item.AccessGUID);
                if (OnVariableRemoved != null)
                    OnVariableRemoved(var_item);
            }
		}

        /// <summary>
        /// hw_variables selects items that have a communication variable or an HW system type.
        /// variables selects items with neither a system type nor a communication variable. No item
        /// can meet both tests, so with both flags true nothing is listed twice. SW system
        /// variables without a communication variable are never removed here.
        /// </summary>
        public void ClearAll(bool hw_variables, bool variables)
		{
			ArrayList work_list = new ArrayList();
			if(hw_variables)
			{
				foreach(DictionaryEntry entry in this.m_variables_store)
				{
					VariableItem item = entry.Value as VariableItem;
					if(item.CommunicationVariable != null ||
                        item.EngineVariable.SystemType == SystemVariableType.HWCommError ||
                        item.EngineVariable.SystemType == SystemVariableType.HWDependent)
						work_list.Add(item);
				}
			}
			if(variables)
			{
				foreach(DictionaryEntry entry in this.m_variables_store)
				{
					VariableItem item = entry.Value as VariableItem;
					if(item.EngineVariable.SystemType == SystemVariableType.None &&
						item.CommunicationVariable == null)
						work_list.Add(item);
				}
			}

			ClearVariableItemsList(work_list);
		}


		/// <summary>
		/// Rename 
		/// </summary>
		public void RenameNodeVariables(FunctionNode node)
		{
			// Only item properties change here, with no insertion or removal, so editing items
			// during the enumeration is allowed.
			foreach(DictionaryEntry entry in this.m_variables_store)
			{
				VariableItem item = entry.Value as VariableItem;
				if(item.ParentNode == node)
				{
					string old_name = item.EngineVariable.Name;
					// Keeps everything from the first dot onward and swaps the part before it for
					// the node's current name. For example, with the node now named Pump2,
					// Pump1.In.Speed becomes Pump2.In.Speed. A name with no dot makes IndexOf
					// return -1, which Substring rejects with an exception.
					item.EngineVariable.Name = node.NodeName + old_name.Substring(old_name.IndexOf('.'));
					// The prefix is copied from the node too, so the item reflects both parts of
					// the rename before listeners are told.
					item.VariableNamePrefix = node.VariableNamePrefix;
					if(OnVariableRenamed != null)
						OnVariableRenamed(item);
				}

			}
		}

		/// <summary>
		/// Removes variables belonging to the node
		/// </summary>
		public void DeleteNodesVariables(FunctionNode node)
		{
			// Matches items by owner reference, not by name. They are removed through
			// ClearVariableItemsList only after this enumeration has finished.
			ArrayList work_list = new ArrayList();
			foreach(DictionaryEntry entry in this.m_variables_store)
			{
				VariableItem item = entry.Value as VariableItem;
				if(item.ParentNode == node)
					work_list.Add(item);
			}
			ClearVariableItemsList(work_list);
		}

		/// <summary>
		/// Checks variables existence and registers non-existing ones
		/// </summary>
		/// <param name="function_node"></param>
		/// <param name="terminals"></param>
		/// <param name="origin"></param>
		internal void RegisterTerminals(FunctionNode function_node, RALROVO.EvaluationEngine.FBD.Terminals.TerminalCollection terminals, VariableOrigin origin)
		{
			// A node without this terminal collection registers nothing for it.
			if(terminals == null)
				return;

			foreach(DictionaryEntry terminal_entry in terminals)
			{
				RALROVO.EvaluationEngine.FBD.Terminals.Terminal terminal = terminal_entry.Value as RALROVO.EvaluationEngine.FBD.Terminals.Terminal;
				VariableItem variable_item = null;
				if(terminal != null)
				{
					string prefix = "";
					// A transparent terminal inserts the dotted path to its inner terminal between
					// the node name and the variable name. An empty path adds nothing, so no
					// double dot appears.
					if(terminal.IsTransparent)
					{
						prefix = (terminal as RALROVO.EvaluationEngine.FBD.Terminals.TransparentTerminal).GetDottedPathToInnerTerminal();
						if(prefix != "")
							prefix = "." + prefix;
					}
					// Only these five origins are handled; any other origin leaves variable_item
					// null and nothing is stored for the terminal.
					switch (origin)
					{
						case VariableOrigin.InputDefault:
						case VariableOrigin.ParameterDefault:
						case VariableOrigin.OutputManualValue:
							// The name is rewritten in place on the terminal's own variable. For
							// example, node Mix, inner path In1 and default name Value give
							// Mix.In1.Value; without a transparent path the result is Mix.Value.
							terminal.DefaultValue.Name = function_node.NodeName + prefix + "." + terminal.DefaultValue.Name;
							// Input defaults receive the qualified name but are not stored.
							// Parameter defaults and output manual values are stored.
							if(origin != VariableOrigin.InputDefault)
								variable_item = new VariableItem(terminal.DefaultValue, terminal.ParentNode, origin);
							break;
						case VariableOrigin.OutputAutomaticValue:											
							terminal.AttachedVariable.Name = function_node.NodeName + prefix + "." + terminal.AttachedVariable.Name;
							variable_item = new VariableItem(terminal.AttachedVariable, terminal.ParentNode, origin);
							break;
						case VariableOrigin.OutputMode:
						{
							// The mode variable exists only on output terminals, so the terminal
							// is cast first. RegisterNodeVariables passes this origin only with
							// the Outputs collection.
							RALROVO.EvaluationEngine.FBD.Terminals.OutputTerminal output = RALROVO.EvaluationEngine.FBD.Terminals.Terminal.SafeTypeCastToOutputTerminal(terminal);
							output.OutputMode.Name = function_node.NodeName + prefix + "." + output.OutputMode.Name;
							variable_item = new VariableItem(output.OutputMode, terminal.ParentNode, origin);
							break;
						}
					}
				}

				if(variable_item != null)
				{
					// Each call gives the variable a freshly generated GUID and writes it to both
					// the terminal and the engine variable. The terminal, the variable and the
					// store key therefore agree, which Replace and the indexer rely on.
					System.Guid new_access_guid = System.Guid.NewGuid();
					terminal.VariableAccessGUID = new_access_guid;
					variable_item.EngineVariable.GUID = new_access_guid;
					this.InsertVariable(new_access_guid, variable_item);
				}
			}
		}

		/// <summary>
		/// Checks variables existence and registers non-existing ones
		/// </summary>
		/// <param name="function_node"></param>
		public void RegisterNodeVariables(FunctionNode function_node)
		{
			// Outputs is passed three times, once per output origin, so each output terminal can
			// add a manual value, an automatic value and a mode variable, each under its own
			// access GUID. Input defaults are only renamed, not stored.
			RegisterTerminals(function_node, function_node.Inputs, VariableOrigin.InputDefault);
			RegisterTerminals(function_node, function_node.Parameters, VariableOrigin.ParameterDefault);
			RegisterTerminals(function_node, function_node.Outputs, VariableOrigin.OutputManualValue);
			RegisterTerminals(function_node, function_node.Outputs, VariableOrigin.OutputAutomaticValue);
			RegisterTerminals(function_node, function_node.Outputs, VariableOrigin.OutputMode);
		}

		//PROPERTIES ==============================================================================
		/// <summary>
		/// default internal GetItem
		/// </summary>
		public VariableItem this[Guid guid]
		{
			// Returns null for an unknown GUID instead of throwing, the same result
			// GetVariableItem gives.
			get
			{
				if(m_variables_store.Contains(guid))
					return m_variables_store[guid] as VariableItem;
				return null;
			}
		}


		/// <summary>
		/// Inserts service or project variable to the storage
		/// </summary>
		/// <param name="access_guid"></param>
		/// <param name="variable"></param>
		public void InsertVariable(Guid access_guid, VariableItem variable)
		{
			// A duplicate key is an error, not a replacement. The message names the variable when
			// one is available.
			if (m_variables_store.Contains(access_guid))
			{
				if (variable != null && variable.EngineVariable != null)
					throw new ArgumentException(string.Format("Variable already exists [\"{0}\"]", variable.EngineVariable.Name), "access_guid");
				else
					throw new ArgumentException("Variable already exists", "access_guid");
			}

			// AccessGUID is set before the item enters the table and before OnVariableAdded runs.
			// Handlers and later removals by AccessGUID therefore see the key the item was stored
			// under.
			variable.AccessGUID = access_guid;
			m_variables_store.Add(access_guid, variable);
			if(OnVariableAdded != null)
				OnVariableAdded(variable);
		}

		/// <summary>
		/// Rename variable
		/// </summary>
		/// <param name="variable_guid"></param>
		/// <param name="new_name"></param>
		public void Rename(Guid variable_guid, string new_name, bool rename_system_variable)
		{
			// The Hashtable indexer returns null for a missing key, so an unknown GUID is ignored
			// here, unlike in Remove.
			VariableItem item = m_variables_store[variable_guid] as VariableItem;
			// A variable with any system type keeps its name unless rename_system_variable is
			// true.
			if(item != null && item.EngineVariable.SystemType != SystemVariableType.None && !rename_system_variable)
				return;

			// Setting the same name again changes nothing and raises no event.
			if(item != null && item.EngineVariable.Name != new_name)
			{
				item.EngineVariable.Name = new_name;
				if(OnVariableRenamed != null)
					OnVariableRenamed(item);
			}
		}

		/// <summary>
		/// Removes service or project variable from the storage
		/// </summary>
		/// <param name="variable_guid"></param>
		/// <param name="remove_system_variable"></param>
		/// <returns></returns>
		public bool Remove(Guid variable_guid, bool remove_system_variable)
		{
			// Forwards to the three-argument overload with ignore_references false.
			return Remove(variable_guid, remove_system_variable, false);
		}

        /// <summary>
        /// Removes service or project variable from the storage
        /// </summary>
        /// <param name="variable_guid"></param>
        /// <param name="remove_system_variable"></param>
        /// <param name="ignore_references"></param>
        /// <returns></returns>
        public bool Remove(Guid variable_guid, bool remove_system_variable, bool ignore_references)
		{
			VariableItem item = m_variables_store[variable_guid] as VariableItem;
			// An unknown GUID throws, while a protected system variable only makes the method
			// return false. Callers can therefore tell a refusal apart from an absent variable.
			if(item == null)
				throw new ArgumentException("Variable does not exist", "variable_guid");

			if(item.EngineVariable.SystemType != SystemVariableType.None && !remove_system_variable)
				return false;

            m_variables_store.Remove(variable_guid);
			if(this.OnVariableRemoved != null)
				OnVariableRemoved(item);

            return true;
		}

        /// <summary>
        /// Replaces variable item with communicational variable
        /// </summary>
        /// <param name="comm_var">Communicational variable to replace with</param>
        /// <param name="engine_var">variable to replace</param>
        /// <returns>true if variable was replaced</returns>
		public bool Replace(CommunicationVariable comm_var, IVariable engine_var)
		{
			// Looks up by the engine variable's own GUID, so the item is found only while that
			// GUID equals its access key, as CreateSystemVariables and RegisterTerminals arrange.
			// When nothing matches, nothing changes, no event is raised and the result is false.
			VariableItem item = m_variables_store[engine_var.GUID] as VariableItem;
			if(item != null)
			{
				item.SetVariables(comm_var , engine_var);
				if(this.OnVariableReplaced != null)
					OnVariableReplaced(item);
				return true;
			}
			return false;
		}


        /// <summary>
        /// Notifies that node was edited
        /// </summary>
        /// <param name="node">node that was edited</param>
		public void LaunchNodeEdited(FunctionNode node)
		{
			if(OnNodeEdited != null)
				OnNodeEdited(node);
		}

        /// <summary>
        /// Checks if variable exists
        /// </summary>
        /// <param name="guid"></param>
		private void CheckVariable(Guid guid)
		{
			// Throws for an absent key instead of returning a flag.
			if(!m_variables_store.ContainsKey(guid))
				throw new ArgumentException(string.Format("Variable {0} doesn't exist.", guid.ToString()));
		}

        /// <summary>
        /// Returns list of all stored variables
        /// </summary>
        /// <returns>List of all variables</returns>
        public ArrayList GetAllVariableGUIDs()
		{
			// Copies the keys into a new list, so callers can insert or remove variables while
			// iterating it, which GetEnumerator does not allow.
			return new ArrayList(m_variables_store.Keys);
		}


		/// <summary>
		/// Returns variable item for given guid
		/// </summary>
		/// <param name="variable_guid"></param>
		/// <returns></returns>
		public VariableItem GetVariableItem(Guid variable_guid)
		{
			// Null when the GUID is missing or the stored value is not a VariableItem.
			return m_variables_store[variable_guid] as VariableItem;
		}

        public IEnumerator GetEnumerator()
        {
            // Enumerates the live table as DictionaryEntry pairs with Guid keys and VariableItem
            // values. Entries must not be added or removed while this runs, or the Hashtable
            // enumerator throws.
            return m_variables_store.GetEnumerator();
        }        
	}

	#endregion class VariablesStorage
}
