/*
 * Checks a file name typed into a WPF binding: null or unset input passes, a name that would make
 * the target path too long fails, and a name containing a forbidden file-name character fails. The
 * length check runs only when Params.Data holds a non-empty full path, whose directory and
 * extension are combined with the candidate name. An exception thrown outside ValidateLength, such
 * as a non-string value failing the cast, is swallowed, and that check then counts as passed.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace MovieMaker.Common.Rule
{
    public class FileNameRule : ValidationRule
    {
        /// <summary>
        /// Regex character class matching any one of backslash, slash, colon, asterisk, question
        /// mark, double quote, angle brackets or pipe; the raw pattern text is also appended to the
        /// error message shown to the user.
        /// </summary>
        private string invalidChars = @"[\\/:*?""<>|]";

        public ValidationParams Params { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // UnsetValue is what WPF passes before a binding has produced a value, so it is
            // accepted rather than checked.
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return ValidationResult.ValidResult;
            }
            try
            {
                bool isTooLong = ((Params != null) && !string.IsNullOrEmpty(Params.Data) && !ValidateLength((string)value, Params.Data));
                if (isTooLong)
                {
                    return new ValidationResult(false, @"The specified path, file name, or both are too long. The fully qualified file name must be less than 260 characters, and the directory name must be less than 248 characters.");
                }
            }
            catch (Exception) { }
            try
            {
                if (Regex.IsMatch((string)value, invalidChars))
                {
                    return new ValidationResult(false, "The file name cannot contain the following characters:" + invalidChars);
                }
            }
            catch (Exception) { }
            return ValidationResult.ValidResult;
        }

        private bool ValidateLength(string exportName,string exportFull)
        {
            // Fallback directory under the user's Personal folder, replaced whenever exportFull is
            // non-empty.
            string defPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SolreVio MovieMaker", "output");
            try
            {
                string ext = Path.GetExtension(exportFull);
                if (!string.IsNullOrEmpty(exportFull))
                {
                    // Example: exportFull "C:\out\movie.mp4" and exportName "clip" give
                    // "C:\out\clip.mp4", 15 characters, which passes.
                    defPath = Path.GetDirectoryName(exportFull);
                }
                // Rebuilds directory, separator, name and extension (GetExtension keeps its dot).
                // The total must stay under 248 characters.
                return (string.Format(@"{0}{1}{2}{3}",defPath,Path.DirectorySeparatorChar,exportName,ext).Length < 248);
            }
            catch 
            {
                // Any path error, such as illegal characters in exportFull, returns false, which
                // Validate reports as a too-long name.
                return false;
            }
        }
    }
}
