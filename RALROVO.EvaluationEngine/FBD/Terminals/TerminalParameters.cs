/*
 * Bundles the values needed to build a terminal into one struct, which the CreateParameters
 * factories fill in one field at a time.
 */
using System;

using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.Terminals
{
    /// <summary>
    /// Simple bundle of parameters for the terminal object construction
    /// </summary>
    public struct TerminalParameters
    {
        public FunctionNode ParentNode;

        public string Name;

        public IVariable Variable;

        public IVariable DefaultValue;
        public TerminalStatus Status;

        public TerminalPresence Presence;

        public Type[] AllowedConnectionTypes;

        public int TerminalOrder;

        /// <summary>
        /// Shorter overload that sets TerminalOrder to 0.
        /// </summary>
        public static TerminalParameters CreateParameters( FunctionNode parent_node, string name, IVariable variable, IVariable default_value, TerminalStatus status, TerminalPresence presence, Type[] allowed_connection_types )
        {
            return CreateParameters( parent_node, name, variable, default_value, status, presence, allowed_connection_types, 0 );
        }


        public static TerminalParameters CreateParameters( FunctionNode parent_node, string name, IVariable variable, IVariable default_value, TerminalStatus status, TerminalPresence presence, Type[] allowed_connection_types, int TerminalOrder )
        {
            // Declared without new, so C# requires every field to be assigned before ret is
            // returned; a field added to the struct must also be set here or this method will not
            // compile.
            TerminalParameters ret;
            ret.ParentNode = parent_node;
            ret.Name = name;
            ret.Variable = variable;
            ret.DefaultValue = default_value;
            ret.Status = status;
            ret.Presence = presence;
            ret.AllowedConnectionTypes = allowed_connection_types;
            // The right-hand TerminalOrder is the method parameter, because a static method cannot
            // see instance fields without ret.
            ret.TerminalOrder = TerminalOrder;
            return ret;
        }
    }
}
