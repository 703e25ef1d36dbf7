/// <summary>
/// Kinds of paywall offer: premium, free trial or refer-a-friend.
/// </summary>
public enum PaywallType {
  getPremium,
  freeTrial,
  referAFriend
}
