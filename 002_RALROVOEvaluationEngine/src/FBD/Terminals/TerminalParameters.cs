/*
 * Bundles the Terminal constructor arguments into one value; the shorter CreateParameters overload
 * passes TerminalOrder 0 to the full overload, which assigns every field.
 */
using System;
using RALROVO.EvaluationEngine.FBD.Variables;


namespace RALROVO.EvaluationEngine.FBD.Terminals
{
	/// <summary>
	/// Represents all needed parameters of Terminal constructor.
	/// </summary>
	public struct TerminalParameters
	{
        #region Public attributes

		public FunctionNode ParentNode;
		public string		Name;
		public IVariable	Variable;
		public IVariable	DefaultValue;
		public TerminalStatus	Status;
		public TerminalPresence Presence;
        /// <summary>
        /// Stored exactly as given, so a null or empty array passes through unchanged.
        /// </summary>
        public Type[] AllowedConnectionTypes;
        /// <summary>
        /// Determines the terminal order in section inside field
        /// </summary>
        public int TerminalOrder;

        #endregion
        #region Public functions

        public static TerminalParameters CreateParameters(
            FunctionNode parent_node,
            string name,
            IVariable variable,
            IVariable default_value,
            TerminalStatus status,
            TerminalPresence presence,
            Type[] allowed_connection_types)
        {
            // Terminals created without an explicit order get order 0.
            return CreateParameters(
                parent_node,
                name,
                variable,
                default_value,
                status,
                presence,
                allowed_connection_types, 0);
        }

        /// <summary>
        /// The TerminalOrder parameter has the same name as the field; the right-hand side of the
        /// assignment below is the parameter.
        /// </summary>
        public static TerminalParameters CreateParameters(
            FunctionNode parent_node,
            string name,
            IVariable variable,
            IVariable default_value,
            TerminalStatus status,
            TerminalPresence presence,
            Type[] allowed_connection_types,
            int TerminalOrder)
        {
            // C# requires every field of this local struct to be assigned before it is returned,
            // so all eight are set below.
            TerminalParameters terminal_parameters;
            terminal_parameters.ParentNode = parent_node;
            terminal_parameters.Name = name;
            terminal_parameters.Variable = variable;
            terminal_parameters.DefaultValue = default_value;
            terminal_parameters.Status = status;
            terminal_parameters.Presence = presence;
            terminal_parameters.AllowedConnectionTypes = allowed_connection_types;
            terminal_parameters.TerminalOrder = TerminalOrder;

            // Returned by value, so each caller gets its own copy, but its reference fields point
            // to the objects passed in.
            return terminal_parameters;
        }
        #endregion
    }
}
