using System.Collections.Generic;

namespace RALROVO.DataModel.PropertyGridViews
{
    /// <summary>
    /// String property chosen from a set of values; parameters supply the list, otherwise it comes
    /// from an enumerated validation on the property.
    /// </summary>
    public class StringEnumPropertyView : EnumeratedPropertyView<string>
    {
        /// <summary>
        /// Default string enumerator propertyview
        /// </summary>
        /// <param name="propname">name of property</param>
        /// <param name="target">IEnumerable of views</param>
        /// <param name="parameters">params object[] - base constructor takes values for PossibleValues property - enumertor really belongs to view</param>
        public StringEnumPropertyView(string propname, IEnumerable<object> target, object[] parameters)
            : base(propname, target, parameters)
        {
            
        }

        /// <summary>
        /// Default string enumerator propertyview
        /// </summary>
        /// <param name="propname">name of property</param>
        /// <param name="target">IEnumerable of views</param>
        public StringEnumPropertyView(string propname, IEnumerable<object> target)
            : base(propname, target)
        {

        }
    }
}
