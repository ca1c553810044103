// Stand-in for Firebase Authentication (Firebase.Auth, outside library): no sign-in server; anonymous sign-in makes a local random user id kept in PlayerPrefs, with a local token.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
    public sealed class FirebaseAuth
    {
        const string KEY = "FirebaseAuth.LocalUserId";
        static FirebaseAuth s_default;
        FirebaseUser m_user;

        public event EventHandler StateChanged;

        public static FirebaseAuth DefaultInstance
        {
            get {
                if (s_default == null) s_default = new FirebaseAuth();
                return s_default;
            }
        }

        // The signed-in user is the one kept in PlayerPrefs, so a session signed in before is restored, as Firebase keeps it between launches.
        public FirebaseUser CurrentUser
        {
            get {
                string id = PlayerPrefs.GetString(KEY, "");
                if (id.Length == 0) m_user = null;
                else if (m_user == null || m_user.UserId != id) m_user = new FirebaseUser(id);
                return m_user;
            }
        }

        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            if (CurrentUser == null) {
                string id = Guid.NewGuid().ToString("N").Substring(0, 28);
                PlayerPrefs.SetString(KEY, id);
                PlayerPrefs.Save();
                m_user = new FirebaseUser(id);
                if (StateChanged != null) StateChanged(this, EventArgs.Empty);
            }
            return Task.FromResult(m_user);
        }

        public void SignOut()
        {
            if (CurrentUser == null) return;
            m_user = null;
            PlayerPrefs.DeleteKey(KEY);
            if (StateChanged != null) StateChanged(this, EventArgs.Empty);
        }
    }

    public sealed class FirebaseUser
    {
        readonly string s_id;

        internal FirebaseUser(string id) { s_id = id; }

        public string UserId { get { return s_id; } }
        public string DisplayName { get { return ""; } }
        public bool IsAnonymous { get { return true; } }

        public Task<string> TokenAsync(bool forceRefresh)
        {
            return Task.FromResult("local-token." + s_id);
        }
    }
}
