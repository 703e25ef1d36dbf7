namespace JalteLio.Companion;

/// <summary>Plain data carrier for a discovered preferences collection.</summary>
internal sealed record PrefRoot(string Source, string ProductName, string Path, bool IsPlayer);
