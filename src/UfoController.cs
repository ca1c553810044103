/*
 * Shows a UFO object during normal-mode play on a timer and decides what it awards. Update counts
 * play time in f_elasped; once that passes f_currentInterval, it takes a reward either preset by
 * SetRewardAsGem/SetRewardAsAD or drawn by RandomizeReward. It then shows the UFO with its
 * animation, sound and optional finger hint, and picks the next interval. The interval is fixed at
 * f_ufoInterval_first until PlayerData.b_ufoOnce is set, and random after that. Leaving play hides
 * the UFO through the state-change listener.
 */
using UnityEngine;

using DG.Tweening;
using Ixnonia;

public class UfoController : MonoBehaviour {

	public static UfoController Instance { get; private set; }

	[System.Serializable]
	public class Reward
	{
		public int i_gem;
		public bool b_ad;
		public int i_ad;
		public bool b_iap;
		public string s_iap;
		public string s_iap_original;
		public bool b_skip;
	}
	public Reward currentReward;


	public float f_elasped;
	public float f_currentInterval;
	public UITweenerAnimation anim;
	public UITweener twn;
	public UITweener twn_finger;
	public GameObject go_finger;

	public float f_countdown_sfx;
	public AudioSource sfx;

	public GameObject go_ufo;

	/// <summary>
	/// A static switch: while it is true, Update returns at once, so neither the appearance
	/// countdown nor the sound countdown advances.
	/// </summary>
	public static bool d_disable;




	public void Restart()
	{
		anim.Reset("Play");

		f_elasped = 0f;
		if (PlayerData.Instance.b_ufoOnce)
		{
			f_currentInterval = GameSettings.Instance.range_ufoInterval.Randomize();
		}
		else
		{
			f_currentInterval = GameSettings.Instance.f_ufoInterval_first;
		}
		sfx.Stop();
		Ixnonia.Utils.SetActive(go_ufo.transform.parent.gameObject, false);
	}

	public void RandomizeReward()
	{
		currentReward = new Reward ();

		// Under FreeUFO the draw is limited to [f_ufoIAPChance, 1]. That range can never fall
		// below the IAP threshold, so the in-app branch is excluded.
		float lot = Random.value; // [0.0, 1.0]
		if (GameSettings.Instance.FreeUFO ())
		{
			lot = Random.Range(GameSettings.Instance.f_ufoIAPChance, 1.0f);
		}

		if (!PlayerData.Instance.b_ufoOnce)
		{
			Debug.LogError("@dev not into iap");
			currentReward.i_gem = GameSettings.Instance.i_ufoGemReward_first;
		}
		else
		{
			// The thresholds are cumulative. With an IAP chance of 0.2 and an ad chance of 0.3, a
			// lot of 0.1 gives the in-app offer, 0.35 gives the ad reward, and 0.6 gives the plain
			// gem amount.
			if (lot < GameSettings.Instance.f_ufoIAPChance)
			{
				Debug.LogError("@dev chance iap");
				currentReward.b_iap = true;
				// One index i selects from both l_ufoIAPID and l_ufoIAPID_original, so the two
				// lists must stay in the same order and the second must be at least as long as the
				// first.
				int i = Random.Range(0, GameSettings.Instance.l_ufoIAPID.Count);
				currentReward.s_iap = GameSettings.Instance.l_ufoIAPID[i];
				currentReward.s_iap_original = GameSettings.Instance.l_ufoIAPID_original[i];

				var infoAwardOffer = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID(currentReward.s_iap);
				var infoStockOffer = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID(currentReward.s_iap_original);

				var productAwardOffer = IAPController.GetInstance().getStoreKitProduct(infoAwardOffer.productIdentifier);
				var productStockOffer = IAPController.GetInstance().getStoreKitProduct(infoStockOffer.productIdentifier);

				var f = IAPController.GetInstance().getExtraInfo(GameSettings.Instance.l_ufoIAPID[i]).f_discount;
			}
			else if(lot < GameSettings.Instance.f_ufoIAPChance + GameSettings.Instance.f_ufoGemADChance)
			{
				Debug.LogError("@dev chance iap");
				currentReward.b_ad = true;
				currentReward.i_gem = GameSettings.Instance.i_ufoADsReward[Random.Range(0, GameSettings.Instance.i_ufoADsReward.Length)];
			}
			else
			{
				Debug.LogError("@dev chance iap");
				currentReward.i_gem = GameSettings.Instance.i_ufoGemReward_noAds;
			}
		}
	}
		
	/// <summary>
	/// Set by the SetRewardAs methods so the next timer-driven appearance keeps that reward instead
	/// of drawing one. Update clears it after one use; ShowUFO neither reads nor clears it.
	/// </summary>
	bool _setNextReward = false;
	public void SetRewardAsGem()
	{
		_setNextReward = true;
		currentReward = new Reward ();
		currentReward.i_gem = GameSettings.Instance.i_ufoGemReward_noAds;
	}

	public void SetRewardAsAD()
	{
		_setNextReward = true;
		currentReward = new Reward ();
		currentReward.b_ad = true;
		currentReward.i_gem = GameSettings.Instance.i_ufoADsReward[Random.Range(0, GameSettings.Instance.i_ufoADsReward.Length)];
	}


	public bool CanShowReward()
	{
		return !currentReward.b_skip;
	}

	public void addListeners()
	{
		GameController.OnStateChange += _OnStateChange;
	}

	public void removeListeners()
	{
		GameController.OnStateChange -= _OnStateChange;
	}

	/// <summary>
	/// AskForContinue counts as still playing, so the UFO stays up while that state holds. Any
	/// other target state hides the UFO and stops its sound.
	/// </summary>
	void _OnStateChange(GameState _from, GameState _to)
	{
        if (_to != GameState.Playing && _to != GameState.AskForContinue)
        {
            anim.Reset("Play");
            sfx.Stop();
            Ixnonia.Utils.SetActive(go_ufo.transform.parent.gameObject, false);
        }
	}

	void Awake()
	{
		if (PlayerData.Instance.b_ufoOnce)
		{
			f_currentInterval = GameSettings.Instance.range_ufoInterval.Randomize();
		}
		else
		{
			f_currentInterval = GameSettings.Instance.f_ufoInterval_first;
		}

        Ixnonia.Utils.SetActive(go_ufo.transform.parent.gameObject, false);
    }

	// Use this for initialization
	void Start () {
		
	}

	void OnEnable()
	{
		Instance = this;
		addListeners();
	}

	void OnDisable()
	{
		removeListeners();
	}

	void OnDestroy()
	{
		
	}

	// Update is called once per frame
	void Update () {

		if (d_disable)
		{
			return;
		}

		// Time only accumulates in Normal mode while Playing, so other states and modes freeze the
		// countdown rather than resetting it.
		if (GameController.Instance.m_state == GameState.Playing && GameController.Instance.m_mode == GameMode.Normal)
		{
			f_elasped += Time.deltaTime;

			if (f_elasped > f_currentInterval)
			{
				if (!_setNextReward)
				{
					RandomizeReward ();
				}
				_setNextReward = false;

				if (CanShowReward())
				{
					go_ufo.SetActive (false); // set false to reset
					go_ufo.SetActive (true);
					Ixnonia.Utils.SetActive (go_ufo.transform.parent.gameObject, true);
					f_elasped = 0f;

					// f_elasped starts at minus the animation length, so the next interval is
					// counted from the end of this appearance. For example, a 4 s animation and a
					// 20 s interval bring the next check after 24 s of play.
					float duration = anim.Duration ("Play");
					f_elasped -= duration;

					anim.Play ("Play", true);
					sfx.Play ();
					f_countdown_sfx = duration;

					// Under FreeUFO the finger hint always shows; otherwise it shows only while
					// b_ufoOnce is still false.
					if (GameSettings.Instance.FreeUFO ())
					{
						AnalyticsController.LogEvent ("sp_ufo_show_tutorial");
						go_finger.SetActive (true);
						Ixnonia.Utils.ResetTween (twn_finger, 1f);
					}
					else
					{
						AnalyticsController.LogEvent ("sp_ufo_show");
						if (PlayerData.Instance.b_ufoOnce)
						{
							go_finger.SetActive (false);
						}
						else
						{
							go_finger.SetActive (true);
							Ixnonia.Utils.ResetAndPlay (twn_finger);
						}
					}
				}
				else
				{
					// A skipped reward still restarts the count from zero with a new interval,
					// with no animation offset.
					f_elasped = 0f;
				}

				if (PlayerData.Instance.b_ufoOnce)
				{
					f_currentInterval = GameSettings.Instance.range_ufoInterval.Randomize();
				}
				else
				{
					f_currentInterval = GameSettings.Instance.f_ufoInterval_first;
				}
			}
		}

		if (sfx.isPlaying)
		{
			// The mute state follows the sound setting every frame, and the sound is cut once the
			// countdown, set to the animation length, runs out.
			sfx.mute = !AudioController.IsSoundOn;
			f_countdown_sfx -= Time.deltaTime;
			if (f_countdown_sfx <= 0f)
			{
				sfx.Stop ();
			}
		}
	}


	[ContextMenu("Debug")]
	void d_debug()
	{

	}

	/// <summary>
	/// A context-menu shortcut that always draws a fresh reward and shows the UFO at once. It
	/// leaves f_currentInterval unchanged and does nothing outside normal-mode play.
	/// </summary>
	[ContextMenu("Show UFO")]
	void ShowUFO()
	{
		if (GameController.Instance.m_state == GameState.Playing && GameController.Instance.m_mode == GameMode.Normal)
		{
			RandomizeReward ();

			if (CanShowReward())
			{
				go_ufo.SetActive (false); // set false to reset
				go_ufo.SetActive (true);
				Ixnonia.Utils.SetActive (go_ufo.transform.parent.gameObject, true);
				f_elasped = 0f;

				float duration = anim.Duration ("Play");
				f_elasped -= duration;

				anim.Play ("Play", true);
				sfx.Play ();
				f_countdown_sfx = duration;

				if (GameSettings.Instance.FreeUFO ())
				{
					AnalyticsController.LogEvent ("sp_ufo_show_tutorial");
					go_finger.SetActive (true);
					Ixnonia.Utils.ResetTween (twn_finger, 1f);
				}
				else
				{
					AnalyticsController.LogEvent ("sp_ufo_show");
					if (PlayerData.Instance.b_ufoOnce)
					{
						go_finger.SetActive (false);
					}
					else
					{
						go_finger.SetActive (true);
						Ixnonia.Utils.ResetAndPlay (twn_finger);
					}
				}
			}
		}
	}

	/// <summary>
	/// IMGUI panel of GUIDebugTools: the countdown to the next flyer, and a button that shows it now.
	/// </summary>
	public void ShowUfoDebug(GUILayoutOption[] op)
	{
		GUILayout.BeginVertical(op);
		GUILayout.Label("UFO " + f_elasped.ToString("0.0") + " / " + f_currentInterval.ToString("0.0"));
		if (GUILayout.Button("Show UFO"))
			ShowUFO();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// IMGUI panel of GUIDebugTools: the current reward, and buttons that set the next one to gems
	/// or to an ad reward.
	/// </summary>
	public void SingleUfoRewardDebug(GUILayoutOption[] op)
	{
		GUILayout.BeginVertical(op);
		if (currentReward != null)
			GUILayout.Label("gem " + currentReward.i_gem + " ad " + currentReward.b_ad + " iap " + currentReward.b_iap);
		if (GUILayout.Button("Gem"))
			SetRewardAsGem();
		if (GUILayout.Button("AD"))
			SetRewardAsAD();
		GUILayout.EndVertical();
	}
}
