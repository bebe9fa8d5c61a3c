/*
 * Property attribute naming a rules type; GetRulesFor creates a fresh instance of the rules type
 * found on a property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RALROVO.DataModel.PropertyGridViews
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class PropertyRulesAttribute : Attribute
    {

        public PropertyRulesAttribute(Type rulesType)
        {
            RulesType = rulesType;
            // The interface is looked up by full name, ignoring case, so types not implementing
            // IPropertyViewRules are rejected when the attribute is built.
            if (RulesType.GetInterface(@"RALROVO.DataModel.PropertyGridViews.IPropertyViewRules", true) == null)
            {
                throw new ArgumentException("provided type is not Rules");
            }
        }

        public Type RulesType { get; private set; }

        public static IEnumerable<IPropertyViewRules> GetRulesFor(PropertyInfo info)
        {
            // Activator.CreateInstance needs a public parameterless constructor on the rules type,
            // and instances are created anew each time the result is enumerated.
            return info.GetCustomAttributes(typeof(PropertyRulesAttribute), false).OfType<PropertyRulesAttribute>().Select(ppa => (IPropertyViewRules)Activator.CreateInstance(ppa.RulesType));
        }
    }
}
