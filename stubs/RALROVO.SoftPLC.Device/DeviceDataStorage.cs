// Stand-in for the data storage of the soft-PLC device runtime (ISoftPLCDataStorage); see
// SoftPLCDevice.
using System;
using System.Collections;
using System.Threading.Tasks;
using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.SoftPLC.DataAccess;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;

namespace RALROVO.SoftPLC.Device
{
	/// <summary>
	/// Serves the variables of an engine variables storage. With no engine cycle to wait for, a
	/// written value is committed at once.
	/// </summary>
	public class DeviceDataStorage : ISoftPLCDataStorage
	{
		private VariablesStorage m_variables;
		private DeviceStatistics m_statistics;

		public DeviceDataStorage(VariablesStorage variables, DeviceStatistics statistics)
		{
			m_variables = variables;
			m_statistics = statistics;
		}

		public VariableDescriptionList ListAvailableVariables(VariableSelection selection)
		{
			VariableDescriptionList descriptions = new VariableDescriptionList(SoftPLCDevice.RUNTIME_VERSION);
			descriptions.AddAllDescriptions(selection, m_variables);
			return descriptions;
		}

		public VariableDescriptionList GetDescriptionsByName(string[] variable_names)
		{
			VariableDescriptionList descriptions = new VariableDescriptionList(SoftPLCDevice.RUNTIME_VERSION);
			foreach (DictionaryEntry entry in m_variables)
			{
				VariableItem item = (VariableItem)entry.Value;
				IVariable variable = item.EngineVariable;
				if (Array.IndexOf(variable_names, variable.Name) >= 0)
				{
					descriptions.AddDescription(new VariableDescription(SoftPLCDevice.RUNTIME_VERSION, variable.GUID, variable.Name, item.VariableNamePrefix, variable.Unit, VariableImage.GetVariableType(variable)));
				}
			}
			descriptions.AlphabeticallySort();
			return descriptions;
		}

		/// <summary>
		/// GUIDs that the storage does not hold are left out.
		/// </summary>
		public VariableImageList GetVariablesByGUIDs(Guid[] guids)
		{
			double started_at = m_statistics.UpTime;
			VariableImageList images = new VariableImageList();
			foreach (Guid guid in guids)
			{
				VariableItem item = m_variables[guid];
				if (item != null)
				{
					images.AddVariable(new VariableImage(item.EngineVariable));
				}
			}
			m_statistics.CountRequest(started_at);
			return images;
		}

		public Task<VariableImageList> GetVariablesByGUIDsAsync(Guid[] guids)
		{
			return Task.FromResult(GetVariablesByGUIDs(guids));
		}

		public VariableImageList GetVariablesByGUIDs(Guid[] guids, int offset, int length)
		{
			return GetVariablesByGUIDs(guids.AsSpan(offset, length).ToArray());
		}

		public void SetVariables(VariableImageList new_values, RemoteVersion remoteVersion)
		{
			double started_at = m_statistics.UpTime;
			foreach (VariableImage image in new_values)
			{
				VariableItem item = m_variables[image.GUID];
				if (item != null)
				{
					item.EngineVariable.SetValue(image.Value, image.ValueAttrs);
					item.EngineVariable.CommitValue(true, false);
				}
			}
			m_statistics.CountRequest(started_at);
		}

		public Task SetVariablesAsync(VariableImageList new_values, RemoteVersion remoteVersion)
		{
			SetVariables(new_values, remoteVersion);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Puts every output's mode variable back to automatic.
		/// </summary>
		public void SetEverythingToAutomat()
		{
			foreach (DictionaryEntry entry in m_variables)
			{
				VariableItem item = (VariableItem)entry.Value;
				if (item.VariableOrigin == VariableOrigin.OutputMode)
				{
					item.EngineVariable.SetValue((long)OutputMode.Automatic, ValueAttributes.NowAndGood);
					item.EngineVariable.CommitValue(true, false);
				}
			}
		}
	}
}
