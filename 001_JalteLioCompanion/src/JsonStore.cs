using System.Text.Json;

namespace JalteLio.Companion;

/// <summary>A value read from a JsonStore, and how the read went.</summary>
internal readonly record struct StoredValue<T>(T? Value, ReadOutcome Outcome) where T : class;

/// <summary>
/// One JSON file in the data folder. Writes are atomic (a temp file swapped in) and every failure is
/// logged and swallowed: reads give null, writes give null or false. Reads are case-insensitive,
/// because the game writes PascalCase; writes are camelCase.
/// </summary>
internal sealed class JsonStore<T> where T : class
{
    private static readonly JsonSerializerOptions _options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
    };

    private readonly string _fileName;
    private readonly string _description;

    public JsonStore(string fileName, string description)
    {
        _fileName = fileName;
        _description = description;
    }

    public string FilePath => Path.Combine(Paths.DataDirectory, _fileName);

    public StoredValue<T> Read()
    {
        if (!File.Exists(FilePath))
            return new StoredValue<T>(null, ReadOutcome.Missing);
        var text = ReadText();
        var value = text == null ? null : Deserialize(text);
        return new StoredValue<T>(value, value == null ? ReadOutcome.Failed : ReadOutcome.Loaded);
    }

    /// <returns>The text written, or null when the write failed.</returns>
    public string? Write(T value)
    {
        var text = Serialize(value);
        return WriteText(text) ? text : null;
    }

    public string Serialize(T value) => JsonSerializer.Serialize(value, _options);

    public T? Deserialize(string text)
    {
        try
        {
            return JsonSerializer.Deserialize<T>(text, _options);
        }
        catch (Exception ex)
        {
            Log.Warn($"The {_description} file {FilePath} is unreadable: {ex.Message}");
            return null;
        }
    }

    /// <returns>The file's text, or null when it is missing or cannot be read.</returns>
    public string? ReadText()
    {
        try
        {
            return File.Exists(FilePath) ? File.ReadAllText(FilePath) : null;
        }
        catch (Exception ex)
        {
            Log.Warn($"Could not read the {_description} file {FilePath}: {ex.Message}");
            return null;
        }
    }

    public bool WriteText(string text)
    {
        var path = FilePath;
        var temp = path + ".tmp";
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(temp, text);
            if (File.Exists(path))
                File.Replace(temp, path, null);
            else
                File.Move(temp, path);
            return true;
        }
        catch (Exception ex)
        {
            Log.Error($"Could not write the {_description} file {path}.", ex);
            return false;
        }
    }
}
