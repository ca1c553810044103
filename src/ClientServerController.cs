/*
 * A MonoBehaviour singleton that signs the player in anonymously through Firebase Auth and sends
 * each game action to the backend as a form POST carrying a fresh ID token. Every public request
 * follows the same path. RetrieveToken gets a token, signing in first if needed. PostRequest fills
 * the form and the request is sent. HandleFinishedRequest turns the reply into either the failure
 * callback or local state updates followed by the success callback. Pending battles are kept in
 * PlayerPrefs so that a later login can give them up. RestorePurchases turns store purchases into
 * a queue of server calls replayed one at a time through shared fields. Context-menu methods drive
 * these calls from the editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

using UnityEngine.Networking;

using UnityEngine.Purchasing;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BestHTTP;
using BestHTTP.Forms;

using Firebase.Auth;

/// <summary>
/// Initialize Firebase Auth through Init before any request is made outside dry-run mode. Init sets
/// auth, and Login and RetrieveToken dereference auth and user.
/// </summary>
public class ClientServerController : MonoBehaviour {
	#region Singleton
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before Awake runs and after the object
	/// is destroyed.
	/// </summary>
	public static ClientServerController Instance {
		get;
		private set;
	}
	#endregion

	/// <summary>
	/// Endpoint names are appended directly to this prefix, for example "login" becomes the prefix
	/// plus "login", so the prefix must keep its trailing slash.
	/// </summary>
	private string _serverURLPrefix = "https://api.game-backend.example/";

	#region Properties

	/// <summary>
	/// When true, every request method calls its success callback at once without touching the
	/// network. Decoded server data then goes into a throwaway PlayerData instead of
	/// PlayerData.Instance.
	/// </summary>
	public bool b_dryRun = false;

	/// <summary>
	/// Set true only once a login response succeeds, and set false after ResetAccount succeeds.
	/// ReportG checks it as a gate, and RetrieveToken uses it to decide whether to log in first.
	/// </summary>
	public bool b_isLoggedIn = false;

	/// <summary>
	/// Read from the current platform settings on every access, so a platform switch takes effect
	/// on the next request.
	/// </summary>
	public string bundleID {
		get {
			return PlatformSettings.currentPlatform.bundleID;
		}
	}

	#endregion

	#region Firebase
	/// <summary>
	/// auth is assigned in initializeFirebaseAuth. user is replaced both by the auth state handler
	/// and by a successful anonymous sign-in, and RetrieveToken reads its token.
	/// </summary>
	protected FirebaseAuth auth;
	protected FirebaseUser user;

	/// <summary>
	/// One queued restore call: s_api is the endpoint appended to the URL prefix, s_arg is the form
	/// key and s_param is its value, for example "buySkin", "skin", "s2_2".
	/// </summary>
	[System.Serializable]
	public class RestoreParam {
		public string s_api;
		public string s_arg;
		public string s_param;
	}
	// For looping through
	public int i_restoreIndex;
	/// <summary>
	/// Shared by RestorePurchases and RestoreNextPurchase, with i_restoreIndex as the cursor.
	/// Starting a second restore clears both while the first is still advancing through them.
	/// </summary>
	public List<RestoreParam> l_restoreParams = new List<RestoreParam>();
	#endregion

	#region MonoBehaviour functions

	void Awake() {
		Instance = this;
	}

	//////////////////////////////////////////////////////////////////
	/// Monobehaviour Start
	//////////////////////////////////////////////////////////////////
	void Start() {
		// Both listener methods are empty, so Start and OnDestroy do no listener registration.
		addListeners();
	}

	//////////////////////////////////////////////////////////////////
	/// Monobehaviour onDestroy Magic Function
	//////////////////////////////////////////////////////////////////
	void OnDestroy() {
		removeListeners();
		Instance = null;
	}

	//////////////////////////////////////////////////////////////////
	/// Firebase initialization
	//////////////////////////////////////////////////////////////////
	void initializeFirebaseAuth() {
		// After subscribing, the handler is called once by hand so that a user already signed in
		// from an earlier session is picked up immediately.
		auth = FirebaseAuth.DefaultInstance;
		auth.StateChanged += authStateChanged;
		authStateChanged (this, null);
	}

	/// <summary>
	/// Reacts only when the current user differs from the cached one. For example, a cached null
	/// and a current "abc" counts as a sign-in, stores "abc" under the "uid" PlayerPrefs key and
	/// caches it. A cached "abc" and a current null only logs the sign-out and clears the cache.
	/// </summary>
	void authStateChanged(object sender, System.EventArgs eventArgs) {
		if (auth.CurrentUser != user) {
			// The first comparison repeats the enclosing check. The result is true exactly when
			// the current user is non-null.
			bool _b_signedIn = user != auth.CurrentUser && auth.CurrentUser != null;
			if (!_b_signedIn && user != null) {
				Debug.Log("Signed out " + user.UserId);
			}
			user = auth.CurrentUser;
			if (_b_signedIn) {
				PlayerPrefs.SetString ("uid", user.UserId);

				Debug.Log("Signed in " + user.UserId);
			}
		}
	}

	//////////////////////////////////////////////////////////////////
	/// Monobehaviour Update
	//////////////////////////////////////////////////////////////////
	void Update() {
	}

	//////////////////////////////////////////////////////////////////
	/// Debug
	//////////////////////////////////////////////////////////////////

	private string d_json = "{\r\n  \"result\": {\r\n    \"User\": {\r\n      \"c\": 100000,\r\n      \"chars\": {\r\n        \"c1\": {\r\n          \"e\": 3,\r\n          \"exp\": 0,\r\n          \"lv\": 1,\r\n          \"s\": \"s1_1\",\r\n          \"skins\": [\r\n            \"s1_1\"\r\n          ]\r\n        }\r\n      },\r\n      \"exp\": 0,\r\n      \"g\": 100000,\r\n      \"gp\": true,\r\n      \"iOS\": false,\r\n      \"lastC\": \"c1\",\r\n      \"lv\": 1,\r\n      \"n\": \"Guest 54404\"\r\n    }\r\n  }\r\n}\r\n";
	private string d_json2 = "{\r\n\"result\": \"test\"\r\n}";

	/// <summary>
	/// Inspector inputs for the context-menu test calls below. Each entry passes these values to
	/// the matching public method with logging callbacks.
	/// </summary>
	[Space(100f)]
	public string d_name = string.Empty;
	public string d_roomID = string.Empty;
	public string d_sID = string.Empty;
	public string d_cID = string.Empty;
	public string d_achID = string.Empty;
	public int d_rank;

	/// <summary>
	/// Builds a sample PlayerData_Remote in code and logs its JSON serialization, for comparing
	/// with the shape the server returns.
	/// </summary>
	[ContextMenu("Debug")]
	void d_debug() {
		PlayerData_Remote _pd = new PlayerData_Remote() {i_mpCoins = 100000, d_chars = new Dictionary<string, CharData_Remote>() {{"c1", new CharData_Remote() {i_energy = 3, i_exp = 0, i_lvl = 1, s_sID = "s1_1", l_sIDs = new List<string>() {"s1_1"}}}}, i_exp = 0, i_coins = 100000, b_google = true, b_ios = false, s_lastChar = "c1", i_lvl = 1, s_name = "Guest 54404"};
		Debug.LogError (JsonConvert.SerializeObject (_pd));
	}

	/// <summary>
	/// Recurses into values that are themselves Hashtables and logs the key of each entry. Only
	/// leaf values are logged as values.
	/// </summary>
	void d_logHashtable(Hashtable _ht) {
		foreach (DictionaryEntry _entry in _ht) {
			Debug.LogError ("Key: " + _entry.Key);
			if (_ht [_entry.Key] is Hashtable) {
				d_logHashtable ((Hashtable)_ht [_entry.Key]);
			} else {
				Debug.LogError ("Value: " + _entry.Value);
			}
		}
	}

	/// <summary>
	/// Walks a JSON tree depth-first. Objects and arrays are bracketed by start and end lines,
	/// object keys are logged before their values, and every other token is logged as text.
	/// </summary>
	void d_logJToken(JToken _jt) {
		if (_jt.Type == JTokenType.Object) {
			Debug.LogError ("Object start");
			foreach (KeyValuePair<string, JToken> _kvp in (JObject)_jt) {
				Debug.LogError ("Key: " + _kvp.Key);
				d_logJToken (_kvp.Value);
			}
			Debug.LogError ("Object end");
		} else if (_jt.Type == JTokenType.Array) {
			Debug.LogError ("Array start");
			foreach (JToken _j in (JArray)_jt) {
				d_logJToken (_j);
			}
			Debug.LogError ("Array end");
		} else {
			Debug.LogError ("Value:" + _jt.ToString());
		}
	}

	[ContextMenu("SetName")]
	public void d_setName() {
		SetName (d_name);
	}

	[ContextMenu("Start Battle")]
	public void d_startBattle() {
		StartBattle (d_roomID, d_cID,  d_success, d_failure);
	}

	[ContextMenu("Complete Battle")]
	public void d_completeBattle() {
		CompleteBattle (d_rank, d_roomID, d_cID, d_success, d_failure);
	}

	[ContextMenu("Give Up Battle")]
	public void d_giveUpBattle() {
		GiveUpBattle (d_roomID, d_cID, d_success, d_failure);
	}

	[ContextMenu("Unlock Char Lv")]
	public void d_unlockCharLvl() {
		UnlockCharLv (d_cID, d_success, d_failure);
	}

	[ContextMenu("Buy Char")]
	public void d_buyChar() {
		BuyChar (d_cID, d_success, d_failure);
	}

	[ContextMenu("Buy Skin")]
	public void d_buySkin() {
		BuySkin (d_sID, d_success, d_failure);
	}

	[ContextMenu("Watch Ad For Skin")]
	public void d_watchAdForSkin() {
		WatchAdFor (d_sID, d_success, d_failure);
	}

	[ContextMenu("Refill Energy")]
	public void d_refillEnergy() {
		RefillEnergy (d_cID, d_success, d_failure);
	}

	[ContextMenu("Double Reward")]
	public void d_double() {
		DoubleReward (d_success, d_failure);
	}

	[ContextMenu("Report G")]
	public void d_reportG() {
		ReportG (false, d_success, d_failure);
	}

	[ContextMenu("Claim Achievement")]
	public void d_cAch() {
		ClaimAchievement (d_achID, 10000, d_success, d_failure);
	}

	[ContextMenu("Watch Ads Single")]
	public void d_watchAdsSP() {
		WatchAdSingle (d_success, d_failure);
	}

	public void d_success() {
		Debug.LogError ("Success");
	}

	public void d_failure(int _code, string _s) {
		Debug.LogError ("Fail: " + _s);
	}

	#region Inject

	/// <summary>
	/// Decode targets reused for every response. Their DecodeJson receives PlayerData.Instance, or
	/// a fresh PlayerData in dry-run mode.
	/// </summary>
	public PlayerData_Remote cache_playerData = new PlayerData_Remote();
	public GameProfile cache_gameProfile = new GameProfile();

	private string s_inject = "\r\n{\r\n  \"result\": {\r\n    \"lastR\": {\r\n      \"cExp\": 500,\r\n      \"c\": 1000,\r\n      \"exp\": 4,\r\n      \"char\": {\r\n        \"ID\": \"c3\",\r\n        \"exp\": 12000,\r\n        \"lv\": 1\r\n      }\r\n    },\r\n    \"User\": {\r\n      \"so\": {\r\n        \"buy\": {\r\n          \"c3\": {\r\n            \"iap\": \"net.ixnonia.google.countrycreatorus.coinpack4\",\r\n            \"st\": 1407277307189,\r\n            \"et\": 1607363707189,\r\n            \"m\": 0.5\r\n          }\r\n        }\r\n      }\r\n    }\r\n  }\r\n}\r\n";

	[Space(100f)]
	public List<CharProfile> l_charProfile_inject = new List<CharProfile>();
	public List<SkinProfile> l_skinProfile_inject = new List<SkinProfile>();

	public string s_charProfile_inject = string.Empty;
	public string s_skinProfile_inject = string.Empty;
	/// <summary>
	/// Runs the canned s_inject reply through the same User and GameProfile decoding as a real
	/// response, without a network call. Only those two keys under "result" are read, and User is
	/// decoded before GameProfile here.
	/// </summary>
	[ContextMenu ("Inject")]
	public void d_inject() {
		JObject _result = JObject.Parse (s_inject);
		
		if (_result == null) {
			return;
		}
		
		if (_result ["result"] != null) {
			JObject _fields = _result ["result"] as JObject;
			
			if (_fields ["User"] != null) {
				JObject _j_pd = _fields ["User"] as JObject;
				// Dry-run mode hands the decoder a new PlayerData, so PlayerData.Instance is not
				// passed in.
				if (!b_dryRun) {
					cache_playerData.DecodeJson (_j_pd, PlayerData.Instance, false);
				} else {
					cache_playerData.DecodeJson (_j_pd, new PlayerData(), false);
				}
			}

			if (_fields ["GameProfile"] != null) {
				JObject _j_gp = _fields ["GameProfile"] as JObject;
				if (!b_dryRun) {
					cache_gameProfile.DecodeJson (_j_gp, PlayerData.Instance);
				} else {
					cache_gameProfile.DecodeJson (_j_gp, new PlayerData());
				}
			}
		}
	}

	#endregion

	/// <summary>
	/// Logs a sample claimIAP URL with its JSON receipt escaped by Uri.EscapeUriString. It then
	/// sends the unescaped text, repeated twice, through the long-log helper.
	/// </summary>
	[ContextMenu("Debug")]
	public void db() {
		Debug.LogError(Uri.EscapeUriString(_serverURLPrefix + "claimIAP" + "?token=" + "<FIREBASE_ID_TOKEN>" +  "&bID=" + "net.ixnonia.google.countryCreatorUS" + "&rcpt=" + "{\"Store\":\"GooglePlay\"}"));
		Ixnonia.Utils.LongLog(_serverURLPrefix + "claimIAP" + "?token=" + "<FIREBASE_ID_TOKEN>" +  "&bID=" + "net.ixnonia.google.countryCreatorUS" + "&rcpt=" + "{\"Store\":\"GooglePlay\"}" + _serverURLPrefix + "claimIAP" + "?token=" + "<FIREBASE_ID_TOKEN>" +  "&bID=" + "net.ixnonia.google.countryCreatorUS" + "&rcpt=" + "{\"Store\":\"GooglePlay\"}");
	}

	#region Restore
	/// <summary>
	/// Replays every purchase listed in the current platform settings through RestorePurchases and
	/// logs only whether the run ended in success or failure.
	/// </summary>
	[ContextMenu("Restore")]
	public void dr() {
		List<InAppPurchaseInfo> _l_iap = new List<InAppPurchaseInfo> (PlatformSettings.currentPlatform.inAppPurchaseInfo);
		RestorePurchases (_l_iap, () => {
			Debug.LogError ("success");
		}, (_i, _s) => {
			Debug.LogError ("failure");
		});
	}
	#endregion

	#region World Data
	/// <summary>
	/// Serializes the cached character and skin profiles into the inspector strings. jstocp below
	/// performs the reverse conversion into the inject lists.
	/// </summary>
	[ContextMenu ("Char Profile to Json")]
	public void cptojs() {
		s_charProfile_inject = JsonConvert.SerializeObject (cache_gameProfile.l_charProfile);
		s_skinProfile_inject = JsonConvert.SerializeObject (cache_gameProfile.l_skinProfile);
	}

	[ContextMenu ("Json to Char Profile")]
	public void jstocp() {
		l_charProfile_inject = JsonConvert.DeserializeObject<List<CharProfile>> (s_charProfile_inject);
		l_skinProfile_inject = JsonConvert.DeserializeObject<List<SkinProfile>> (s_skinProfile_inject);
	}

	/// <summary>
	/// On success, the caller's callback runs before ResetAccount clears b_isLoggedIn. It returns
	/// to the title screen, empties the local character list and saves. The next request then
	/// triggers a fresh login through RetrieveToken.
	/// </summary>
	[ContextMenu ("Reset Account")]
	public void reset() {
		Instance.ResetAccount (() => {
			UIController_MP.Instance.Game_ReturnTitle ();
			PlayerData.Instance.l_charData.Clear ();
			PlayerData.SaveAndWrite ();
		}, (_i, _s) => {
			UIController_MP.Instance.Popup_Error (_i, _s);
		});
	}

	#endregion
	//////////////////////////////////////////////////////////////////
	/// Listeners (only called on this game object's events when enable)
	//////////////////////////////////////////////////////////////////
	public void addListeners() {
	}

	public void removeListeners() {
	}

	#endregion

	#region Public functions

	/// <summary>
	/// Both callbacks are no-ops, so a failed startup login is only logged. The next request made
	/// through RetrieveToken tries to log in again.
	/// </summary>
	public void Init() {
		initializeFirebaseAuth ();

		Login (() => {
			// Do nothing
		}, (_ix, _s) => {
			// Do nothing
		});
	}

	/// <summary>
	/// Login the specified _success and _failure.
	/// </summary>
	/// <param name="_success">_success.</param>
	/// <param name="_failure">_failure.</param>
	public void Login(Action _success, Action<int, string> _failure) {
		// In dry-run mode, the flag is set and success is reported without signing in or
		// contacting the server.
		if (b_dryRun) {
			b_isLoggedIn = true;
			Ixnonia.Utils.Callback (_success);
			return;
		}

		// The continuation runs on a task-pool thread, not Unity's main thread, so everything it
		// calls, including the callbacks, runs off the main thread unless Ixnonia.Utils.Callback
		// marshals it.
		auth.SignInAnonymouslyAsync().ContinueWith(task => {
			// A canceled or faulted sign-in reports code 0 with the message and stops. The login
			// request is never sent, so b_isLoggedIn stays false.
			if (task.IsCanceled) {
				Debug.LogError("***** SignInAnonymouslyAsync was canceled.");
				Ixnonia.Utils.Callback (_failure, 0, "***** SignInAnonymouslyAsync was canceled.");
				return;
			}
			if (task.IsFaulted) {
				Debug.LogError("***** SignInAnonymouslyAsync encountered an error: " + task.Exception);
				Ixnonia.Utils.Callback (_failure, 0, "***** SignInAnonymouslyAsync encountered an error: " + task.Exception);
				return;
			}

			FirebaseUser _fbUser = task.Result;
			Debug.LogFormat("***** User signed in successfully: {0} ({1})",
				_fbUser.DisplayName, _fbUser.UserId);
			// user is assigned here because RetrieveToken reads its token immediately afterwards.
			// The auth state handler may also update it.
			user = _fbUser;

			// The last argument disables auto-login. b_isLoggedIn is still false at this point, so
			// RetrieveToken would otherwise call Login again.
			RetrieveToken( (__token) => {
				// GetURL returns the endpoint unchanged. The token, bundle ID and version travel
				// only in the POST form built by PostRequest.
				Uri _uri = new Uri(GetURL(_serverURLPrefix + "login", "token", __token, "bID", bundleID, "v", PlatformSettings.currentPlatform.version));

				HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
					// The combined delegates run in the order they are added. First the caller's
					// success runs, then the flag is set and the full User data is re-decoded.
					// After that, any saved battle is given up, and finally the coins are
					// reported. ReportG passes its login gate because the flag is already true by
					// then.
					HandleFinishedRequest(_request, _response, _success + new Action(() => {
						b_isLoggedIn = true;

						FullyResetData(_response);
					}) + new Action(CheckGiveUp) + new Action(() => {
						ReportG();
					}) , _failure);
				});

				// The argument list is read as key/value pairs, so the keys and values must
				// alternate.
				PostRequest(_req, "token", __token, "bID", bundleID, "v", PlatformSettings.currentPlatform.version);
				_req.Send();
			}, _failure, false);
		});
	}

	//////////////////////////////////////////////////////////////////
	/// Set Name
	//////////////////////////////////////////////////////////////////
	public void SetName(string _s, Action _success = null, Action<int, string> _failure = null) {
		// The name is sent as the "name" form field. A successful reply is decoded by
		// HandleFinishedRequest like every other reply.
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "setName", "token", __token, "bID", bundleID, "name", _s, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "name", _s, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Start Battle
	//////////////////////////////////////////////////////////////////
	public void StartBattle(string _roomID, string _cID, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "startBattle", "token", __token, "bID", bundleID, "room", _roomID, "char", _cID, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				// After the caller's success, the room and character are saved to PlayerPrefs.
				// This lets a later CompleteBattle overload or login-time CheckGiveUp find the
				// battle.
				HandleFinishedRequest(_request, _response, _success + new Action(() => {
					SaveBattle(_roomID, _cID);
				}), _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "room", _roomID, "char", _cID, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Complete battle
	//////////////////////////////////////////////////////////////////
	public void CompleteBattle(int _rank, string _roomID, string _cID, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}
		RetrieveToken( (__token) => {
			// Along with the rank as a string, the request carries PlayerData.Instance.s_hash as
			// "hc", read when the token arrives.
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "completeBattle", "token", __token, "bID", bundleID, "room", _roomID, "char", _cID, "r", _rank.ToString(), "hc", PlayerData.Instance.s_hash, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				// On success, StopBattle deletes the saved room keys, so CheckGiveUp will not give
				// up this battle later.
				HandleFinishedRequest(_request, _response, _success + new Action(StopBattle), _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "room", _roomID, "char", _cID, "r", _rank.ToString(), "hc", PlayerData.Instance.s_hash, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	/// <summary>
	/// Uses the battle saved by StartBattle. If nothing was saved, PlayerPrefs.GetString returns an
	/// empty string and that is what gets sent.
	/// </summary>
	public void CompleteBattle(int _rank, Action _success = null, Action<int, string> _failure = null) {
		CompleteBattle (_rank, PlayerPrefs.GetString ("roomID"), PlayerPrefs.GetString ("roomID_cID"), _success, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Give up battle
	//////////////////////////////////////////////////////////////////
	public void GiveUpBattle(string _roomID, string _cID, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "giveupBattle", "token", __token, "bID", bundleID, "room", _roomID, "char", _cID, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				// On success, the saved battle keys are cleared the same way CompleteBattle clears
				// them.
				HandleFinishedRequest(_request, _response, _success + new Action(StopBattle), _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "room", _roomID, "char", _cID, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	/// <summary>
	/// Gives up only a battle saved in PlayerPrefs. When no room is saved, nothing happens and no
	/// callback is called.
	/// </summary>
	public void GiveUpBattle() {
		CheckGiveUp ();
	}

	//////////////////////////////////////////////////////////////////
	/// Unlock char lv
	//////////////////////////////////////////////////////////////////
	public void UnlockCharLv(string _cID, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "unlockCharLv", "token", __token, "bID", bundleID, "char", _cID, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "char", _cID, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Buy char
	//////////////////////////////////////////////////////////////////
	public void BuyChar(string _cID, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "buyChar", "token", __token, "bID", bundleID, "char", _cID, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "char", _cID, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Buy skin
	//////////////////////////////////////////////////////////////////
	public void BuySkin(string _sID, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "buySkin", "token", __token, "bID", bundleID, "skin", _sID, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "skin", _sID, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Watch ad for skin
	//////////////////////////////////////////////////////////////////
	public void WatchAdFor(string _sID, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			// The skin ID is sent together with the player's s_hash as "hc".
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "watchAdFor", "token", __token, "bID", bundleID, "skin", _sID, "hc", PlayerData.Instance.s_hash, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "skin", _sID, "hc", PlayerData.Instance.s_hash, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Refill energy
	//////////////////////////////////////////////////////////////////
	public void RefillEnergy(string _cID, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "refillEnergy", "token", __token, "bID", bundleID, "char", _cID, "hc", PlayerData.Instance.s_hash, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "char", _cID, "hc", PlayerData.Instance.s_hash, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Reset account
	//////////////////////////////////////////////////////////////////
	public void ResetAccount(Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "resetAccount", "token", __token, "bID", bundleID, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				// The caller's success runs first, and b_isLoggedIn is cleared after it.
				HandleFinishedRequest(_request, _response, _success + new Action(() => {
					b_isLoggedIn = false;
				}), _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Double reward
	//////////////////////////////////////////////////////////////////
	public void DoubleReward(Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "doubleReward", "token", __token, "bID", bundleID, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Report G
	//////////////////////////////////////////////////////////////////
	public void ReportG(bool _onlyWhenLoggedIn = true, Action _success = null, Action<int, string> _failure = null) {
		// With the default argument, nothing is sent and no callback fires while logged out. The
		// dry-run check comes after this gate.
		if (_onlyWhenLoggedIn && !b_isLoggedIn) {
			return;
		}

		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			// The value sent as "g" is PlayerData.Instance.i_coins, formatted with ToString.
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "reportG", "token", __token, "bID", bundleID, "g", PlayerData.Instance.i_coins.ToString(), "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "g", PlayerData.Instance.i_coins.ToString(), "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}
	//////////////////////////////////////////////////////////////////
	/// Claim achievement
	//////////////////////////////////////////////////////////////////
	public void ClaimAchievement(string _achv, int _expectedGems, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			// The caller's expected gem count is sent as "g" beside the achievement ID.
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "claimAchievement", "token", __token, "bID", bundleID, "achv", _achv, "g", _expectedGems.ToString(), "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "achv", _achv, "g", _expectedGems.ToString(), "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Watch Ad for single player
	//////////////////////////////////////////////////////////////////
	public void WatchAdSingle(Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "watchAdSingle", "token", __token, "bID", bundleID, "hc", PlayerData.Instance.s_hash, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "hc", PlayerData.Instance.s_hash, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	//////////////////////////////////////////////////////////////////
	/// Report installation params
	//////////////////////////////////////////////////////////////////
	public void reportInstallation(string adID, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		// This request uses no token and no login, so it can be sent before sign-in. Its only form
		// field is "adID".
		Uri _uri = new Uri(GetURL(_serverURLPrefix + "reportInstallation", "adID", adID));

		HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
			HandleFinishedRequest(_request, _response, _success, _failure);
		});

		PostRequest(_req, "adID", adID);
		_req.Send();
	}

	#region IAP Validation
	/// <summary>
	/// In the editor, the purchase is claimed by its SKU on the test endpoint. On a device, the
	/// store receipt string is sent for checking.
	/// </summary>
	public void ClaimIAP(Product _p, string _r, Action _success = null, Action<int, string> _failure = null) {
		if (Application.isEditor) {
			ClaimIAP_Local (_p, _r, _success, _failure);
		} else {
			ClaimIAP_Remote (_p, _r, _success, _failure);
		}
	}

	public void ClaimIAP_Local(Product _p, string _r, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			// The receipt argument _r is not sent here. The product's storeSpecificId goes in the
			// "rcpt" field instead.
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "claimIAPBySKU_test", "token", __token, "bID", bundleID, "rcpt", _p.definition.storeSpecificId, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "rcpt", _p.definition.storeSpecificId, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}

	public void ClaimIAP_Remote(Product _p, string _r, Action _success = null, Action<int, string> _failure = null) {
		if (b_dryRun) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		RetrieveToken( (__token) => {
			// The receipt goes in "rcpt" and the product's storeSpecificId in "iap".
			Uri _uri = new Uri(GetURL(_serverURLPrefix + "claimIAP", "token", __token, "bID", bundleID, "rcpt", _r, "iap", _p.definition.storeSpecificId, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest(_uri, (_request, _response) => {
				HandleFinishedRequest(_request, _response, _success, _failure);
			});

			PostRequest(_req, "token", __token, "bID", bundleID, "rcpt", _r, "iap", _p.definition.storeSpecificId, "v", PlatformSettings.currentPlatform.version);
			_req.Send();
		}, _failure);
	}
	#endregion

	#region Helpers
	//////////////////////////////////////////////////////////////////
	/// Check Give up
	//////////////////////////////////////////////////////////////////
	public void CheckGiveUp() {
		// Any battle still saved in PlayerPrefs, such as one started in an earlier session and
		// never completed, is given up with the saved room and character.
		if (PlayerPrefs.HasKey("roomID"))
			GiveUpBattle(PlayerPrefs.GetString("roomID"), PlayerPrefs.GetString("roomID_cID"));
	}

	//////////////////////////////////////////////////////////////////
	/// Save battle
	//////////////////////////////////////////////////////////////////
	public void SaveBattle(string _roomID, string _cID) {
		// PlayerPrefs keeps these values across sessions until StopBattle deletes them.
		PlayerPrefs.SetString ("roomID", _roomID);
		PlayerPrefs.SetString ("roomID_cID", _cID);
	}

	//////////////////////////////////////////////////////////////////
	/// Stop battle
	//////////////////////////////////////////////////////////////////
	public void StopBattle() {
		PlayerPrefs.DeleteKey ("roomID");
		PlayerPrefs.DeleteKey ("roomID_cID");
	}
	#endregion

	//////////////////////////////////////////////////////////////////
	/// Restore
	//////////////////////////////////////////////////////////////////
	public void RestorePurchases(List<InAppPurchaseInfo> l_info, Action _success = null, Action<int, string> _failure = null) {
		// Derive restoreParams
		l_restoreParams.Clear ();
		// Starts at -1 because RestoreNextPurchase increments the index before reading it, so the
		// first entry read is 0.
		i_restoreIndex = -1;

		// Each purchase either adds server calls to the queue or is applied locally through
		// ProcessIAP. For example, the list [c3_lv2, s3_2, c3] queues unlockCharLv c3, then
		// buyChar c3, then buySkin s3_2. The final c3 is skipped because buyChar c3 is already
		// queued.
		for (int i = 0; i < l_info.Count; i++) {
			InAppPurchaseInfo _info = l_info[i];
			// A character and its sale variant map to a single buyChar entry. The Find check keeps
			// one such entry even when both IDs are present.
			if (_info.ID == "c3" || _info.ID == "c3_sale") {
				if (l_restoreParams.Find((__x) => {return __x.s_api == "buyChar" && __x.s_param == "c3";}) == null) {
					 l_restoreParams.Add(new RestoreParam() {s_api = "buyChar", s_arg = "char", s_param = "c3"});
				}
			} else if (_info.ID.StartsWith("c3_lv")) {
				l_restoreParams.Add(new RestoreParam() {s_api = "unlockCharLv", s_arg = "char", s_param = "c3"});
			} else if (_info.ID == "s2_2") {
				// Each skin entry first makes sure its owning character's buyChar is queued, then
				// queues the skin. This puts the character purchase ahead of the skin in the
				// queue.
				if (l_restoreParams.Find((__x) => {return __x.s_api == "buyChar" && __x.s_param == "c2";}) == null) {
					l_restoreParams.Add(new RestoreParam() {s_api = "buyChar", s_arg = "char", s_param = "c2"});
				}
				l_restoreParams.Add(new RestoreParam() {s_api = "buySkin", s_arg = "skin", s_param = "s2_2"});
			} else if (_info.ID == "s3_2") {
				if (l_restoreParams.Find((__x) => {return __x.s_api == "buyChar" && __x.s_param == "c3";}) == null) {
					l_restoreParams.Add(new RestoreParam() {s_api = "buyChar", s_arg = "char", s_param = "c3"});
				}
				l_restoreParams.Add(new RestoreParam() {s_api = "buySkin", s_arg = "skin", s_param = "s3_2"});
			} else if (_info.ID == "s4_2") {
				if (l_restoreParams.Find((__x) => {return __x.s_api == "buyChar" && __x.s_param == "c4";}) == null) {
					l_restoreParams.Add(new RestoreParam() {s_api = "buyChar", s_arg = "char", s_param = "c4"});
				}
				l_restoreParams.Add(new RestoreParam() {s_api = "buySkin", s_arg = "skin", s_param = "s4_2"});
			} else if (_info.ID == "s1_3") {
				l_restoreParams.Add(new RestoreParam() {s_api = "buySkin", s_arg = "skin", s_param = "s1_3"});
			} else if (_info.ID == "c7" || _info.ID == "c7_sale") {
				if (l_restoreParams.Find((__x) => {return __x.s_api == "buyChar" && __x.s_param == "c7";}) == null) {
					l_restoreParams.Add(new RestoreParam() {s_api = "buyChar", s_arg = "char", s_param = "c7"});
				}
			} else if (_info.ID.StartsWith("c7_lv")) {
				l_restoreParams.Add(new RestoreParam() {s_api = "unlockCharLv", s_arg = "char", s_param = "c7"});
			} else if (_info.ID == "s6_2") {
				if (l_restoreParams.Find((__x) => {return __x.s_api == "buyChar" && __x.s_param == "c6";}) == null) {
					l_restoreParams.Add(new RestoreParam() {s_api = "buyChar", s_arg = "char", s_param = "c6"});
				}
				l_restoreParams.Add(new RestoreParam() {s_api = "buySkin", s_arg = "skin", s_param = "s6_2"});
			} else if (_info.ID == "s7_2") {
				if (l_restoreParams.Find((__x) => {return __x.s_api == "buyChar" && __x.s_param == "c7";}) == null) {
					l_restoreParams.Add(new RestoreParam() {s_api = "buyChar", s_arg = "char", s_param = "c7"});
				}
				l_restoreParams.Add(new RestoreParam() {s_api = "buySkin", s_arg = "skin", s_param = "s7_2"});
			} else if (_info.ID == "s8_2") {
				if (l_restoreParams.Find((__x) => {return __x.s_api == "buyChar" && __x.s_param == "c8";}) == null) {
					l_restoreParams.Add(new RestoreParam() {s_api = "buyChar", s_arg = "char", s_param = "c8"});
				}
				l_restoreParams.Add(new RestoreParam() {s_api = "buySkin", s_arg = "skin", s_param = "s8_2"});
			} else {
				// Any other ID, including one that ProcessIAP does not recognise, is handled
				// locally and never sent to the server.
				ProcessIAP(_info);
			}
		}

		// With an empty queue, the first call reaches the end at once and reports success.
		RestoreNextPurchase (_success, _failure);
	}

	/// <summary>
	/// Sends one queued call per invocation and chains the next call from that reply. A server
	/// error does not stop the run. Only a token failure reaches _failure and ends it.
	/// </summary>
	public void RestoreNextPurchase(Action _success = null, Action<int, string> _failure = null) {
		i_restoreIndex++;

		if (i_restoreIndex >= l_restoreParams.Count) {
			Ixnonia.Utils.Callback (_success);
			return;
		}

		// The entry is captured before the token request, so the closure keeps the entry even
		// though i_restoreIndex moves on later.
		RestoreParam _param = l_restoreParams [i_restoreIndex];

		RetrieveToken ((__token) => {
			// Every restore call adds "r" set to "true" alongside the entry's own key and value.
			Uri _uri = new Uri (GetURL (_serverURLPrefix + _param.s_api, _param.s_arg, _param.s_param, "r", "true", "token", __token, "bID", bundleID, "v", PlatformSettings.currentPlatform.version));

			HTTPRequest _req = new HTTPRequest (_uri, (_request, _response) => {
				// Success and failure both advance to the next entry, so the run finishes with
				// _success even when some entries failed.
				HandleFinishedRequest (_request, _response, () => {
					RestoreNextPurchase (_success, _failure);
				}, (_i, _s) => {
					RestoreNextPurchase (_success, _failure);
				});
			});

			PostRequest(_req, _param.s_arg, _param.s_param, "r", "true", "token", __token, "bID", bundleID, "v", PlatformSettings.currentPlatform.version);
			_req.Send ();
		}, _failure);
	}

	/// <summary>
	/// Theme IDs are matched by prefix and all other IDs exactly. An unmatched ID is only logged.
	/// Changes are made to PlayerData.Instance, and nothing here saves it.
	/// </summary>
	public void ProcessIAP(InAppPurchaseInfo _iap) {
		Debug.Log ("ProcessIAP - " + _iap.ID);
		if (_iap.ID.StartsWith ("theme_US")) {
			PlayerData.Instance.UnlockTheme ("US");
		} else if (_iap.ID.StartsWith ("theme_RU")) {
			PlayerData.Instance.UnlockTheme ("RU");
		} else if (_iap.ID.StartsWith ("theme_UK")) {
			PlayerData.Instance.UnlockTheme ("UK");
		} else if (_iap.ID.StartsWith ("theme_HK")) {
			PlayerData.Instance.UnlockTheme ("HK");
		} else if (_iap.ID.StartsWith ("theme_FR")) {
			PlayerData.Instance.UnlockTheme ("FR");
		} else if (_iap.ID.Equals ("theme_ALL")) {
			PlayerData.Instance.b_allTheme = true;
		} else if (_iap.ID.Equals ("headstartBuilding")) {
			PlayerData.Instance.b_headstartBuilding = true;
		} else if (_iap.ID.Equals ("doubleGem")) {
			PlayerData.Instance.b_doubleGem = true;
		} else if (_iap.ID.Equals ("freeItemTwoTimes") || _iap.ID.Equals("freeItemTwoTimesSale")) {
			PlayerData.Instance.b_freeItemTwoTimes = true;
		} else if (_iap.ID.Equals ("freeItemFiveTimes")) {
			PlayerData.Instance.b_freeItemFiveTimes = true;
		} else if (_iap.ID.Equals ("freeItemTwoTimesUpgrade") || _iap.ID.Equals("freeItemTwoTimesUpgradeSale")) {
			PlayerData.Instance.b_freeItemFiveTimes = true;
		} else if (_iap.ID.Equals("bundle1")) {
			PlayerData.Instance.UnlockBundle1 ();
		} else if (_iap.ID.Equals("bundle2")) {
			PlayerData.Instance.UnlockBundle2 ();
		} else if (_iap.ID.Equals("bundle3")) {
			PlayerData.Instance.UnlockBundle3 ();
		} else if (_iap.ID.Equals("remove_ads")) {
			PlayerData.Instance.b_remove_ads = true;
		}
	}

	#endregion

	#region Private functions

	/// <summary>
	/// Retrieves the token.
	/// </summary>
	/// <param name="_success">_success.</param>
	/// <param name="_failure">_failure.</param>
	private void RetrieveToken(Action<string> _success, Action<int, string> _failure, bool _autoLogin = true) {
		// When not logged in, it logs in first and then calls itself again with auto-login left
		// on. The same _failure receives any login error.
		if (_autoLogin && !b_isLoggedIn) {
			Login (() => {
				RetrieveToken(_success, _failure);
			}, _failure);
			return;
		}

		// With false, Firebase returns the cached ID token and refreshes it only when it has
		// expired.
		user.TokenAsync (false).ContinueWith (_task => {
			if (HandleTokenErrors(_task, _failure)) return;

			string _stoken = _task.Result;
			Ixnonia.Utils.Callback(_success, _stoken);
		});
	}

	/// <summary>
	/// Handles the token errors.
	/// </summary>
	/// <returns><c>true</c>, if token errors was handled, <c>false</c> otherwise.</returns>
	/// <param name="_task">Task.</param>
	private bool HandleTokenErrors(Task<string> _task, Action<int, string> _failure = null) {
		// Returns true after reporting a canceled or faulted task to _failure with code 0. The
		// caller must then stop without reading _task.Result, because reading it would rethrow the
		// fault.
		if (_task.IsCanceled) {
			Debug.LogError("***** TokenAsync was canceled.");
			Ixnonia.Utils.Callback (_failure, 0, "***** TokenAsync was canceled.");
			return true;
		}
		if (_task.IsFaulted) {
			Debug.LogError("***** TokenAsync encountered an error: " + _task.Exception);
			Ixnonia.Utils.Callback (_failure, 0, "***** TokenAsync encountered an error: " + _task.Exception);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Handles the finished request.
	/// </summary>
	/// <param name="originalRequest">Original request.</param>
	/// <param name="response">Response.</param>
	/// <param name="_success">_success.</param>
	/// <param name="_failure">_failure.</param>
	private void HandleFinishedRequest(HTTPRequest originalRequest, HTTPResponse response, Action _success, Action<int, string> _failure) {
		// A null response means the request produced no reply, for example after an error or
		// timeout, and the request state is reported as the failure text.
		if (response == null) {
			Debug.LogError ("CSC HandleFinishedRequest: no response, state " + originalRequest.State);
			Ixnonia.Utils.Callback (_failure, 0, "Request failed: " + originalRequest.State);
			return;
		}
		Debug.Log ("CSC HandleFinishedRequest: " + response.StatusCode + " " + response.Message);
		Debug.Log (response.DataAsText);

		// Newtonsoft throws on text that is not a JSON object, so a non-JSON body raises an
		// exception here instead of calling _failure.
		JObject _result = JObject.Parse (response.DataAsText);

		if (_result == null) {
			return;
		}

		// A top-level "error" key takes priority. A body with neither "error" nor "result" calls
		// no callback at all.
		if (_result ["error"] != null) {
			Debug.LogError (_result ["error"].ToString());
			Ixnonia.Utils.Callback (_failure, 0, _result ["error"].ToString());
		} else if (_result ["result"] != null) {
			// GameProfile is decoded before User in this method. A reply may carry either, both or
			// neither.
			JObject _fields = _result ["result"] as JObject;

			// GameProfile
			if (_fields ["GameProfile"] != null) {
				JObject _j_gp = _fields ["GameProfile"] as JObject;
				if (!b_dryRun) {
					cache_gameProfile.DecodeJson (_j_gp, PlayerData.Instance);
				} else {
					cache_gameProfile.DecodeJson (_j_gp, new PlayerData());
				}
			}

			// PlayerData
			if (_fields ["User"] != null) {
				// The false argument here is what separates this decode from FullyResetData, which
				// passes true for the same User object.
				JObject _j_pd = _fields ["User"] as JObject;
				if (!b_dryRun) {
					cache_playerData.DecodeJson (_j_pd, PlayerData.Instance, false);
				} else {
					cache_playerData.DecodeJson (_j_pd, new PlayerData(), false);
				}
			}

			if (_fields ["eFull"] != null) {
				JToken _t = _fields ["eFull"];
				// Only a JSON boolean true triggers the refill. A missing key, false, or a string
				// such as "true" is ignored.
				if (_t.Type == JTokenType.Boolean && _t.ToObject<bool> ()) {
					PlayerData.Instance.FullyRefillCharEnergy ();
				}
			}

			// Success runs only after every decode above has finished, so callbacks see the
			// updated data.
			Ixnonia.Utils.Callback (_success);
		}
	}

	/// <summary>
	/// Used only after a successful login, where the reply has already been decoded once by
	/// HandleFinishedRequest. This second pass reparses the body and decodes User with the flag set
	/// to true. GameProfile is not decoded again.
	/// </summary>
	private void FullyResetData(HTTPResponse response) {
		JObject _result = JObject.Parse (response.DataAsText);

		if (_result ["result"] != null) {
			JObject _fields = _result ["result"] as JObject;

			// PlayerData
			if (_fields ["User"] != null) {
				JObject _j_pd = _fields ["User"] as JObject;
				if (!b_dryRun) {
					cache_playerData.DecodeJson (_j_pd, PlayerData.Instance, true);
				} else {
					cache_playerData.DecodeJson (_j_pd, new PlayerData(), true);
				}
			}
		}
	}

	/// <summary>
	/// Gets the UR.
	/// </summary>
	/// <returns>The UR.</returns>
	/// <param name="_url">URL.</param>
	/// <param name="_arguments">Arguments.</param>
	private string GetURL(string _url, params string[] _arguments) {
		// The extra arguments are ignored and the endpoint URL is returned as given. Request
		// values reach the server only through the form built in PostRequest.
		return _url;
	}

	/// <summary>
	/// Posts the request.
	/// </summary>
	/// <param name="_req">Req.</param>
	/// <param name="_arguments">Arguments.</param>
	private void PostRequest(HTTPRequest _req, params string[] _arguments) {
		// Every request is switched to POST before sending, whatever the HTTPRequest default is.
		_req.MethodType = HTTPMethods.Post;
		_req.SetHeader ("Content-Type", "application/x-www-form-urlencoded");

		RawJsonForm _form = new RawJsonForm ();
		// Arguments are read two at a time as key, value. An odd count makes the last key read
		// past the end of the array and throw IndexOutOfRangeException.
		for (int i = 0; i < _arguments.Length; i += 2) {
			_form.AddField (_arguments [i], _arguments [i + 1]);
		}

		// The form is attached to the request here, and the caller sends it afterwards with Send.
		_req.SetForm (_form);

		Debug.Log (_req.Uri);
	}
	#endregion
}
