/// <summary>
/// Product kinds: consumable or non-consumable.
/// </summary>
public enum ProductType
{
    Consumable,
    Non_Consumable
}
