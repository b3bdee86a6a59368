/// <summary>
/// The numbers the script layouts are built from (lengths, banks, offsets and data indices), by
/// position.
/// </summary>
internal static class ConfigurationConstants
{
    private static readonly int[] Values = { 0, 1, 7, 2, 5, 4, 9, 12, 3, 6, 10, 8 };

    internal static int cm(int index)
    {
        return Values[index];
    }
}
