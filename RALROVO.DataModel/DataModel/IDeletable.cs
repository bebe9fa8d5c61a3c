namespace RALROVO.DataModel
{
	/// <summary>
	/// Abstracts the idea of removing the object from the whole model
	/// </summary>
	public interface IDeletable
	{
		/// <summary>
		/// Delete this object
		/// </summary>
		void Delete();

		/// <summary>
		/// Whether this object can be deleted
		/// </summary>
		/// <returns>whether the object this object can be or not deleted</returns>
		bool CanDelete();
	}

	/// <summary>
	/// Abstracts the idea of removing the object from the parent passed as argument
	/// </summary>
	public interface IDeletableFrom
	{
		/// <summary>
		/// Delete this object from the remainder reference passed as argument
		/// </summary>
		/// <param name="from">Reference from which to delete this object.</param>
		void Delete(object from);

		/// <summary>
		/// Whether this object can be deleted
		/// </summary>
		/// <param name="from">Reference from which to delete this object.</param>
		/// <returns>whether the object this object can be or not deleted</returns>
		bool CanDelete(object from);
	}
}
