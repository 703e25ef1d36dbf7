/// <summary>
/// Declaration order numbers the states from None = 0 through Created, GoToConfirme, Completed and
/// Expired to Done = 5.
/// </summary>
public enum PurchaseState
{
    None,
    Created,
    GoToConfirme,
    Completed,
    Expired,
    Done
}
