/*
 * Specialises SinglePropertyView to int; the constructor only forwards the property name and
 * target objects.
 */
using System.Collections.Generic;
 

namespace RALROVO.DataModel.PropertyGridViews
{
    public class IntPropertyView : SinglePropertyView<int>
    {
        public IntPropertyView(string propname, IEnumerable<object> target)
            : base(propname, target)
        {
        }
    }
}
