using System.Net;
using System.Net.Http;
using System.Security.Cryptography;

namespace JalteLio.Companion;

/// <summary>
/// Members the code calls that net48 lacks and newer .NET has, written the same way with the fewest lines.
/// </summary>
internal static class NetFrameworkGaps
{
    public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
    {
        key = pair.Key;
        value = pair.Value;
    }

    public static Task<string> ReadAsStringAsync(this HttpContent content, CancellationToken cancellation) =>
        content.ReadAsStringAsync();

    /// <summary>Like newer .NET, a failed status throws an HttpRequestException that carries the status.</summary>
    public static async Task<string> GetStringAsync(this HttpClient http, string url, CancellationToken cancellation)
    {
        using var response = await http.GetAsync(url, cancellation);
        if (!response.IsSuccessStatusCode)
        {
            var exception = new HttpRequestException($"Response status code does not indicate success: {(int)response.StatusCode}.");
            exception.Data["StatusCode"] = response.StatusCode;
            throw exception;
        }
        return await response.Content.ReadAsStringAsync();
    }

    extension(HttpRequestException exception)
    {
        public HttpStatusCode? StatusCode => exception.Data["StatusCode"] as HttpStatusCode?;
    }

    extension(HttpStatusCode)
    {
        public static HttpStatusCode TooManyRequests => (HttpStatusCode)429;
    }

    extension(Convert)
    {
        public static string ToHexString(byte[] bytes) => BitConverter.ToString(bytes).Replace("-", "");
    }

    extension(SHA256)
    {
        public static byte[] HashData(byte[] bytes)
        {
            using var sha = SHA256.Create();
            return sha.ComputeHash(bytes);
        }
    }

    extension(Math)
    {
        public static int Clamp(int value, int min, int max) => Math.Min(Math.Max(value, min), max);
    }
}
