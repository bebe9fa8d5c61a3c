using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.DataModel
{
    /// <summary>
    /// Contract defining behaviour of object, which can copy and paste a specially created IRalrovoSerializable object.
    /// </summary>
    public interface ICopyPaste
    {
        /// <summary>
        /// Gets an IRalrovoSerializable object from this one
        /// </summary>
        /// <returns>an IRalrovoSerializable object</returns>
        IRalrovoSerializable Copy();

        /// <summary>
        /// Whether the object can be copied (Copy())
        /// </summary>
        /// <returns>potential possibilty of copying an object</returns>
        bool CanCopy();

        /// <summary>
        /// Restore this object from the given specially created IRalrovoSerializable object.
        /// </summary>
        /// <param name="o">an IRalrovoSerializable object</param>
        void Paste(IRalrovoSerializable o);

        /// <summary>
        /// Whether this object can be restored from the given IRalrovoSerializable objectt (Paste(IRalrovoSerializable o))
        /// </summary>
        /// <param name="o">an IRalrovoSerializable object</param>
        /// <returns></returns>
        bool CanPaste(IRalrovoSerializable o);
    }
}
