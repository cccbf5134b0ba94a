namespace Weldalio.Util;

/// <summary>
/// Text of a value that may be missing: the watch assistants read quote fields, markets and codes
/// with it and take an empty text for none.
/// </summary>
public static class SafeStringExtension
{
    public static string SafeToString(this object? value)
    {
        return value?.ToString() ?? string.Empty;
    }
}
