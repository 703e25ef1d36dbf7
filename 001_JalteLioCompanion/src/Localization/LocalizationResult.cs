/*
 * Outcomes of fetching localized text: updated, unchanged, unavailable or throttled.
 */
namespace JalteLio.Companion.Localization;

internal enum LocalizationResult {
    Updated,
    Unchanged,
    Unavailable,
    Throttled,
}
