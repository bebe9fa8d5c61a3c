/*
 * Specialises SinglePropertyView to bool; the constructor only forwards the property name and
 * target objects.
 */
using System.Collections.Generic;
 

namespace RALROVO.DataModel.PropertyGridViews
{
    public class BoolPropertyView: SinglePropertyView<bool>
    {
        public BoolPropertyView(string propname, IEnumerable<object> target)
            : base(propname, target)
        {
        }
    }
}
