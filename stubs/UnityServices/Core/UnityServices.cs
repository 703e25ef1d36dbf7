// Stand-in for the Unity Gaming Services core SDK: initialisation that only remembers its options and the external user id.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static string ExternalUserId { get; set; }

        internal static string EnvironmentName { get; private set; }

        public static Task InitializeAsync(InitializationOptions options)
        {
            EnvironmentName = options?.EnvironmentName;
            return Task.CompletedTask;
        }
    }

    public class InitializationOptions
    {
        internal string EnvironmentName { get; set; }
    }
}
