using System.Reflection;

namespace RALROVO.DataModel.Validation
{
    /// <summary>
    /// Validation that doesnt allow string to be empty
    /// </summary>
    public class NotEmptyStringValidation : PropertyValidation<string>
    {
        /// <summary>
        /// Base constructor - uses PropertyInfo
        /// </summary>
        /// <param name="pi">Property info</param>
        public NotEmptyStringValidation(PropertyInfo pi)
            : base(pi)
        {
        }

        /// <summary>
        /// Check if string is not empty
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override int ValidateCore(object target, string value)
        {
            // Null and the empty string both fail with flag 1; whitespace-only strings pass
            // because nothing trims them.
            if (value == null || value == string.Empty)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Get message for invalid flag
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        protected override string GetErrorInfoCore(int flag)
        {
            string ret = null;
            // Only flag 1 has a message; any other flag yields null, which the base class shows
            // when no hint attribute overrides it.
            if (flag == 1)
            {
                ret = string.Format(Resources.Validation.EmptyString);
            }

            return ret;
        }
    }
}
