/*
 * Specialises SinglePropertyView to DateTime; its constructor only forwards the property name and
 * target objects unchanged.
 */
using System;
using System.Collections.Generic;
 

namespace RALROVO.DataModel.PropertyGridViews
{
    public class DateTimePropertyView :SinglePropertyView<DateTime>
    {
        public DateTimePropertyView(string propname, IEnumerable<object> target)
            : base(propname, target)
        {
        }
    }
}
