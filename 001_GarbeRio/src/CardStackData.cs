/// <summary>
/// Holds the StackType enum, whose only value is NORMAL.
/// </summary>
public static class CardStackData
{
    public enum StackType
    {
        NORMAL
    }
}
