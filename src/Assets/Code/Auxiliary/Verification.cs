using System.Linq;

namespace Assets.Code.Auxiliary
{
    /// <summary>
    /// Checks of what a player types into the login and register fields.
    /// </summary>
    public static class Verification
    {
        /// <summary>
        /// The input without white space and control characters; empty when nothing else is left.
        /// </summary>
        public static string SanitizeInput(string input)
        {
            return input == null ? string.Empty : new string(input.Where(c => !char.IsWhiteSpace(c) && !char.IsControl(c)).ToArray());
        }

        public static bool IncludesAlphaChars(string input)
        {
            return input != null && input.Any(char.IsLetter);
        }

        public static int GetDigitCount(string input)
        {
            return input == null ? 0 : input.Count(char.IsDigit);
        }
    }
}
