using System;

namespace RALROVO.DataModel.UndoRedo
{
    /// <summary>
    /// Marks DataModel property as undoable - allows setters of DataModel classes to work with UndoManager
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UndoablePropertyAttribute : Attribute
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        public UndoablePropertyAttribute()
        {
        }

        /// <summary>
        /// Throws if the target is null or has no such public property; inherited attribute copies
        /// are not counted.
        /// </summary>
        static public bool IsUndoable(object target, string propertyName)
        {
            return target.GetType().GetProperty(propertyName).GetCustomAttributes(typeof(UndoablePropertyAttribute), false).Length > 0;
        }
    }
}
