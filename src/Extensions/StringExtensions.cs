/*
 * Provides boolean checks on form input for a matching password pair, email format and phone
 * format.
 */
using System.Text.RegularExpressions;

namespace DrameMex.Mobile.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Both values must be non-empty, and string.Equals compares them ordinally, so "Abc" and
        /// "abc" fail.
        /// </summary>
        public static bool IsValidPasswordCombination(this string target, string secondTarget)
        {
            return !string.IsNullOrEmpty(target)
                && !string.IsNullOrEmpty(secondTarget)
                && target.Equals(secondTarget);
        }
        public static bool IsValidEmailAddress(this string target)
        {
            if (string.IsNullOrWhiteSpace(target))
                return false;

            return EmailIsInValidFormat(target?.Trim());
        }

        private static bool EmailIsInValidFormat(string email)
        {
            var pattern = "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
            return Regex.IsMatch(email, pattern) && Regex.Replace(email, pattern, string.Empty).Length == 0;
        }

        public static bool IsPhoneNumber(string number)
        {
            // An empty or null number counts as valid. Otherwise the number must be exactly '+'
            // and nine digits, such as "+123456789".
            return string.IsNullOrEmpty(number) ? true : Regex.Match(number, @"^(\+[0-9]{9})$").Success;
        }

    }
}
