/*
 * Property view base that exposes the allowed values for one property shown for a set of target
 * objects. PossibleValues prefers a non-empty list that a subclass stored through
 * PossibleValuesCore. Otherwise it asks the first IEnumeratedPropertyValidation attached to
 * TargetPropertyInfo for the values that apply to the first target object. Setting
 * PossibleValuesCore raises a change notification for PossibleValues so that bound views read it
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RALROVO.DataModel.Validation;

namespace RALROVO.DataModel.PropertyGridViews
{
    public abstract class EnumeratedPropertyViewBase : SinglePropertyViewBase
    {
        private List<object> m_PossibleValues;

        /// <summary>
        /// Property for getting possible values for this SinglePropertyView object
        /// </summary>
        public IEnumerable PossibleValues
        {
            get
            {
                // An empty list counts as unset, so the validation fallback is used instead.
                if (m_PossibleValues != null && m_PossibleValues.Count > 0)
                {
                    return m_PossibleValues.AsReadOnly();
                }

                return GetPossibleValuesFromValidation();  
            }
        }

        protected List<object> PossibleValuesCore
        {
            get { return m_PossibleValues; }
            set
            {
                m_PossibleValues = value;
                RaisePropertyChanged("PossibleValues");
            }
        }

        /// <summary>
        /// Default constructor - needs propname, type of propertyview and target enumerator
        /// </summary>
        /// <param name="propname"></param>
        /// <param name="propertyType"></param>
        /// <param name="target"></param>
        public EnumeratedPropertyViewBase(string propname, Type propertyType, IEnumerable<object> target)
            : base(propname, propertyType, target)
        {

        }

        private IEnumerable GetPossibleValuesFromValidation()
        {
            // Only the first target object is asked for values; with no targets the result stays
            // an empty array.
            var th = TargetObjects.FirstOrDefault();
            IEnumerable pv = new object[0];
            if (th != null)
            {
                foreach (var ipv in PropertyValidationAttribute.GetValidationFor(TargetPropertyInfo))
                {
                    if (ipv is IEnumeratedPropertyValidation)
                    {
                        // Only the first enumerated validation found is used; any later ones are
                        // ignored.
                        pv = (ipv as IEnumeratedPropertyValidation).GetPossibleValues(th);
                        break;
                    }
                }
            }

            return pv;
        }
    }
}
