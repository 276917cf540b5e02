using System.ComponentModel;

namespace Autodesk.AutoCAD.ViewModel
{
    internal static class EnumExtensions
    {
        /// <summary>
        /// The exception for a value its enumeration does not define, naming the argument.
        /// </summary>
        public static Exception InvalidEnum(this Enum value, string argumentName)
        {
            return new InvalidEnumArgumentException(argumentName, Convert.ToInt32(value), value.GetType());
        }
    }
}
