using System.Collections.Generic;

namespace RALROVO.DataModel
{
    /// <summary>
    /// A data model that is a node of a structure, with the nodes that directly follow it.
    /// </summary>
    public abstract class NodeDataModel : DataModelBase
    {
        /// <summary>
        /// The nodes directly following this one.
        /// </summary>
        public abstract IEnumerable<NodeDataModel> Successors { get; }

        /// <summary>
        /// Number of Successors.
        /// </summary>
        public abstract int SuccessorsCount { get; }

        /// <summary>
        /// Removes all Successors.
        /// </summary>
        public abstract void ClearSuccessors();
    }
}
