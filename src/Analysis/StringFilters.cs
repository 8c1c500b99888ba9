/*
 * A string extension that keeps only letters, digits, hyphens and underscores.
 */
namespace Analysis {
    internal static class StringFilters {
        /// <summary>
        /// Builds a new string one kept character at a time, so "my file-1.mp3" becomes
        /// "myfile-1mp3". An empty input returns empty, and a null input throws on its Length.
        /// </summary>
        internal static string KeepSafeCharacters(this string text) {
            string result = "";
            int index = 0;
            while (index < text.Length) {
                char character = text[index];
                if (char.IsLetterOrDigit(character) || (character == '-' || character == '_')) {
                    result += character;
                }
                index++;
            }
            return result;
        }
    }
}
