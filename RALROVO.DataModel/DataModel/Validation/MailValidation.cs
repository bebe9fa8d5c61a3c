/*
 * Checks that a string property holds an e-mail address, optionally allowing the empty string.
 * Each address that passes the pattern goes into a cache shared by all instances. ValidateCore
 * consults that cache first, and GetCachedMailList exposes it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Linq;

namespace RALROVO.DataModel.Validation
{
    /// <summary>
    /// Mail string - caching previously validated strings
    /// </summary>
    public class MailValidation : PropertyValidation<string>
    {
        static readonly Regex m_MailAddressExpression = new Regex(@"[a-zA-Z_0-9\.\-]*@[a-zA-Z_0-9\-]+(\.[a-zA-Z_0-9]+)+", RegexOptions.Compiled);
        static readonly Hashtable m_MailCache = new Hashtable();   // to allow faster double checking;

        bool m_AllowEmpty;

        static public IEnumerable<string> GetCachedMailList()
        {
            return m_MailCache.Values.Cast<string>();
        }


        public MailValidation(PropertyInfo pi)
            : base(pi)
        {
        }

        public MailValidation(PropertyInfo pi, params object[] o)
            : base(pi)
        {
            // Only a bool first parameter is read; otherwise empty strings stay disallowed.
            if ((o.Length > 0) && (o[0] is bool))
            {
                m_AllowEmpty = (bool)o[0];
            }
        }

        protected override int ValidateCore(object target, string value)
        {
            if (value == null)
            {
                return 1;
            }

            if (m_MailCache.ContainsKey(value))     // mails already in the cache passed a previous check
            {
                return 0;
            }

            // The empty string passes only when allowed; it never reaches the cache, since the
            // pattern requires an @.
            if (m_AllowEmpty && (value == string.Empty))
            {
                return 0;
            }

            var regexValidation = m_MailAddressExpression.Match(value);
            if (!regexValidation.Success || regexValidation.Value != value)
            {
                return 1;
            }

            // Cached globally, so later checks of the same address in any instance skip the regex.
            m_MailCache[value] = value;
            return 0;
        }

        protected override string GetErrorInfoCore(int flag)
        {
            string ret = null;
            if (flag == 1)
            {
                ret = string.Format(Resources.Validation.InvalidMail);
            }

            return ret;
        }
    }
}
