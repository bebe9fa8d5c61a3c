namespace RALROVO.DataModel
{
    /// <summary>
    /// Kinds of nodes within a tree.
    /// </summary>
    public enum TreeNodeType : int
    {
        /// <summary>
        /// Explicit values keep the numeric form stable if members are reordered.
        /// </summary>
        Root = 0,
        Folder = 1,
        Leaf = 2,
        Tree = 3,
    }
}
