namespace RALROVO.DataModel.Validation
{
    /// <summary>
    /// Validation of a whole object. Each set bit of the result maps to a message from
    /// GetErrorInfo, using the same bits as IPropertyValidation.
    /// </summary>
    public interface IObjectValidation
    {
        /// <summary>
        /// Check that the specified object is in a valid state.
        /// </summary>
        /// <param name="target">The parent model object.</param>
        /// <returns>Bitwise flag indicating various errors/warnings.</returns>
        int Validate(object target);

        /// <summary>
        /// Textual description of a particular error in the model.
        /// Individual bits correspond to bits of the return value of
        /// IObjectValidation.Validate() and IPropertyValidation.Validate().
        /// </summary>
        /// <param name="flag">Bitwise flag.</param>
        /// <returns>Textual description of the error.</returns>
        string GetErrorInfo(int flag);
    }
}
