/*
 * Specialises SinglePropertyView to TimeSpan; the constructor only forwards the property name and
 * the target objects unchanged.
 */
using System;
using System.Collections.Generic;

namespace RALROVO.DataModel.PropertyGridViews
{
    public class TimespanPropertyView : SinglePropertyView<TimeSpan>
    {
        public TimespanPropertyView(string propname, IEnumerable<object> target)
            : base(propname, target)
        {
            
        }
    }
}
