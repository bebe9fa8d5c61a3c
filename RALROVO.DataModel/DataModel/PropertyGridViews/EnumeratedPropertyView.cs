/*
 * Edits one value of type T shared by a set of target objects, and offers a fixed list of choices
 * in PossibleValuesCore. The list comes either from constructor parameters, keeping only items of
 * type T, or from the overridable GetValues sequence. The targets' current value is pulled up only
 * after that list is filled. Setting Value pushes it down to the targets before raising the change
 * notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RALROVO.DataModel.PropertyGridViews
{
    public class EnumeratedPropertyView<T> : EnumeratedPropertyViewBase, IDataErrorInfo
    {
        private T m_Value;

        public T Value
        {
            get
            {
                return this.m_Value;
            }
            set
            {
                this.m_Value = value;
                this.InvokePropagateValueDown();
                base.RaisePropertyChanged("Value");
            }
        }

        public EnumeratedPropertyView(string propname, IEnumerable<object> target, object[] parameters)
            : base(propname, typeof(T), target)
        {
            base.PossibleValuesCore = new List<object>();
            // Only parameters that are enumerable contribute, and only their elements of type T.
            // For an enum property, SinglePropertyViewAttribute passes one array holding every
            // member, so the list becomes all members in Enum.GetValues order.
            foreach (object obj2 in parameters)
            {
                if (obj2 is IEnumerable)
                {
                    foreach (object obj3 in (IEnumerable)obj2)
                    {
                        if (obj3 is T)
                        {
                            base.PossibleValuesCore.Add(obj3);
                        }
                    }
                }
            }
            this.InvokePropagateValueUp();
        }

        public EnumeratedPropertyView(string propname, IEnumerable<object> target)
            : base(propname, typeof(T), target)
        {
            base.PossibleValuesCore = new List<object>(this.GetValues().Cast<object>());
            this.InvokePropagateValueUp();
        }

        protected virtual IEnumerable<T> GetValues()
        {
            // Yields nothing, so without an override the two-argument constructor offers an empty
            // choice list.
            yield break;
        }

        protected override object ResolveValue(object[] values)
        {
            if (values.Length == 0)
            {
                return default(T);
            }
            if (values.Length == 1)
            {
                return values[0];
            }
            T local = (T)values[0];
            for (int i = 1; i < values.Length; i++)
            {
                T local2 = (T)values[i];
                if (!object.Equals(local, local2))
                {
                    local = default(T);
                    break;
                }
            }
            return local;
        }
    }
}
