/*
 * Extension helpers for blank-string checks, lazy mapping over sequences, and converting enum
 * members to and from the text of their DescriptionAttribute. GetValueByDescription builds on
 * GetDescription by scanning every member of the enum type.
 */
using System.ComponentModel;

namespace PaperCutPrinterInstallation
{
    internal static class Extensions
    {
        /// <summary>
        /// The function runs only as the result is enumerated, once per item on each pass, so
        /// nothing happens if the result is never iterated.
        /// </summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> list, Func<T, T> function)
        {
            foreach (var item in list) yield return function(item);
        }
        public static bool IsNullOrEmpty(this string? str) { return string.IsNullOrWhiteSpace(str); }
        public static bool IsNotNullOrEmpty(this string? str) { return !IsNullOrEmpty(str); }
        /// <summary>
        /// Whitespace-only input, including bare CR/LF, gives null; any other input is returned as
        /// is, untrimmed.
        /// </summary>
        public static string? NullIfEmpty(this string? str) { return (str is not null && !IsNullOrEmpty(str.Trim("\r\n".ToCharArray()))) ? str : null; }

        public static IEnumerable<string> EnumerateExceptNull(this string?[] arr)
        {
            return arr.Where(s => s.NullIfEmpty() is not null)!;
        }
        /// <summary>
        /// The check ignores case, and str must not be null because Contains is called on it
        /// directly.
        /// </summary>
        public static bool DoesNotContain(this string? str, string subStr) { return !str!.Contains(subStr, StringComparison.InvariantCultureIgnoreCase); }

        /// <summary>
        /// Custom GetDescription function used to extract enum description to a string varible.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var fi = value.GetType().GetField(value.ToString());

            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(
                typeof(DescriptionAttribute), false);

            // The member must carry a DescriptionAttribute; the first one found is used.
            return attributes[0].Description;
        }

        /// <summary>
        /// This method is used to extract enumm value by its description.
        /// </summary>
        public static T GetValueByDescription<T>(this string description) where T : Enum
        {
            foreach (var value in Enum.GetValues(typeof(T)))
            {
                // The comparison is exact and case-sensitive, and the first matching member wins.
                if (((Enum)value).GetDescription() == description)
                {
                    return (T)value;
                }
            }
            throw new ArgumentException("Value not found", nameof(description));
        }
    }
}
