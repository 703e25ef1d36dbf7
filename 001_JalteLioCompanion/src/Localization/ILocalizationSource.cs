namespace JalteLio.Companion.Localization;

using System.Threading;
using System.Threading.Tasks;

internal interface ILocalizationSource {
    string Name { get; }

    /// <exception cref="LocalizationThrottledException">The source refused this request for rate limits.</exception>
    Task<LocalizationCatalog> FetchAsync(CancellationToken cancellation);
}
