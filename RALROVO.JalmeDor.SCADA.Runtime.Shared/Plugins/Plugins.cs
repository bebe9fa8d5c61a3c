/*
 * Scans a directory for assemblies and collects each non-abstract, non-interface type that
 * implements a given interface, directly or through inheritance, along with the assembly it came
 * from. Files that fail to load, and modules whose types cannot be listed, are skipped without
 * report. InvokeStaticFieldMember then reads a named public static field from such a type and
 * returns null when no such field exists.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Plugins
{
    public class PluginAssemblyInfo
    {
        public Assembly ImplementingAssembly;
        public Type ImplementingType;
        public PluginAssemblyInfo() { }
    }

    public abstract class Plugins
    {
        /// <summary>
        /// Matches only when the type equals the criteria exactly; a null criteria never matches.
        /// Its signature fits the TypeFilter delegate.
        /// </summary>
        private static bool Filter(Type t, object criteria)
        {
            if (criteria == null)
                return false;

            Type needed_type = (Type)criteria;
            if (t == needed_type)
                return true;
            else
                return false;
        }

        public static PluginAssemblyInfo[] LoadTypesImplementingTypes( Type implemented_type, string path, string search_pattern )
        {
            ArrayList ai = new ArrayList();

            string[] AssemblyNames;
            // Lists only the top directory, not subfolders; a missing directory throws here,
            // outside the try blocks.
            AssemblyNames = Directory.GetFiles(path, search_pattern);

            foreach (string s in AssemblyNames)
            {
                try
                {
                    // A file that is not a loadable assembly throws and is caught below, so only
                    // that file is skipped.
                    Assembly dll = Assembly.LoadFrom(s);
                    Module[] modules = dll.GetModules();

                    foreach (Module m in modules)
                    {
                        try
                        {
                            // If the types of a module cannot all be loaded, the whole module is
                            // skipped by the inner catch.
                            Type[] types = m.GetTypes();
                            foreach (Type t in types)
                            {
                                if (t.IsInterface || t.IsAbstract)
                                {
                                    continue;   // skip interfaces and abstract types
                                }

                                Type[] interfaces_implemented = t.GetInterfaces();
                                foreach (Type ti in interfaces_implemented)
                                {
                                    // GetInterfaces includes inherited interfaces, and the break
                                    // ensures each type is added at most once.
                                    if (ti == implemented_type)
                                    {
                                        PluginAssemblyInfo ti_info = new PluginAssemblyInfo();
                                        ti_info.ImplementingAssembly = dll;
                                        ti_info.ImplementingType = t;

                                        ai.Add( ti_info );
                                        break;
                                    }
                                }
                            }
                        }
                        catch ( Exception e )
                        {
                            // The exception text is built and discarded, so the failure leaves no
                            // trace.
                            e.ToString();
                        }
                    }

                }
                catch ( Exception e )
                {
                    e.ToString();
                }
            }

            PluginAssemblyInfo[] plugin_info = new PluginAssemblyInfo[ai.Count];
            ai.CopyTo( plugin_info );
            return plugin_info;
        }

        public static object InvokeStaticFieldMember(Type t, string field_name)
        {
            // GetField with only a name finds public fields; GetValue(null) reads a static field,
            // and a missing field returns null.
            FieldInfo factory_object = t.GetField(field_name);
            if (factory_object != null)
            {
                return factory_object.GetValue(null);
            }

            return null;
        }
    }
}
