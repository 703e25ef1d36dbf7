using System.Collections.Generic;

/// <summary>
/// Provider-agnostic representation of an analytics event: a name plus an optional set of
/// parameters. Adapters translate this into the native event type of their underlying SDK.
/// </summary>
public readonly struct AnalyticsEventData
{
    public readonly string Name;
    public readonly IReadOnlyDictionary<string, object> Parameters;

    /// <summary>
    /// A null parameters value means no parameters, and both backends skip the loop in that case.
    /// </summary>
    public AnalyticsEventData(string name, IReadOnlyDictionary<string, object> parameters = null)
    {
        Name = name;
        Parameters = parameters;
    }
}
