using System.Collections;
using System.Resources;

namespace RALROVO.EvaluationEngine.FBD.UI
{
	public abstract class EditorHelper
	{
		/// <summary>
		/// Looks up a terminal's help text once per name and caches it; names without a resource
		/// are cached as empty so the lookup is not retried.
		/// </summary>
		public static string GetTerminalDescription(Hashtable string_cache, string terminal_name, ResourceManager resource_manager)
		{
			if (string_cache == null || resource_manager == null)
				return "";

			string desc = string_cache[terminal_name] as string;
			if (desc == null)
			{
				try
				{
					desc = resource_manager.GetString(terminal_name);
				}
				catch
				{
					// Ignore errors, this may mean there is no resource located on the name.
					// just store it away as an empty string for performance reasons
				}
				if (desc == null)
					desc = "";
				// Add throws on a duplicate key, so the cache must not be filled for this name by
				// another path between the lookup and here.
				string_cache.Add(terminal_name, desc);
			}
			return desc;
		}
	}
}
