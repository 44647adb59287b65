namespace quareTo.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Lower case with ç and ë written as c and e, so searches match however the letters were
        /// typed.
        /// </summary>
        public static string GetAlbanianNormalizedText(this string text)
        {
            return text?.ToLowerInvariant().Replace('ç', 'c').Replace('ë', 'e');
        }

        /// <summary>
        /// The search box text as the list filters compare it: trimmed and normalized.
        /// </summary>
        public static string FormatSearch(this string text)
        {
            return text?.Trim().GetAlbanianNormalizedText();
        }
    }
}
