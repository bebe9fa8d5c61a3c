/*
 * Class attribute naming the DataModelUndoItemBase type that builds undo items for a data model
 * class, and constructing those items by reflection. A type given to the attribute must derive
 * from DataModelUndoItemBase and declare both public constructors that the factory methods invoke;
 * otherwise the constructor throws. The parameterless form uses DataModelUndoItemBase itself.
 */
using System;

namespace RALROVO.DataModel.UndoRedo
{
    /// <summary>
    /// Undoable attribute marks an undoable DataModelBase class, so we can create undoable state representation when needed
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class UndoableAttribute : Attribute
    {
        public UndoableAttribute(Type type)
        {
            // IsSubclassOf is false for DataModelUndoItemBase itself, so passing that type here
            // throws; the parameterless constructor covers it instead.
            if (type.IsSubclassOf(typeof(DataModelUndoItemBase)) &&
                (type.GetConstructor(m_Carray) != null) &&
                (type.GetConstructor(m_Carray2) != null))
            {
                UndoType = type;
            }
            else
            {
                throw new ArgumentException(string.Format("provided type is not subclass of {0}, or it doesnt have constructor of form (object, string, object)", typeof(DataModelUndoItemBase).ToString()));
            }
        }

        /// <summary>
        /// Empty constructor - uses DataModelUndoItemBase as undo type
        /// </summary>
        public UndoableAttribute()
        {
            UndoType = typeof(DataModelUndoItemBase);
        }

        public Type UndoType { get; private set; }

        /// <summary>
        /// These are the parameter lists of the general constructor (target, subtarget, old state,
        /// new state) and the property constructor (target, property name, old value).
        /// </summary>
        static private Type[] m_Carray = new Type[] { typeof(IDataModel), typeof(object), typeof(object), typeof(object) };
        static private Type[] m_Carray2 = new Type[] { typeof(IDataModel), typeof(string), typeof(object) };

        public DataModelUndoItemBase GetUndoItemFor(object target, string propertyName, object oldValue)
        {
            // At run time the target must be an IDataModel or Invoke throws, and the new item
            // reads the property's current value as its new state.
            return (DataModelUndoItemBase)UndoType.GetConstructor(m_Carray2).Invoke(new object[] { target, propertyName, oldValue });
        }

        public DataModelUndoItemBase GetUndoItemFor(object target, object subtarget, object oldState, object newState)
        {
            return (DataModelUndoItemBase)UndoType.GetConstructor(m_Carray).Invoke(new object[] { target, subtarget, oldState, newState });
        }
    }
}
