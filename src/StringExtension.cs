using System;

public static class StringExtension
{
    /// <summary>
    /// Keeps the text up to and including the first match, e.g. "demoooo" with "o" gives "demo".
    /// The text is unchanged when there is no match.
    /// </summary>
    public static string RemoveEverythingAfterFirst(this string s, string match)
    {
        int index = s.IndexOf(match, StringComparison.Ordinal);
        if (index < 0)
        {
            return s;
        }

        return s.Substring(0, index + match.Length);
    }

    public static bool IsNullOrEmpty(this string s)
    {
        return string.IsNullOrEmpty(s);
    }
}
