/*
 * Validates that a property value is one of a set of allowed values, and exposes that set through
 * IEnumeratedPropertyValidation. The set comes from parameters given at construction; when none
 * were given, it comes from GetValues, which subclasses override to compute values per target.
 * ValidateCore and GetPossibleValues share that lookup, so a value outside the set yields flag 1
 * and the NotInEnum message.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RALROVO.DataModel.Validation
{
    /// <summary>
    /// Validation for enumerated properties
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EnumeratedValidation<T> : PropertyValidation<T>, IEnumeratedPropertyValidation
    {
        private List<T> m_PossibleValues;

        public IEnumerable GetPossibleValues(object target)
        {
            // A list from the parameter constructor always wins, even an empty one, which then
            // rejects every value.
            if (m_PossibleValues != null)
            {
                return m_PossibleValues.AsReadOnly();
            }
            else
            {
                return GetValues(target);
            }
        }

        protected List<T> PossibleValuesCore { get { return m_PossibleValues; } set { m_PossibleValues = value; } }

        public EnumeratedValidation(PropertyInfo pi)
            : base(pi)
        {

        }

        public EnumeratedValidation(PropertyInfo pi, object[] parameters)
            : base(pi)
        {
            PossibleValuesCore = new List<T>();
            foreach (var p in parameters)
            {
                // Each parameter that is itself a collection is flattened, while items not of type
                // T and non-collection parameters are skipped; for example, { new[] {"a","b"}, 5 }
                // with T string gives a and b.
                if (p is IEnumerable)
                {
                    foreach (var value in (IEnumerable)p)
                    {
                        if (value is T)
                        {
                            PossibleValuesCore.Add((T)value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The default yields nothing, so without parameters or an override every value fails.
        /// </summary>
        protected virtual IEnumerable<T> GetValues(object target)
        {
            yield break;
        }

        protected override int ValidateCore(object target, T value)
        {
            var posVals = GetPossibleValues(target);

            if (posVals != null)
            {
                // A null value always fails.
                if ((value != null) && posVals.OfType<T>().Contains(value))
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 0;    // no possible values - treated as valid
            }
        }

        /// <summary>
        /// Every positive flag maps to the same NotInEnum message.
        /// </summary>
        protected override string GetErrorInfoCore(int flag)
        {
            string ret = null;
            if (flag > 0)
            {
                ret = Resources.Validation.NotInEnum;
            }

            return ret;
        }


    }
}
