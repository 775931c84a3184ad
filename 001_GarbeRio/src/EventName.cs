/// <summary>
/// Event ids sent through EventReporter.ReportEvent.
/// </summary>
public static class EventName
{
    public const string SHOP_ENTERED_FRIEND_CODE = "SHOP_ENTERED_FRIEND_CODE";
    public const string SHOP_ENTERED_GIFT_CODE = "SHOP_ENTERED_GIFT_CODE";
}
