/// <summary>
/// In the global namespace, so every file sees them without a using.
/// </summary>
public static class StringExtensions
{
    public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }

    public static bool IsNOTNullOrEmpty(this string value)
    {
        return !string.IsNullOrEmpty(value);
    }

    public static string RemoveSpaces(this string value)
    {
        return value.Replace(" ", "");
    }
}
