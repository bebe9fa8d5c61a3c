using System.Collections;
using System.Resources;
using RALROVO.EvaluationEngine.FBD;

namespace RALROVO.EvaluationEngine.FBD.UI
{
	/// <summary>
    /// Provides a set of functions that help in creating new editors of FBD. In the UI this class encompasses
    /// all common functions already implemented in @b NodeEditor class since the new editors have to inherit from
    /// this base class. Functions implementing complete set of graphics functions must be implemented independently. 
    /// </summary>
	public abstract class EditorHelper
	{
        /// <summary>
        /// Gets translation of terminal name.
        /// </summary>
        /// <param name="string_cache">Cache for resources.</param>
        /// <param name="terminal_name">Terminal name for translation.</param>
        /// <param name="resource_manager">Source of translations.</param>
        /// <returns>Translated description or empty string if the description is not found inside resources.</returns>
        public static string GetTerminalDescription(Hashtable string_cache, string terminal_name, ResourceManager resource_manager)
		{
            // Without a cache or a resource manager, every lookup returns an empty string.
            if (string_cache == null || resource_manager == null)
                return "";


			string translated_description = string_cache[terminal_name] as string;
			if(translated_description == null)
			{
				try
				{
					// A missing resource yields null or an exception; both end as an empty string.
					translated_description = resource_manager.GetString(terminal_name);
				}
				catch
				{   
                    // ignore errors - the terminal description is not always present
				}
				if(translated_description == null)
				{
					translated_description = "";
				}
				// Misses are cached as an empty string too, so the resource manager is asked only
				// once per name.
				string_cache.Add(terminal_name, translated_description);
			}
			return translated_description;
        }
	}
}
