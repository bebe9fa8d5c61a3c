/*
 * Specialises SinglePropertyView to Guid; its constructor only forwards the property name and
 * target objects unchanged.
 */
using System;
using System.Collections.Generic;

namespace RALROVO.DataModel.PropertyGridViews
{
    public class GuidPropertyView :SinglePropertyView<Guid>
    {
        public GuidPropertyView(string propname, IEnumerable<object> target)
            : base(propname, target)
        {
        }
    }
}
