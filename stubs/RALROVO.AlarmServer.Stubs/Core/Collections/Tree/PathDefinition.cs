// Part of the stand-in for the alarm server's contracts: a place in one of its alarm trees (RALROVO.Core.Collections.Tree).

namespace RALROVO.Core.Collections.Tree
{
    /// <summary>
    /// A place in a tree: the tree's id and the path of folder names from the tree down, such as "/A/B";
    /// "/" is the whole tree.
    /// </summary>
    public class PathDefinition
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="treeId">the tree's id</param>
        /// <param name="path">the path from the tree down</param>
        public PathDefinition(string treeId, string path)
        {
            TreeId = treeId;
            Path = path;
        }

        /// <summary>
        /// The tree's id.
        /// </summary>
        public string TreeId { get; private set; }

        /// <summary>
        /// The path of folder names from the tree down.
        /// </summary>
        public string Path { get; private set; }
    }
}
