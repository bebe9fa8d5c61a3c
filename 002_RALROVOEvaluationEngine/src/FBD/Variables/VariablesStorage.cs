using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
    /// <summary>
    /// Class represents complete VD (variables database) and registers events. This class also provides all functions needed for adding/removing and basic manipulation with variables and their I/O.
    /// </summary>
    /// <remarks>
    /// Note: All functions in this class work with the internal @b Hashtable object and are not thread-safe function barrier, therefore
    /// the calling piece of code is synchronized.
    /// </remarks>
    public class VariablesStorage : System.MarshalByRefObject, System.Collections.IEnumerable
    {
        // all system variables GUIDs
        public static readonly Guid RTC_GUID = new Guid("DEA651C3-8748-4D0D-B0A4-FA64AF79BED4");
        public static readonly Guid RTC_UTC_GUID = new Guid("BB1A7256-AE0B-4421-A984-29AC312B3896");
        public static readonly Guid RTC_DAYLIGHT_GUID = new Guid("3FA9384D-B2DF-4719-BA9B-98DFE3D47FD4");
        public static readonly Guid ALARM_INDICATOR_MODE_MANUAL_GUID = new System.Guid("8E8B5BB1-BF75-44cd-939B-7E90B0019BAD");
        public static readonly Guid ALARM_INDICATOR_MANUAL_STATE_GUID = new System.Guid("04E06DB5-CD2C-478d-994F-5A5641406674");
        public static readonly Guid ALARM_COUNT_ACTIVE_GUID = new System.Guid("3B7E4E57-E6F0-4af6-A5D5-D1475ED30704");
        public static readonly Guid ALARM_COUNT_ACKNOWLEDGED_GUID = new System.Guid("5BB808EB-E56A-4772-96A9-643FE4746605");
        public static readonly Guid ALARM_COUNT_MEMORY_GUID = new System.Guid("1DD542E3-06DB-48bb-8F7D-7AF361AC420F");
        public static readonly Guid STOP_REQUEST_GUID = new System.Guid("2052F934-8D59-4896-83E6-1FEE3465372C");
        public static readonly Guid STOP_ALLOWED_GUID = new System.Guid("7CAD12A9-41C5-480b-8C68-F4501DC1CFDA");
        public static readonly Guid WAIT_FOR_APPLICATION_STOP_GUID = new System.Guid("1551A85F-7DA9-4218-BAAB-1F13CAE55A95");
        public static readonly Guid SOFTPLC_PROXY_STATUS_GUID = new System.Guid("D87D48E9-141F-4fea-8DF7-2C3CD19BE549");
        public static readonly Guid RCWARE_DB_STATUS_GUID = new System.Guid("B466DF63-D371-43b4-92B0-D163AA3EFD32");
        public static readonly Guid RCWARE_DB_SAVING_ENABLED = new System.Guid("FEE04DD6-1509-4085-9741-AC2BFEBFA8B6");
        public static readonly Guid RCWARE_DB_SAVE_NOW = new System.Guid("8A274314-E1C5-4136-8E78-53FDEB274554");        
        public static readonly Guid RUN_MODE_GUID = new Guid("E332BD69-FFDA-4509-93B5-A795EE73434E");
        public static readonly Guid COMM_BLOCK_GUID = new Guid("112C4CAB-4725-4e01-B717-1E3DC6579EED");
        public static readonly Guid CORRECT_VALUES_LOADED_GUID = new System.Guid("F1BE158F-B87C-4599-92EA-62ECBF86419E");

        #region Private members
        /// <summary>
        /// Keyed by access guid; the value is always a VariableItem.
        /// </summary>
        private System.Collections.Hashtable m_variables_store = null;
        #endregion

        #region Events
        public event VariableActionDelegate OnVariableAdded;
        public event VariableActionDelegate OnVariableRenamed;
        public event VariableActionDelegate OnVariableRemoved;
        public event VariableActionDelegate OnVariableReplaced;
        public event NodeActionDelegate OnNodeEdited;
        #endregion

        #region Constructor

        /// <summary>
        /// Creates new instance of VariablesStorage.
        /// </summary>
        public VariablesStorage()
        {
            m_variables_store = new Hashtable();
            // System variables are created once per instance; ClearAll leaves them in place
            // because of their SW system type and SW origin.
            CreateSystemVariables();
        }

        private void CreateSystemVariables()
        {
            // creates all system variables

            // real time clock
            DateTimeVariable dt_rtc = new DateTimeVariable("System.RTC", "", RTC_GUID, System.DateTime.Now);
            dt_rtc.SystemType = SystemVariableType.SW;
            // Each system variable uses a fixed guid as its access key, so clients can find it
            // without a lookup by name.
            this.InsertVariable(dt_rtc.GUID, new VariableItem(dt_rtc));

            // real time clock UTC
            dt_rtc = new DateTimeVariable("System.RTCUTC", "", RTC_UTC_GUID, System.DateTime.UtcNow);
            dt_rtc.SystemType = SystemVariableType.SW;
            this.InsertVariable(dt_rtc.GUID, new VariableItem(dt_rtc));

            // RTC daylight saving time
            BoolVariable bool_dt = new BoolVariable("System.RTCDaylight", "", RTC_DAYLIGHT_GUID, System.TimeZone.CurrentTimeZone.IsDaylightSavingTime(System.DateTime.UtcNow));
            bool_dt.SystemType = SystemVariableType.SW;
            this.InsertVariable(bool_dt.GUID, new VariableItem(bool_dt));
            
            // wait for application stop
            BoolVariable bool_was = new BoolVariable("System.WaitForApplicationStop", "", WAIT_FOR_APPLICATION_STOP_GUID, false);
            bool_was.SystemType = SystemVariableType.SW;
            this.InsertVariable(bool_was.GUID, new VariableItem(bool_was));

            // stop request
            bool_was = new BoolVariable("System.StopRequest", "", STOP_REQUEST_GUID, false);
            bool_was.SystemType = SystemVariableType.SW;
            this.InsertVariable(bool_was.GUID, new VariableItem(bool_was));

            // stop allowed
            bool_was = new BoolVariable("System.StopAllowed", "", STOP_ALLOWED_GUID, false);
            bool_was.SystemType = SystemVariableType.SW;
            this.InsertVariable(bool_was.GUID, new VariableItem(bool_was));

            // alarms - alarm indicator manual state
            bool_was = new BoolVariable("System.Alarms.IndicatorManualState", "", ALARM_INDICATOR_MANUAL_STATE_GUID, false);
            bool_was.SystemType = SystemVariableType.SW;
            this.InsertVariable(bool_was.GUID, new VariableItem(bool_was));

            // alarms - alarm indicator mode manual
            bool_was = new BoolVariable("System.Alarms.IndicatorModeManual", "", ALARM_INDICATOR_MODE_MANUAL_GUID, false);
            bool_was.SystemType = SystemVariableType.SW;
            this.InsertVariable(bool_was.GUID, new VariableItem(bool_was));

            // alarms - acknowledged count
            Int64Variable int64_var = new Int64Variable("System.Alarms.AcknowledgedCount", "", ALARM_COUNT_ACKNOWLEDGED_GUID, 0);
            int64_var.SystemType = SystemVariableType.SW;
            this.InsertVariable(int64_var.GUID, new VariableItem(int64_var));

            // alarms - active count
            int64_var = new Int64Variable("System.Alarms.ActiveCount", "", ALARM_COUNT_ACTIVE_GUID, 0);
            int64_var.SystemType = SystemVariableType.SW;
            this.InsertVariable(int64_var.GUID, new VariableItem(int64_var));

            // alarms - memory count
            int64_var = new Int64Variable("System.Alarms.MemoryCount", "", ALARM_COUNT_MEMORY_GUID, 0);
            int64_var.SystemType = SystemVariableType.SW;
            this.InsertVariable(int64_var.GUID, new VariableItem(int64_var));
            
            // run mode
            int64_var = new Int64Variable("System.RunMode", "", VariablesStorage.RUN_MODE_GUID, 0L);
            int64_var.SystemType = SystemVariableType.SW;
            this.InsertVariable(int64_var.GUID, new VariableItem(int64_var));

            // softplc proxy status
            int64_var = new Int64Variable("System.SoftPLCProxy.Status", "", SOFTPLC_PROXY_STATUS_GUID, 
                -2L);
            int64_var.SystemType = SystemVariableType.SW;
            this.InsertVariable(int64_var.GUID, new VariableItem(int64_var));

            // rcware db status
            int64_var = new Int64Variable("System.RcWareDB.Status", "", RCWARE_DB_STATUS_GUID,
                -2L);
            int64_var.SystemType = SystemVariableType.SW;
            this.InsertVariable(int64_var.GUID, new VariableItem(int64_var));

            // rcware saving enabled
            bool_was = new BoolVariable("System.RcWareDB.SavingEnabled", "", RCWARE_DB_SAVING_ENABLED, true);
            bool_was.SystemType = SystemVariableType.SW;
            this.InsertVariable(bool_was.GUID, new VariableItem(bool_was));

            // rcware save now
            bool_was = new BoolVariable("System.RcWareDB.SaveNow", "", RCWARE_DB_SAVE_NOW, false);
            bool_was.SystemType = SystemVariableType.SW;
            this.InsertVariable(bool_was.GUID, new VariableItem(bool_was));

            // softplc values loaded
            bool_was = new BoolVariable("System.Variables.CurrentValuesLoaded", "", CORRECT_VALUES_LOADED_GUID, false);
            bool_was.SystemType = SystemVariableType.SW;
            this.InsertVariable(bool_was.GUID, new VariableItem(bool_was));

            // communcation block
            int64_var = new Int64Variable("System.Communication.Block", "", COMM_BLOCK_GUID, 0);
            int64_var.SystemType = SystemVariableType.SW;
            this.InsertVariable(int64_var.GUID, new VariableItem(int64_var));
        }
        #endregion
        #region DB Saving
        public void SaveToXML(System.Xml.XmlWriter text_writer)
        {
            text_writer.WriteStartElement("Variables");

            foreach (DictionaryEntry entry in m_variables_store)
            {
                VariableItem variable_item = entry.Value as VariableItem;
                // Only software variables with an SW system type are written out.
                if (variable_item.VariableOrigin == VariableOrigin.SW && variable_item.EngineVariable.SystemType == SystemVariableType.SW)
                {
                    variable_item.EngineVariable.SaveToXML(text_writer, true, null);
                }
            }

            text_writer.WriteEndElement();
        }

        public void SaveOPCVariables(System.Xml.XmlTextWriter text_writer)
        {
            text_writer.WriteStartElement("OPCAccess");
            foreach (DictionaryEntry entry in m_variables_store)
            {
                VariableItem item = entry.Value as VariableItem;
                if (item != null && item.OPCVisible == true)
                {
                    text_writer.WriteElementString("OPC",
                        System.Xml.XmlConvert.ToString(item.EngineVariable.GUID));
                }
            }
            text_writer.WriteEndElement();
        }
        #endregion
        #region Clear functions
        private void ClearVariableItemsList(ArrayList to_clear)
        {
            foreach (VariableItem item in to_clear)
            {
                // Removes by AccessGUID, the key set in InsertVariable, not by the engine
                // variable's own guid.
                m_variables_store.Remove(item.AccessGUID);
                if (OnVariableRemoved != null)
                    OnVariableRemoved(item);
            }
        }
        /// <summary>
        /// Clears variables points associated with HW or SW variables. System variables are kept untouched.
        /// </summary>
        /// <param name="hw_variables">Remove all HW variables from store.</param>
        /// <param name="variables">Remove all variables from store.</param>
        /// <remarks>
        /// Note: The @b OnVariableRemoved event is raised for each removed variable. This is usefull when rebuilding database.
        /// </remarks>
        public void ClearAll(bool hw_variables, bool variables)
        {
            // The items are collected first and removed afterwards, because a Hashtable cannot be
            // changed while it is being enumerated. An item matched by both passes is listed
            // twice; the second removal does nothing but the event fires again.
            ArrayList delete_list = new ArrayList();
            if (hw_variables)
            {
                // remove all items
                foreach (DictionaryEntry entry in m_variables_store)
                {
                    VariableItem variable_item = entry.Value as VariableItem;
                    // A communication variable marks a hardware item; HW-related system types are
                    // removed along with them.
                    if (variable_item.CommunicationVariable != null)
                    {
                        delete_list.Add(variable_item);
                    }
                    else if (variable_item.EngineVariable.SystemType == SystemVariableType.HWCommError ||
                         variable_item.EngineVariable.SystemType == SystemVariableType.HWDependent)
                    {
                        delete_list.Add(variable_item);
                    }
                }
            }
            if (variables)
            {
                // remove application variable and outputs
                foreach (DictionaryEntry entry in m_variables_store)
                {
                    VariableItem variable_item = entry.Value as VariableItem;
                    // Removes items with no system type and no communication variable, so the
                    // SW system variables stay.
                    if (variable_item.EngineVariable.SystemType == SystemVariableType.None && 
                        variable_item.CommunicationVariable == null)
                    {
                        delete_list.Add(variable_item);
                    }
                }
            }
            
            ClearVariableItemsList(delete_list);
        }
        #endregion

        #region Node variables insert/remove

        /// <summary>
        /// Renames variables corresponding to given node.
        /// </summary>
        /// <remarks>
        /// Only dotted prefix is replaced with the new node name. <br> You can call this function even when node has not yet changed its name. </br>
        /// </remarks>
        /// <param name="node">The node to search for and whose variables are to be renamed.</param>
        public void RenameNodeVariables(FunctionNode node)
        {
            foreach (DictionaryEntry entry in m_variables_store)
            {
                VariableItem item = entry.Value as VariableItem; 
                if (item.ParentNode == node)
                {
                    string var_name = item.EngineVariable.Name;
                    // Keeps everything from the first dot onwards, so "Old.Out" becomes "New.Out";
                    // a name without a dot makes Substring throw.
                    item.EngineVariable.Name = node.NodeName + var_name.Substring(var_name.IndexOf('.'));
                    // The prefix is updated along with the name so that it keeps following the
                    // node's current prefix.
                    item.VariableNamePrefix = node.VariableNamePrefix;
                    if (OnVariableRenamed != null)
                        OnVariableRenamed(item);
                }
            }
        }

        /// <summary>
        /// Deletes all variables and their access guids corresponding to given node.
        /// </summary>
        /// <remarks>
        /// Hashtable enumeration does not allow variable removal while enumerating.
        /// </remarks>
        /// <param name="node">Node whose variables are to be removed.</param>
        public void DeleteNodesVariables(FunctionNode node)
        {
            ArrayList delete_list = new ArrayList();
            
            // get all node variables in list
            // removing at this point may corrupt hashtable functionality
            foreach (DictionaryEntry entry in m_variables_store)
            {
                VariableItem item = entry.Value as VariableItem; ;
                if (item.ParentNode == node)
                {
                    delete_list.Add(item);
                }
            }
            ClearVariableItemsList(delete_list);
        }

        /// <summary>
        /// Registers terminals of function node.
        /// </summary>
        internal void RegisterTerminals(FunctionNode function_node, TerminalCollection terminals, VariableOrigin origin)
        {
            if (terminals == null)
                return;

            // Enumerated as DictionaryEntry, so TerminalCollection must be dictionary-like;
            // entries that are not terminals are skipped.
            foreach (DictionaryEntry entry in terminals)
            {            
                Terminal terminal = entry.Value as Terminal;
                VariableItem variable_item = null;
                if (terminal != null)
                {
                    string inner_name = "";
                    // A transparent terminal adds its inner path, giving names such as
                    // "Node.Inner.Name".
                    if (terminal.IsTransparent)
                    {
                        inner_name = (terminal as TransparentTerminal).GetDottedPathToInnerTerminal ();
                        if (inner_name != "")
                            inner_name = "." + inner_name;
                    }

                    switch (origin)
                    {
                        case VariableOrigin.InputDefault:
                        case VariableOrigin.ParameterDefault:
                            {
                                terminal.DefaultValue.Name = function_node.NodeName + inner_name + "." + terminal.DefaultValue.Name;
                                // Input defaults are renamed but get no item of their own, so no
                                // variable is registered for them.
                                if (origin == VariableOrigin.InputDefault)
                                    break;
                                variable_item = new VariableItem(terminal.DefaultValue, terminal.ParentNode, origin);
                                break;
                            }
                        case VariableOrigin.OutputManualValue:
                            {
                                terminal.DefaultValue.Name = function_node.NodeName + inner_name + "." + terminal.DefaultValue.Name;
                                variable_item = new VariableItem(terminal.DefaultValue, terminal.ParentNode, origin);
                                break;
                            }
                        case VariableOrigin.OutputAutomaticValue:
                            {
                                terminal.AttachedVariable.Name = function_node.NodeName + inner_name + "." + terminal.AttachedVariable.Name;
                                variable_item = new VariableItem(terminal.AttachedVariable, terminal.ParentNode, origin);
                                break;
                            }
                        case VariableOrigin.OutputMode:
                            {
                                OutputTerminal output = Terminal.SafeTypeCastToOutputTerminal(terminal);
                                output.OutputMode.Name = function_node.NodeName + inner_name + "." + output.OutputMode.Name;
                                variable_item = new VariableItem(output.OutputMode, terminal.ParentNode, origin);
                                break;
                            }
                    }
                }
                // A new access guid is created for every registration, and both the terminal and
                // the engine variable keep it so they can be found again.
                if (variable_item != null)
                {
                    Guid access_guid = Guid.NewGuid();
                    terminal.VariableAccessGUID = access_guid;
                    variable_item.EngineVariable.GUID = access_guid;
                    InsertVariable(access_guid, variable_item);
                }
            }
        }

        /// <summary>
        /// Registers variables associated with given node.
        /// </summary>
        /// <param name="function_node">Node whose variables are to be registered.</param>
        public void RegisterNodeVariables(FunctionNode function_node)
        {
            // Outputs are passed three times, once for each of their three variables: manual
            // value, automatic value and mode.
            RegisterTerminals(function_node, function_node.Inputs, VariableOrigin.InputDefault);
            RegisterTerminals(function_node, function_node.Parameters, VariableOrigin.ParameterDefault);
            RegisterTerminals(function_node, function_node.Outputs, VariableOrigin.OutputManualValue);
            RegisterTerminals(function_node, function_node.Outputs, VariableOrigin.OutputAutomaticValue);
            RegisterTerminals(function_node, function_node.Outputs, VariableOrigin.OutputMode);          
        }

        #endregion

        #region Variable manipulation functions
        /// <summary>
        /// Gets VariableItem corresponding to given guid. May be @b NULL.
        /// </summary>
        public VariableItem this[Guid guid]
        {
            get
            {
                // Checked first so that an unknown guid returns null.
                if (m_variables_store.Contains(guid))
                    return m_variables_store[guid] as VariableItem;
                return null;
            }
        }

        /// <summary>
        /// Inserts new variable if it doesn't already exist. 
        /// </summary>
        /// <param name="access_guid">The access guid. May not be empty.</param>
        /// <param name="variable">Variable item.</param>
        /// <remarks>
        /// Note: The @b OnVariableAdded event is raised after insertion only when insertion was succesful.
        /// </remarks>
        public void InsertVariable(Guid access_guid, VariableItem variable)
        {
            // Duplicate keys are rejected before the item is changed, so on failure its AccessGUID
            // stays untouched.
            if (m_variables_store.Contains(access_guid))
                throw new ArgumentException("Variable already exists", "access_guid");

            variable.AccessGUID = access_guid;
            m_variables_store.Add(access_guid, variable);
            if(OnVariableAdded != null)
                OnVariableAdded(variable);
        }

        /// <summary>
        /// Rename existing variable if it exists.        
        /// </summary>
        /// <param name="variable_guid">Variable GUID.</param>
        /// <param name="new_name">New name of the variable.</param>
        /// <param name="rename_system_variable">Whether system variable is forced to be renamed. Must be set to false from external applications.</param>        
        /// <remarks>
        /// Note: The @b OnVariableRenamed event is raised after rename when the name of the variable has changed and rename operation was successful.
        /// </remarks>
        public void Rename(Guid variable_guid, string new_name, bool rename_system_variable)
        {
            // check that the variable exists and is not a system one
            VariableItem item = m_variables_store[variable_guid] as VariableItem;
            // Variables whose system type is not SW can only be renamed when forced; an unknown
            // guid does nothing.
            if (item != null && item.EngineVariable.SystemType != SystemVariableType.SW && !rename_system_variable)
                return;
            
            // No event fires when the name is unchanged.
            if (item != null && item.EngineVariable.Name != new_name)
            {   
                // finaly replace this variable with new one
                item.EngineVariable.Name = new_name;

                if (OnVariableRenamed != null)
                    OnVariableRenamed(item);
            }
        }

        /// <summary>
        /// Removes variable if it already exists and is not a system variable.
        /// </summary>
        /// <param name="variable_guid">Variable Guid.</param>
        /// <param name="remove_system_variable">True to remove system variable. Must be set to false when not reinitializing.</param>
        /// <returns>True if removed, false otherwise.</returns>
        /// <remarks>
        /// Note: The @b OnVariableRemoved event is raised after removal when the variable exists and is not a system one.
        /// </remarks>
        public bool Remove(Guid variable_guid, bool remove_system_variable)
        {
            return Remove(variable_guid, remove_system_variable, false);
        }

        /// <summary>
        /// Removes variable if it already exists and is not a system variable.
        /// </summary>
        /// <param name="variable_guid">Variable Guid.</param>
        /// <param name="remove_system_variable">True to remove system variable. Must be set to false when not reinitializing.</param>
        /// <param name="ignore_references">Not used.</param>
        /// <returns>True if removed, false otherwise.</returns>
        /// <remarks>
        /// Note: The @b OnVariableRemoved event is raised after removal when the variable exists and is not a system one.
        /// </remarks>
        public bool Remove(Guid variable_guid, bool remove_system_variable, bool ignore_references)
        {
            // check that the variable exists and is not a system one or whether it should be removed anyway
            VariableItem item = m_variables_store[variable_guid] as VariableItem;
            // Unlike Rename, an unknown guid throws here instead of being ignored.
            if (item == null)
                throw new ArgumentException("Variable does not exist", "variable_guid");

            // A protected variable is left in place and false is returned, with no event.
            if (item.EngineVariable.SystemType != SystemVariableType.SW && !remove_system_variable)
                return false;

            m_variables_store.Remove(variable_guid);

            if (OnVariableRemoved != null)
                OnVariableRemoved(item);

            return true;
        }

        /// <summary>
        /// Replaces variable with new one - required for variable reinitialization.
        /// </summary>
        /// <param name="comm_var">New communication variable.</param>
        /// <param name="engine_var">New engine variable. This guid is used to replace the old one.</param>
        public bool Replace(CommunicationVariable comm_var, IVariable engine_var)
        {
            // sanity check - user of tihs method must check if the varaible is valid or not
            VariableItem operated_item = m_variables_store[engine_var.GUID] as VariableItem;
            if (operated_item != null)
            {
                operated_item.SetVariables(comm_var, engine_var);
                if (OnVariableReplaced != null)
                    OnVariableReplaced(operated_item);
                return true;
            }
            else
                return false;
        }
        #endregion
        #region Node manipulation functions
        /// <summary>
        /// Throws event that node has been edited.
        /// </summary>
        /// <param name="node">Edited node.</param>
        public void LaunchNodeEdited(FunctionNode node)
        {
            if (this.OnNodeEdited != null)
                OnNodeEdited(node);
        }
        #endregion
        #region Helper functions

        private void CheckVariable(Guid guid)
        {
            // Throws only when the guid is missing; when the guid is present it returns without
            // doing anything.
            if (!m_variables_store.ContainsKey(guid))
            {
                throw new ArgumentException(String.Format ("Variable {0} doesn't exist.", guid.ToString()));
            }
        }

        /// <summary>
        /// Gets all variables Guids.
        /// </summary>
        public ArrayList GetAllVariableGUIDs()
        {
            // Returns a copy, so callers can remove variables while going through the list.
            return new ArrayList(m_variables_store.Keys);
        }

        /// <summary>
        /// Gets variable item corresponding to given guid.
        /// </summary>
        /// <param name="variable_guid">Guid of the variable item.</param> 
        /// <returns>Variable item if present in the database or @b null otherwise.</returns>
        public VariableItem GetVariableItem(Guid variable_guid)
        {
            // Hashtable's indexer returns null for a missing key, so this never throws for an
            // unknown guid.
            return m_variables_store[variable_guid] as VariableItem;
        }
        #endregion
        #region External COM support

        /// <summary>
        /// Gets enumerator for this class.
        /// </summary>
        /// <returns>Enumerator.</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Yields DictionaryEntry pairs (guid, VariableItem), not the items themselves.
            return m_variables_store.GetEnumerator();
        }
        #endregion
    }
}
