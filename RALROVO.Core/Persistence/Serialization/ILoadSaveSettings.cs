namespace RALROVO.Core.Persistence.Serialization
{
    /// <summary>
    /// An object, such as a control, whose settings are kept as a serializable object.
    /// </summary>
    public interface ILoadSaveSettings
    {
        /// <summary>
        /// Applies settings taken earlier by SaveSettings.
        /// </summary>
        void LoadSettings(IRalrovoSerializable settings);

        /// <summary>
        /// Takes the current settings.
        /// </summary>
        IRalrovoSerializable SaveSettings();
    }
}
