using System.Reflection;

namespace RALROVO.DataModel.Validation
{
    /// <summary>
    /// Provides validation information to the client about the value for a certain properti inside a certain value model object.
    /// <see cref="RALROVO.DataModel.Validation.IObjectValidation"/>
    /// </summary>
    public interface IPropertyValidation
    {
        /// <summary>
        /// The property this validation applies to. Both Validate overloads return bit flags
        /// decoded by GetErrorInfo; the two-argument overload checks a candidate value before it is
        /// written to the target.
        /// </summary>
        PropertyInfo Property { get; }

        /// <summary>
        /// Checks if a specified value is a legal value for the given property.
        /// Should not modify target object because the target object values are not yet confirmed by the user!
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        int Validate(object target, object value);

        /// <summary>
        /// Determines if the property is in a valid state.
        /// Does not modify the target object.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        int Validate(object target);

        /// <summary>
        /// Textual description of a particular error or warning in the value
        /// <seealso name="RALROVO.DataModel.Validation.IObjectValidation.GetErrorInfo(int)"/>
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        string GetErrorInfo(int flag);
    }
}
