/*
 * Stand-in for the program's hidden string table. The real table and its strings are not part of
 * these sources, so each string is shown by its id: ReadString(1120) returns "1120".
 */
namespace Analysis
{
    internal static class EmbeddedStringTable
    {
        internal static string ReadString(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
