namespace RALROVO.Core.VisitorPattern
{
    /// <summary>
    /// Visitor of the objects of a structure, called by a traverser for each object it reaches.
    /// </summary>
    public interface IVisitor
    {
        /// <summary>
        /// Called before an object is visited.
        /// </summary>
        /// <param name="o">the object about to be visited</param>
        /// <returns>whether to visit the object (and what it holds)</returns>
        bool OnVisiting(object o);

        /// <summary>
        /// Called once an object has been visited, after what it holds.
        /// </summary>
        /// <param name="o">the visited object</param>
        void OnVisited(object o);
    }
}
