// Stand-in for Firebase's core (Firebase, outside library): the app object and dependency check; nothing to fix here, so it reports Available.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

    public sealed class FirebaseApp
    {
        static FirebaseApp s_default;
        public static FirebaseApp DefaultInstance { get { if (s_default == null) s_default = new FirebaseApp(); return s_default; } }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.FromResult(DependencyStatus.Available); }
    }
}
