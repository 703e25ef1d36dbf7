namespace JalteLio.Companion.Notifications;

/// <summary>
/// The only thing that crosses from the companion into continuous training.
/// Deliberately small - see team/catalog-contract.md.
///
/// The bus is the source of truth for WHETHER something happened; this is the thin
/// per-notification wrapper for HOW to tell the player. New optional fields may be added;
/// existing ones are never renamed.
/// </summary>
internal sealed record Notification(
    string Id,       // matches a rule id in the catalog
    string Title,    // already translated
    string Body,     // already translated
    string Action = "open", // "open" | "train"
    string FiringId = "")   // unique per FIRING, not per rule
{
    /// <summary>A fresh id for one firing, so two deliveries of the same rule can't collide as dupes.</summary>
    public static string NewFiringId() => Guid.NewGuid().ToString("N");
}
