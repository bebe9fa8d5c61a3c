using System.Collections;

namespace RALROVO.DataModel.Validation
{
    /// <summary>
    /// Abstracts the fetching of a list of possible values for a certain property of a certain value model object.
    /// </summary>
    public interface IEnumeratedPropertyValidation : IPropertyValidation
    {
        /// <summary>
        /// Returns the valid values for the desired entity
        /// </summary>
        /// <param name="target">The defined parent model object</param>
        /// <returns>An enumeration of values</returns>
        IEnumerable GetPossibleValues(object target);
    }
}
