using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.AutoCAD.Windows;
using System.Text;

namespace Autodesk.AutoCAD.UserControls
{
    /// <summary>
    /// EventArgs for the error event on the user input.
    /// </summary>
    internal class ValidationErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Ctor - empty.
        /// </summary>
        public ValidationErrorEventArgs() { }

        /// <summary>
        /// ctor
        /// </summary>
        public ValidationErrorEventArgs(string msg, ValidCharacterErrorType type)
        {
            this.ErrorType = type;
            this.Message = msg;
        }

        public ValidationErrorEventArgs(string msg, ValidCharacterErrorType type, string newValue)
        {
            this.ErrorType = type;
            this.Message = msg;
            this.NewValue = newValue;
        }
        /// <summary>
        /// Error Type
        /// </summary>
        public enum ValidCharacterErrorType
        {
            /// <summary>
            /// Empty is the default value, so a newly created args has this type until it is set.
            /// </summary>
            Empty,
            ExceedMaxChars,
            InvalidCharacters
        };
        /// <summary>
        /// Message to be displayed to the user.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Filled in by DoubleClickEditTextBox with the rejected text before ValidationHasError is
        /// raised.
        /// </summary>
        public string NewValue { get; set; }

        public ValidCharacterErrorType ErrorType { get; set; }
    }

    /// <summary>
    /// Validation Rule to check for unsupported characters.
    /// </summary>
    internal class ValidCharactersRule : ValidationRule
    {
        /// <summary>
        /// ctor
        /// </summary>
        public ValidCharactersRule() { }
        #region properties
        /// <summary>
        /// Define a list of characters unsupported by the Layout tab rename panel.
        /// </summary>
        public List<char> InvalidChars
        {
            get
            {
                // A new list is built on each read. Its order is the order in which the characters
                // are added to the error message.
                return new List<char> { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`' };
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Run validation logic on the input string.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A null, empty or whitespace-only value counts as Empty.
            string newValue = value as string;
            ValidationErrorEventArgs args = new ValidationErrorEventArgs();
            //check on null/empty strings
            if (string.IsNullOrEmpty(newValue) || newValue.Trim().Length == 0)
            {

                args.Message = ResxResource.GetString("LayoutSwitch_EmptyName");
                args.ErrorType = ValidationErrorEventArgs.ValidCharacterErrorType.Empty;
                return new ValidationResult(false, args);
            }
            //trim the string, before checking for invalid characters.
            newValue = newValue.Trim();
            try
            {
                if (ParseInputStringForInvalid(newValue, out args))
                {
                    return new ValidationResult(true, args);
                }
                else
                {
                    return new ValidationResult(false, args);
                }
            }
            catch (Exception ex) 
            {
                // Any exception becomes a failed result with its message. ErrorType stays at its
                // default, Empty.
                args.Message = ex.Message;
                return new ValidationResult(false, args);
            }
        }


        /// <summary>
        /// parses the input string for the presence of invalid characters
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        private bool ParseInputStringForInvalid(string input, out ValidationErrorEventArgs output)
        {
            output = new ValidationErrorEventArgs();
            //check on length
            if (input.Length > 255)
            {
                output.Message = ResxResource.GetString("LayoutSwitch_NameTooLong");
                output.ErrorType = ValidationErrorEventArgs.ValidCharacterErrorType.ExceedMaxChars;
                return false;
            }
            if (input.IndexOfAny(InvalidChars.ToArray()) != -1)
            {
                output.Message = ResxResource.GetString("LayoutSwitch_NameUnsupportedCharacters");
                output.ErrorType = ValidationErrorEventArgs.ValidCharacterErrorType.InvalidCharacters;
                foreach (var item in InvalidChars)
                {
                    // Each unsupported character is appended after a space, for example "... < > /
                    // \ ...".
                    output.Message += " " + item;
                }

                return false;
            }

            return true;
        }
        #endregion
    }
}
