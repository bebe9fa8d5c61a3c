/*
 * Defines access to a device's variables: listing descriptions by selection or by name, reading
 * variable images by GUID synchronously, asynchronously or with an offset and length, and writing
 * new values together with a remote version. It can also reset every variable to automatic.
 */
using System;
using System.Threading.Tasks;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;

namespace RALROVO.SoftPLC.DataAccess
{
	public interface ISoftPLCDataStorage
	{
		VariableDescriptionList ListAvailableVariables (VariableSelection selection);

		VariableDescriptionList GetDescriptionsByName (string[] variable_names);
		VariableImageList GetVariablesByGUIDs (Guid[] guids);
		Task<VariableImageList> GetVariablesByGUIDsAsync (Guid[] guids);
		VariableImageList GetVariablesByGUIDs (Guid[] guids, int offset, int length);
        void SetVariables (VariableImageList new_values, RemoteVersion remoteVersion);
        Task SetVariablesAsync (VariableImageList new_values, RemoteVersion remoteVersion);
		void SetEverythingToAutomat ();
	}
}
