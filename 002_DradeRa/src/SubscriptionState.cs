/// <summary>
/// Three subscription states; Valid is 0, so an unset value reads Valid.
/// </summary>
public enum SubscriptionState
{
    Valid,
    NoSubscription,
    Expired
}
