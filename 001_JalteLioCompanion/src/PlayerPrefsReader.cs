using System.Text;
using Microsoft.Win32;

namespace JalteLio.Companion;

/// <summary>
/// Reads the game's PlayerPrefs where the player keeps them: the registry key
/// HKCU\Software\{company}\{product} (the editor's under HKCU\Software\Unity\UnityEditor\{company}).
/// Each value is named after its pref key plus "_h" and a hash; strings are stored as UTF-8 bytes and
/// ints as DWORDs. Every read is live and fail-soft: a missing key or an unreadable value gives the
/// fallback.
/// </summary>
internal sealed class PlayerPrefsReader
{
    private const string REGISTRY_SOURCE = "registry";
    private readonly string _company;

    public PlayerPrefsReader(string company)
    {
        _company = company;
    }

    /// <summary>The preferences collection the reads come from: the player's first, else the editor's.</summary>
    public PrefRoot? Root => FindRoots().OrderByDescending(root => root.IsPlayer).FirstOrDefault();

    public bool HasAnyPrefs
    {
        get
        {
            using var key = OpenRoot();
            return key != null && key.ValueCount > 0;
        }
    }

    public string? GetString(string key, string? fallback)
    {
        return Read(key) switch
        {
            byte[] bytes => Encoding.UTF8.GetString(bytes).TrimEnd('\0'),
            string text => text,
            int number => number.ToString(System.Globalization.CultureInfo.InvariantCulture),
            _ => fallback,
        };
    }

    public int? GetInt(string key)
    {
        return Read(key) switch
        {
            int number => number,
            long number => (int)number,
            _ => int.TryParse(GetString(key, null), out var parsed) ? parsed : null,
        };
    }

    /// <summary>The game writes booleans such as "remember" as the ints 1 and 0.</summary>
    public bool GetBool(string key, bool fallback)
    {
        var number = GetInt(key);
        if (number != null)
            return number.Value != 0;
        return bool.TryParse(GetString(key, null), out var flag) ? flag : fallback;
    }

    private object? Read(string key)
    {
        try
        {
            using var root = OpenRoot();
            if (root == null)
                return null;
            var prefix = key + "_h";
            var name = root.GetValueNames().FirstOrDefault(value =>
                value.StartsWith(prefix, StringComparison.Ordinal) && value.Substring(prefix.Length).All(char.IsDigit));
            return name == null ? null : root.GetValue(name);
        }
        catch (Exception ex)
        {
            Log.Warn($"PlayerPrefs '{key}' could not be read: {ex.Message}");
            return null;
        }
    }

    private RegistryKey? OpenRoot()
    {
        var root = Root;
        return root == null ? null : Registry.CurrentUser.OpenSubKey(root.Path);
    }

    private IEnumerable<PrefRoot> FindRoots()
    {
        foreach (var (parent, isPlayer) in new[] { (@"Software\" + _company, true), (@"Software\Unity\UnityEditor\" + _company, false) })
        {
            string[] products;
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(parent);
                products = key?.GetSubKeyNames() ?? [];
            }
            catch (Exception ex)
            {
                Log.Warn($"PlayerPrefs under '{parent}' could not be listed: {ex.Message}");
                continue;
            }
            foreach (var product in products.OrderBy(name => name, StringComparer.Ordinal))
                yield return new PrefRoot(REGISTRY_SOURCE, product, parent + @"\" + product, isPlayer);
        }
    }
}
