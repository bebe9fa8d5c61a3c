/*
 * Pairs a PathDefinition with the list of MetadataItem entries that belong to it; both are set
 * once by the constructor and are read-only from outside.
 */
using System.Collections.Generic;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Core.Collections.Tree;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class SetMetadataItemCouple
    {
        #region properties
        private PathDefinition m_PathDefinition;

        public PathDefinition PathDefinition
        {
            get { return m_PathDefinition; }
            private set { m_PathDefinition = value; }
        }
        private List<MetadataItem> m_MetadataItems;

        public List<MetadataItem> MetadataItems
        {
            get { return m_MetadataItems; }
            private set { m_MetadataItems = value; }
        }
        #endregion properties

        #region constructors

        public SetMetadataItemCouple(PathDefinition pathDefinition, List<MetadataItem> metadataItem)
        {
            PathDefinition = pathDefinition;
            // Stores the caller's list reference, so later changes to that list show up through
            // MetadataItems.
            MetadataItems = metadataItem;
        }
        #endregion constructors
    }
}
