using RALROVO.Core.VisitorPattern;

namespace RALROVO.DataModel.VisitorPattern
{
    /// <summary>
    /// Walks a structure of nodes depth first for a visitor. The visitor interrupts the walk at any
    /// object by refusing it in OnVisiting: that object and everything under it are skipped. An
    /// object is visited after everything under it, so a node's visit can use its successors' results.
    /// </summary>
    public class InterruptibleTraverser
    {
        private readonly IVisitor m_Visitor;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="visitor">the visitor to run</param>
        public InterruptibleTraverser(IVisitor visitor)
        {
            m_Visitor = visitor;
        }

        /// <summary>
        /// Runs the visitor on an object and, when it is a NodeDataModel, on its successors.
        /// </summary>
        public void RunVisitorOn(object o)
        {
            if (m_Visitor.OnVisiting(o))
            {
                NodeDataModel node = o as NodeDataModel;
                if (node != null)
                {
                    foreach (NodeDataModel successor in node.Successors)
                    {
                        RunVisitorOn(successor);
                    }
                }
                m_Visitor.OnVisited(o);
            }
        }
    }
}
