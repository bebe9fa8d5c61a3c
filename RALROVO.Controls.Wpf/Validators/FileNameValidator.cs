using System.Globalization;
using System.IO;
using System.Windows.Controls;

namespace RALROVO.Controls.Wpf.Validators
{
    /// <summary>
    /// Accepts a text that can be used as a file name: not blank, and free of the characters that
    /// a Windows file name cannot hold, path separators included.
    /// </summary>
    public class FileNameValidator : ValidationRule
    {
        private static readonly char[] s_InvalidCharacters = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// The error content is a message for the user.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string fileName = value as string;
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return new ValidationResult(false, "The name must not be empty.");
            }
            if (fileName.IndexOfAny(s_InvalidCharacters) >= 0 || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return new ValidationResult(false, "The name must not contain any of the characters \\ / : * ? \" < > |.");
            }
            return ValidationResult.ValidResult;
        }
    }
}
