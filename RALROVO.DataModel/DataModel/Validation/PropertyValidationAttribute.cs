/*
 * Attribute that attaches a validator type, with optional parameters, to a property, and builds
 * validator instances from those attributes. The PropertyInfo overload reads each attribute on one
 * property and constructs its validator. Whether Parameters is set decides between a
 * (PropertyInfo) constructor and a (PropertyInfo, object[]) constructor. The Type overload
 * collects the validators for every public property of a type once and keeps them in a static
 * cache, so later calls return the same instances.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RALROVO.DataModel.Validation
{
    /// <summary>
    /// Attribute that marks property to be validated by specific validation type
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    public sealed class PropertyValidationAttribute : Attribute
    {
        /// <summary>
        /// The cache is keyed by type, entries are never removed, and the dictionary is used
        /// without locking.
        /// </summary>
        private static Dictionary<Type, List<IPropertyValidation>> m_Validations = new Dictionary<Type, List<IPropertyValidation>>();

        /// <summary>
        /// Base constructor - takes validation type
        /// </summary>
        /// <param name="validationType"></param>
        public PropertyValidationAttribute(Type validationType)
        {
            ValidationType = validationType;
            // The interface is looked up by full name, ignoring case, so non-validators are
            // rejected when the attribute is built.
            if (ValidationType.GetInterface("RALROVO.DataModel.Validation.IPropertyValidation", true) == null)
            {
                throw new ArgumentException("provided type is not validation");
            }
        }

        /// <summary>
        /// Validation type
        /// </summary>
        public Type ValidationType { get; private set; }

        /// <summary>
        /// Parameters for validation type
        /// </summary>
        public object[] Parameters { get; set; }

        static public IEnumerable<IPropertyValidation> GetValidationFor(Type ttype)
        {
            if (ttype != null)
            {
                if (!m_Validations.ContainsKey(ttype))
                {
                    List<IPropertyValidation> list = new List<IPropertyValidation>();
                    m_Validations[ttype] = list;

                    foreach (PropertyInfo info in ttype.GetProperties())
                    {
                        foreach (var ipv in GetValidationFor(info))
                        {
                            list.Add(ipv);
                        }
                    }
                }

                // A read-only wrapper over the cached list, so callers cannot alter the cached
                // validators.
                return m_Validations[ttype].AsReadOnly();
            }
            // A null type yields null rather than an empty sequence.
            return null;
        }

        /// <summary>
        /// Generator for IPropertyValidation enumerator - for single PropertyInfo
        /// </summary>
        /// <param name="info">Property info to get validations for</param>
        /// <returns>IEnumerator&lt;IPropertyValidation&gt; object</returns>
        public static IEnumerable<IPropertyValidation> GetValidationFor(PropertyInfo info)
        {
            // Iterator: validators are created anew each time the result is enumerated.
            if (info != null)
            {
                // With inherit false, only attributes on this property declaration are read.
                var attributes = info.GetCustomAttributes(typeof(PropertyValidationAttribute), inherit: false);
                foreach (PropertyValidationAttribute pva in attributes)
                {
                    IPropertyValidation ipv = null;
                    // An unset Parameters needs a (PropertyInfo) constructor, and a set one needs
                    // (PropertyInfo, object[]); for example, RangedIntValidation is built only
                    // when Parameters is given.
                    if (pva.Parameters == null)
                    {
                        ConstructorInfo ci = pva.ValidationType.GetConstructor(new Type[] { typeof(PropertyInfo) });
                        if (ci != null)
                        {
                            ipv = (IPropertyValidation)ci.Invoke(new object[] { info });
                        }
                    }
                    else
                    {
                        ConstructorInfo ci = pva.ValidationType.GetConstructor(new Type[] { typeof(PropertyInfo), typeof(object[]) });
                        if (ci != null)
                        {
                            ipv = (IPropertyValidation)ci.Invoke(new object[] { info, pva.Parameters });
                        }
                    }

                    // If the needed constructor is missing, the attribute is skipped silently.
                    if (ipv != null)
                    {
                        yield return ipv;
                    }
                }

            }
        }
    }
}
