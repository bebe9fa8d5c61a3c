using System.Reflection;
using System.Text.RegularExpressions;
using RALROVO.DataModel.Resources;
using System.Collections.Generic;

namespace RALROVO.DataModel.Validation
{
    /// <summary>
    /// Validation class for string values
    /// </summary>
    public class StringValidation : PropertyValidation<string>
    {
        private string m_RegexString;
        private string m_Hint;
        /// <summary>
        /// Shared across all instances so each distinct pattern string is compiled once per
        /// process.
        /// </summary>
        private static readonly Dictionary<string, Regex> m_ExpressionCache = new Dictionary<string, Regex>();
        private static readonly object m_Lock = new object();
        /// <summary>
        /// Matches any input, so a missing or uncompilable pattern accepts every non-null value.
        /// </summary>
        private static readonly Regex m_DefaultRegex = new Regex(pattern: ".*");

        /// <summary>
        /// Regex string
        /// </summary>
        public string RegexString
        {
            get { return m_RegexString; }
            private set { m_RegexString = value; }
        }

        /// <summary>
        /// Regex - created from RegexString property
        /// </summary>
        public Regex Regex
        {
            get
            {
                var exp = m_DefaultRegex;
                // The lookup and any compile both run under the lock.
                if (RegexString != null)
                {
                    lock (m_Lock)
                    {
                        if (!m_ExpressionCache.ContainsKey(RegexString))
                        {
                            // Invalid expressions fall back to the default expression.
                            try
                            {
                                // A malformed pattern throws ArgumentException here and is cached
                                // as the default, so it is tried only once.
                                m_ExpressionCache[RegexString] = new Regex(RegexString);
                            }
                            catch (System.ArgumentException)
                            {
                                m_ExpressionCache[RegexString] = m_DefaultRegex;
                            }
                        }
                        exp = m_ExpressionCache[RegexString];
                    }
                }

                return exp;
            }
        }

        /// <summary>
        /// Hint for valid input
        /// </summary>
        public string Hint
        {
            get { return m_Hint; }
            private set { m_Hint = value; }
        }

        /// <summary>
        /// Base constructor - uses array of optional parameters
        /// </summary>
        /// <param name="pi"></param>
        /// <param name="parameters">first parameter is regex string, second parameter is hint (string)</param>
        public StringValidation(PropertyInfo pi, object[] parameters)
            : base(pi)
        {
            // With null parameters both RegexString and Hint stay null, so any non-null value
            // passes and the error text has no hint.
            if (parameters != null)
            {
                if ((parameters.Length > 0) &&
                    (parameters[0] is string))
                {
                    RegexString = (string) parameters[0];
                }
                else
                {
                    RegexString = null;
                }

                if ((parameters.Length > 1) &&
                    (parameters[1] is string))
                {
                    Hint = (string) parameters[1];
                }
                else
                {
                    Hint = Resources.Validation.NoHint;
                }
            }
        }


        /// <summary>
        /// Check if value is valid against given regex
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override int ValidateCore(object target, string value)
        {
            if (value == null)
            {
                return 1;
            }

            var match = Regex.Match(value);
            // The match must cover the whole value: pattern "[0-9]+" against "12a" matches "12",
            // which differs from the value and fails.
            if (!match.Success || match.Value != value)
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
            if (flag == 1)
            {
                // Hint fills the {0} slot of the message.
                ret = string.Format(Resources.Validation.RegexFail, Hint);
            }

            return ret;
        }


    }
}
