// Stand-in for the Unity Gaming Services environments extension: the environment name the services are initialised in.
namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public static InitializationOptions SetEnvironmentName(this InitializationOptions options, string environmentName)
        {
            options.EnvironmentName = environmentName;
            return options;
        }
    }
}
