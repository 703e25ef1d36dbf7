using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The result of generating one level past <see cref="GeneratedLevelCalculator.LAST_AUTHORED_LEVEL"/>.
/// </summary>
public sealed class GeneratedLevelResult
{
    /// <summary>The level the values were generated for.</summary>
    public int level;

    /// <summary>The full level map.</summary>
    public Dictionary<string, object> values;

    /// <summary>How every value grows over the generated levels.</summary>
    public List<GeneratedValueReport> reports;
}

/// <summary>How one generated value behaves over the whole progression.</summary>
public sealed class GeneratedValueReport
{
    /// <summary>Dotted path from the level root.</summary>
    public string path;
    /// <summary>
    /// True when both documents hold integers, in which case the value is rounded and stored as a
    /// long.
    /// </summary>
    public bool isWholeNumber;

    /// <summary>First level where the value is 0 if it had to be floored at all.</summary>
    public int? zeroFloorLevel;

    /// <summary>First level where a configured `limits` cap is the value.</summary>
    public int? limitHoldLevel;

    /// <summary>True when the value is 0 at the generated level the report was built for.</summary>
    public bool zeroFlooredAtRequestedLevel;

    /// <summary>True when a `limits` cap is the value at the generated level the report was built for.</summary>
    public bool heldByLimitAtRequestedLevel;
}

/// <summary>Thrown when the two documents cannot be turned into generated levels.</summary>
public sealed class GeneratedLevelConfigException : Exception
{
    /// <summary>
    /// Every problem found, not only the first, so one run can report all of them.
    /// </summary>
    public readonly IReadOnlyList<string> errors;

    public GeneratedLevelConfigException(IReadOnlyList<string> errors)
        : base("Invalid generated level configuration:\n" + string.Join("\n", errors))
    {
        this.errors = errors;
    }
}
