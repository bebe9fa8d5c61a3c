/*
 * Specialises SinglePropertyView to string; its constructor only forwards the property name and
 * target objects unchanged.
 */
using System.Collections.Generic;
 

namespace RALROVO.DataModel.PropertyGridViews
{
    public class StringPropertyView : SinglePropertyView<string>
    {
        public StringPropertyView(string propname, IEnumerable<object> target)
            : base(propname, target)
        {
        }
    }
}
