namespace RALROVO.Controls.Wpf
{
    /// <summary>
    /// The buttons a <see cref="MessageBox"/> offers.
    /// </summary>
    public enum MessageBoxButton
    {
        /// <summary>
        /// A single OK button.
        /// </summary>
        OK,

        /// <summary>
        /// Yes and No.
        /// </summary>
        YesNo
    }
}
