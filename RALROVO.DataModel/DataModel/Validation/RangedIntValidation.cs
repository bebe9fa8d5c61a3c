/*
 * Accepts an int property value only if it lies in an inclusive range given as the first two
 * attribute parameters.
 */
using System.Reflection;

namespace RALROVO.DataModel.Validation
{
    public class RangedIntValidation : PropertyValidation<int>
    {
        private int m_Min = int.MinValue;
        public int Min { get { return m_Min; } set { m_Min = value; } }

        private int m_Max = int.MaxValue;

        public int Max { get { return m_Max; } set { m_Max = value; } }

        public RangedIntValidation(PropertyInfo pi, object[] parameters)
            : base(pi)
        {
            // At least two int parameters are required; a missing entry, or a non-int such as a
            // boxed long, throws at construction.
            Min = (int)parameters[0];
            Max = (int)parameters[1];
        }

        protected override int ValidateCore(object target, int value)
        {
            var intVal = (int)value;
            // Both ends are inclusive: with Min 1 and Max 10, values 1 and 10 pass, while 0 and 11
            // give flag 1.
            if ((Min <= intVal) && (intVal <= Max))
            {
                return 0;
            }
            return 1;
        }

        protected override string GetErrorInfoCore(int flag)
        {
            string ret = null;
            if (flag == 1)
            {
                // The message is formatted with the bounds as arguments 0 and 1.
                ret = string.Format(Resources.Validation.ValueOutOfRange, Min, Max);
            }

            return ret;
        }
    }
}
