using System;
using System.Collections.Generic;

namespace JalteLio.Companion.Context;

/// <summary>
/// Builds a fresh ContextSnapshot on demand from every registered provider.
///
/// A provider that fails is logged and skipped, so the others still contribute their values.
/// </summary>
internal sealed class ContextHub
{
    private readonly List<IContextProvider> _providers = [];

    public IReadOnlyList<IContextProvider> Providers => _providers;

    public ContextHub Add(IContextProvider provider)
    {
        _providers.Add(provider);
        return this;
    }

    public ContextSnapshot Capture()
    {
        var values = new Dictionary<string, object?>(StringComparer.Ordinal);

        foreach (IContextProvider provider in _providers)
        {
            try
            {
                // All providers write into one dictionary, so a later provider overwrites an
                // earlier one using the same key.
                provider.Contribute(values);
            }
            catch (Exception exception)
            {
                Log.Error($"Context provider '{provider.Name}' failed.", exception);
            }
        }

        return new ContextSnapshot(values);
    }
}
