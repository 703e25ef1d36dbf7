/// <summary>
/// Currency kinds: eur is 0 and the default, and coin is 1.
/// </summary>
public enum CurrencyType { eur, coin }
