/*
 * Base for typed property validators that turns a typed check into the flag scheme of
 * IPropertyValidation. Validate returns 0 for a valid value, 1 when the value is not a T, and 1
 * plus the subclass flag otherwise. GetErrorInfo reverses that shift and prefers hints from the
 * property's PropertyViewInfoAttribute over the default messages.
 */
using System.Reflection;
using RALROVO.DataModel.PropertyGridViews;

namespace RALROVO.DataModel.Validation
{
    /// <summary>
    /// Property validation classes base
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class PropertyValidation<T> : IPropertyValidation
    {
        private PropertyInfo m_Property;

        /// <summary>
        /// Validate stuff
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected abstract int ValidateCore(object target, T value);

        protected abstract string GetErrorInfoCore(int flag);

        public PropertyValidation(PropertyInfo pi)
        {
            m_Property = pi;
        }

        #region IPropertyValidation Members

        public int Validate(object target, object value)
        {
            if (value is T)
            {
                var flag = ValidateCore(target, (T)value);
                if (flag > 0)
                {
                    // Subclass flags are shifted up by one so that 1 stays reserved for a type
                    // mismatch; for example, ValidateCore returning 1 gives 2.
                    return 1 + flag;
                }
                return flag;
            }

            // A null value is never "is T", so null reports a type mismatch even for reference
            // types, and ValidateCore's own null checks are not reached through this path.
            return 1;
        }

        public string GetErrorInfo(int flag)
        {
            string ret = null;
            var upvi = PropertyViewInfoAttribute.GetPropertyViewInfoFor(this.Property);
            if (flag > 0)
            {
                if (flag == 1)
                {
                    ret = (upvi["InvalidTypeHint"] as string) ?? string.Format(Resources.Validation.BadType, typeof(T));
                }
                else
                {
                    // flag - 1 undoes the shift applied in Validate, so subclasses see their own
                    // flag values.
                    ret = (upvi["ValidationHint"] as string) ?? GetErrorInfoCore(flag - 1);
                }
            }

            return ret;
        }

        public PropertyInfo Property
        {
            get { return m_Property; }
        }

        /// <summary>
        /// Reads the current value of Property from the target by reflection.
        /// </summary>
        public int Validate(object target)
        {
            return Validate(target, Property.GetValue(target, null));
        }

        #endregion
    }
}
