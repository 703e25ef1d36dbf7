// Stand-in for the Firebase App SDK: there is no native layer to check, so the dependencies are always available.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        public static Task<DependencyStatus> CheckDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
