using System.Text.RegularExpressions;
using JalteLio.Companion.Context;

namespace JalteLio.Companion.Notifications;

/// <summary>
/// Turns "{time.hour}" style placeholders in a notification's title/body into real values
/// from the current context snapshot.
/// </summary>
internal static class TokenRenderer
{
    private static readonly Regex _token = new(@"\{([a-zA-Z0-9_.]+)\}", RegexOptions.Compiled);

    /// <summary>
    /// Replaces every token with its context value. Returns false when any token has no value,
    /// so nothing ever reaches a player with a raw `{token}` left in it.
    /// </summary>
    public static bool TryRender(string template, ContextSnapshot context, out string rendered)
    {
        string missing = null;
        rendered = _token.Replace(template, match =>
        {
            var key = match.Groups[1].Value;
            var value = context.GetString(key);
            // An empty value counts as missing, so a blank never replaces a placeholder.
            if (string.IsNullOrEmpty(value))
            {
                // Only the first missing key is logged, but every token is still scanned.
                missing ??= key;
                // The token is left in place; the caller must drop the text when this returns
                // false.
                return match.Value;
            }
            return value;
        });

        if (missing is null)
            return true;

        Log.Info($"Token '{{{missing}}}' could not be resolved.");
        return false;
    }
}
