// Stand-in for the obfuscator's string helper. Its string table is not in the project, so no
// hidden string is decoded: DecodeString hands back the id itself, as text.
using System.Globalization;

public static class StringDecoder
{
    public static string DecodeString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
