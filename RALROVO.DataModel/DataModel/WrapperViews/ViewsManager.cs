using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RALROVO.DataModel.WrapperViews
{
    /// <summary>
    /// Gives the views of data objects by view name. A view type is registered under a name for a
    /// data type (it applies to derived data types too) and is created with the data object as its
    /// only constructor argument.
    /// </summary>
    public class ViewsManager
    {
        private static readonly ViewsManager s_CurrentManager = new ViewsManager();

        private readonly Dictionary<Tuple<string, Type>, Tuple<Type, bool>> m_ViewTypes = new Dictionary<Tuple<string, Type>, Tuple<Type, bool>>();

        /// <summary>
        /// Views kept per data object, by name; they live as long as their data object.
        /// </summary>
        private readonly ConditionalWeakTable<object, Dictionary<string, object>> m_Views = new ConditionalWeakTable<object, Dictionary<string, object>>();

        /// <summary>
        /// The manager the application uses.
        /// </summary>
        public static ViewsManager CurrentManager
        {
            get { return s_CurrentManager; }
        }

        /// <summary>
        /// Registers (or replaces) the view type named name for a data type.
        /// </summary>
        /// <param name="name">name of the view</param>
        /// <param name="dataType">the data type</param>
        /// <param name="viewType">the view type, with a constructor taking the data object</param>
        /// <param name="keepView">true: one view per data object, kept and given on every call; false: a new view on every call</param>
        public void AddNamedViewFor(string name, Type dataType, Type viewType, bool keepView)
        {
            m_ViewTypes[Tuple.Create(name, dataType)] = Tuple.Create(viewType, keepView);
        }

        /// <summary>
        /// The view named name of a data object.
        /// </summary>
        /// <returns>the view, or null when data is null or no view of that name is registered for its type</returns>
        public object GetNamedViewFor(string name, object data)
        {
            if (data == null)
            {
                return null;
            }
            Tuple<Type, bool> registration = null;
            for (Type type = data.GetType(); type != null && registration == null; type = type.BaseType)
            {
                m_ViewTypes.TryGetValue(Tuple.Create(name, type), out registration);
            }
            if (registration == null)
            {
                return null;
            }
            if (!registration.Item2)
            {
                return Activator.CreateInstance(registration.Item1, data);
            }
            Dictionary<string, object> views = m_Views.GetOrCreateValue(data);
            object view;
            if (!views.TryGetValue(name, out view))
            {
                view = Activator.CreateInstance(registration.Item1, data);
                views[name] = view;
            }
            return view;
        }
    }
}
