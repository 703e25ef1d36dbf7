/*
 * Fetches the localization rows from a sheet's gviz query endpoint and turns them into a
 * LocalizationCatalog. The reply text is cut down to its JSON object and deserialized. The row
 * labelled LANGUAGE CODE maps columns to languages, and every other keyed row becomes a key with
 * its texts per language. The catalog gets a content hash, which lets the caller tell whether
 * anything changed. A missing sheet id, a reply that is not gviz, or a reply with no rows or no
 * language row gives null. A 429 becomes LocalizationThrottledException, and any other failure
 * reaches the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace JalteLio.Companion.Localization;

/// <summary>
/// Reads the localization keys from the published sheet through the gviz query endpoint.
///
/// The query asks for `headers=0` so that row one, which holds "LANGUAGE CODE" and the language codes,
/// comes back as an ordinary data row instead of being taken as a header.
/// </summary>
internal sealed class GoogleSheetSource : ILocalizationSource
{
    /// <summary>
    /// One client is shared by every instance, with a 30-second timeout on each request.
    /// </summary>
    private static readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(30) };
    /// <summary>
    /// Case-insensitive matching lets lowercase reply properties such as table, rows, c and v bind
    /// to the PascalCase properties below.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new() { PropertyNameCaseInsensitive = true };

    private readonly CompanionConfig _config;
    private const string LANGUAGE_CODE_ROW = "LANGUAGE CODE";

    public GoogleSheetSource(CompanionConfig config)
    {
        _config = config;
    }

    public string Name => "google-sheet";

    public async Task<LocalizationCatalog?> FetchAsync(CancellationToken cancellation)
    {
        // Null here means nothing is configured rather than an error, and Localizer keeps its
        // current catalog when it gets null.
        if (string.IsNullOrWhiteSpace(_config.LocalizationSheetId))
        {
            Log.Info("No localization sheet configured.");
            return null;
        }

        try
        {
            string body = await _http.GetStringAsync(BuildUrl(), cancellation);
            return Parse(body);
        }
        catch (HttpRequestException exception) when (exception.StatusCode == HttpStatusCode.TooManyRequests)
        {
            Log.Warn("Localization throttled (429) - sheet is over its shared rate limit.");
            throw new LocalizationThrottledException("Sheet returned 429.");
        }
    }

    private string BuildUrl()
    {
        // The query keeps the language-code row plus every row whose column A starts with the
        // configured prefix. The whole query text is percent-escaped for the URL.
        string selection = Uri.EscapeDataString(
            $"select * where A = '{LANGUAGE_CODE_ROW}' or A starts with '{_config.LocalizationKeyPrefix}'");
        return (_config.LocalizationSheetBaseUrl ?? "https://docs.google.com/spreadsheets/d/")
            + _config.LocalizationSheetId
            + "/gviz/tq?tqx=out:json&headers=0&tq="
            + selection;
    }

    private static LocalizationCatalog? Parse(string body)
    {
        // Any text around the JSON object is discarded by slicing from the first '{' to the last
        // '}' inclusive.
        int start = body.IndexOf('{');
        int end = body.LastIndexOf('}');
        if (start < 0 || end <= start)
        {
            Log.Warn("Sheet response was not a gviz payload - is the sheet still link-viewable?");
            return null;
        }

        GvizResponse? response = JsonSerializer.Deserialize<GvizResponse>(body[start..(end + 1)], _jsonOptions);
        if (response?.Table?.Rows == null)
        {
            Log.Warn("Sheet response had no rows.");
            return null;
        }

        // The language columns have to be known before any data row can be mapped.
        Dictionary<int, string> languageColumns = FindLanguageColumns(response.Table.Rows);
        if (languageColumns.Count == 0)
        {
            Log.Warn($"Sheet response had no '{LANGUAGE_CODE_ROW}' row, so no column maps to a language.");
            return null;
        }

        var catalog = new LocalizationCatalog { FetchedUtc = DateTime.UtcNow };
        foreach (GvizRow row in response.Table.Rows)
        {
            string? key = CellValue(row, 0);
            // Rows with a blank key are skipped, and so is the language row itself.
            if (string.IsNullOrWhiteSpace(key) || key == LANGUAGE_CODE_ROW)
            {
                continue;
            }

            var byLanguage = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach ((int column, string language) in languageColumns)
            {
                string? text = CellValue(row, column);
                // Blank cells are left out, so Find falls back to English for that key instead of
                // returning whitespace.
                if (text != null && !string.IsNullOrWhiteSpace(text))
                {
                    byLanguage[language] = text;
                }
            }

            // A key with no text in any language is not added. If a key appears twice, the later
            // row overwrites the earlier one.
            if (byLanguage.Count > 0)
            {
                catalog.Strings[key] = byLanguage;
            }
        }

        catalog.Hash = Hash(catalog);
        return catalog;
    }

    /// <summary>
    /// Language codes live in the row whose first cell is LANGUAGE CODE, one per column from index 1.
    /// </summary>
    private static Dictionary<int, string> FindLanguageColumns(List<GvizRow> rows)
    {
        var columns = new Dictionary<int, string>();
        // Only the first row whose column A matches LANGUAGE CODE, ignoring case, is used.
        GvizRow? codeRow = rows.FirstOrDefault(row =>
            string.Equals(CellValue(row, 0), LANGUAGE_CODE_ROW, StringComparison.OrdinalIgnoreCase));
        if (codeRow?.C == null)
        {
            return columns;
        }

        // The loop starts at 1 because column 0 holds the row label.
        for (int column = 1; column < codeRow.C.Count; column++)
        {
            string? code = CellValue(codeRow, column);
            if (code != null && LooksLikeLanguageCode(code))
            {
                // Codes are lowercased to match LocalizationCatalog.Usable, which lowercases the
                // requested language before looking it up.
                columns[column] = code.ToLowerInvariant();
            }
        }

        return columns;
    }

    /// <summary>
    /// The code must be 2 to 5 characters, all letters or hyphens. For example, "en" and "pt-BR"
    /// pass, while "zh-Hant" (7 characters) and "LANGUAGE" fail.
    /// </summary>
    private static bool LooksLikeLanguageCode(string value) =>
        value.Length is >= 2 and <= 5 && value.All(character => char.IsLetter(character) || character == '-');

    /// <summary>
    /// Null when the row has no cell at that column or the cell holds no value; otherwise the trimmed text.
    /// </summary>
    private static string? CellValue(GvizRow row, int column)
    {
        if (row.C == null || column >= row.C.Count)
        {
            return null;
        }

        GvizCell? cell = row.C[column];
        // A cell whose v property is absent keeps the default JsonElement, whose ValueKind is
        // Undefined.
        if (cell == null || cell.V.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null)
        {
            return null;
        }

        // Non-string values use their JSON text, so a numeric cell 3 yields "3".
        string? text = cell.V.ValueKind == JsonValueKind.String ? cell.V.GetString() : cell.V.ToString();
        return text?.Trim();
    }

    private static string Hash(LocalizationCatalog catalog)
    {
        // The key and then each language entry are written in ordinal order. This makes the hash
        // depend only on the content, not on row order or dictionary order.
        var builder = new StringBuilder();
        foreach ((string key, Dictionary<string, string> byLanguage) in catalog.Strings.OrderBy(
                     pair => pair.Key, StringComparer.Ordinal))
        {
            builder.Append(key);
            foreach ((string language, string text) in byLanguage.OrderBy(
                         pair => pair.Key, StringComparer.Ordinal))
            {
                // Unit separator before each language entry and record separator after each key
                // keep adjacent keys and texts from running together. For example, key K with
                // en=Hi becomes K\x1Fen=Hi\x1E.
                builder.Append('\x1F').Append(language).Append('=').Append(text);
            }

            builder.Append('\x1E');
        }

        // SHA-256 of the UTF-8 text, rendered as 64 uppercase hex characters.
        return Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(builder.ToString())));
    }

    /// <summary>
    /// Minimal shapes for the parts of the gviz JSON that are read; all other properties are
    /// ignored.
    /// </summary>
    private sealed class GvizResponse
    {
        public GvizTable? Table { get; set; }
    }

    private sealed class GvizTable
    {
        public List<GvizRow>? Rows { get; set; }
    }

    private sealed class GvizRow
    {
        public List<GvizCell>? C { get; set; }
    }

    private sealed class GvizCell
    {
        public JsonElement V { get; set; }
    }
}
