/// <summary>
/// State of a subscription (UserInfo.subscription.status), sent as a number.
/// </summary>
public enum SubscriptionStatus
{
    INACTIVE = 0,
    ACTIVE = 1,
    CANCELED = 2,
    EXPIRED = 3
}
