using System.Windows;

namespace RALROVO.Controls.Wpf
{
    /// <summary>
    /// Shows a message to the user and tells which button was pressed.
    /// </summary>
    public static class MessageBox
    {
        #region Public Methods

        /// <summary>
        /// Shows a message with an OK button.
        /// </summary>
        /// <returns>true when OK was pressed</returns>
        public static bool? Show(string messageBoxText)
        {
            return Show(null, messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        /// <summary>
        /// Shows a message with a caption and an OK button.
        /// </summary>
        /// <returns>true when OK was pressed</returns>
        public static bool? Show(string messageBoxText, string caption)
        {
            return Show(null, messageBoxText, caption, MessageBoxButton.OK);
        }

        /// <summary>
        /// Shows a message over its owner.
        /// </summary>
        /// <param name="owner">window the message is modal to, or null</param>
        /// <param name="messageBoxText">the message</param>
        /// <param name="caption">title of the message</param>
        /// <param name="button">the buttons offered</param>
        /// <returns>true for OK or Yes, false for No, null when the message was closed otherwise</returns>
        public static bool? Show(Window owner, string messageBoxText, string caption, MessageBoxButton button)
        {
            System.Windows.MessageBoxButton buttons = (button == MessageBoxButton.YesNo) ? System.Windows.MessageBoxButton.YesNo : System.Windows.MessageBoxButton.OK;
            MessageBoxResult result = (owner != null)
                ? System.Windows.MessageBox.Show(owner, messageBoxText, caption, buttons)
                : System.Windows.MessageBox.Show(messageBoxText, caption, buttons);

            switch (result)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    return true;
                case MessageBoxResult.No:
                    return false;
                default:
                    return null;
            }
        }

        #endregion
    }
}
