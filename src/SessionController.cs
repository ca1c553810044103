/*
 * Tracks play sessions by keeping start and pause timestamps in PlayerPrefs and deciding on launch
 * or resume whether to continue the stored session or close it and open a new one. Awake and
 * resuming from pause arm a flag, and the next TimeController refresh runs ValidateSession, which
 * needs the server time. Ending a session sends the duration to analytics and clears both keys,
 * and the static events tell listeners what happened.
 */
using UnityEngine;
using System;

public class SessionController : MonoBehaviour
{
	#region Events
	public static System.Action OnSessionStart;
	public static System.Action OnSessionContinue;
	public static System.Action OnSessionEnd;
	#endregion
	#region State
	public DateTime session_start;
	public bool	b_readyToValidate;
	public float f_validationTimeSinceStartUp;
	#endregion
	#region Configure
	/// <summary>
	/// A gap between pause and validation longer than this starts a new session; with 180, resuming
	/// 200 seconds after the pause closes the old session.
	/// </summary>
	public double d_newSessionInterval = 180f;
	#endregion
	#region Methods
	public void ValidateSession()
	{ 
		// Cleared before the time check, so if time is unavailable nothing is validated until the
		// flag is armed again.
		b_readyToValidate = false;
		if(TimeController.Instance.b_isAvailable)
		{
			if(PlayerPrefs.HasKey("session_start"))//continue
			{
				double _start = Convert.ToDouble(PlayerPrefs.GetString("session_start", "0"));
				if(PlayerPrefs.HasKey("session_end"))
				{
					double _end = Convert.ToDouble(PlayerPrefs.GetString("session_end", "0"));
					// The gap is measured from the stored pause time, not from the session start.
					if((Ixnonia.Utils.DateTimeToUnixTimestamp(TimeController.Instance.currentTime) - _end) > d_newSessionInterval)
					{
						SessionEnd(_end - _start);
						
						// The new start is the current time moved forward by the seconds that
						// passed since the flag was armed.
						SessionStart(TimeController.Instance.currentTime.AddSeconds(Time.realtimeSinceStartup - f_validationTimeSinceStartUp));
					}
					else
					{
						// No pause key means the app was not paused since the start was stored, so
						// the stored session continues.
						ContinueSession(Ixnonia.Utils.UnixTimeStampToDateTime_Local(_start));
					}
				}
				else
				{
					ContinueSession(Ixnonia.Utils.UnixTimeStampToDateTime_Local(_start));
				} 
			}
			else//new
			{
				SessionStart(TimeController.Instance.currentTime.AddSeconds(Time.realtimeSinceStartup - f_validationTimeSinceStartUp));
			}
		}
	}
	public void SessionStart(DateTime _time)
	{
		session_start = _time;
		PlayerPrefs.SetString("session_start", string.Empty + Ixnonia.Utils.DateTimeToUnixTimestamp(_time));
		// Removing the old pause time keeps a new session from being compared against the previous
		// one's pause.
		PlayerPrefs.DeleteKey("session_end");
		if(OnSessionStart != null)
			OnSessionStart();
	}	
	public void ContinueSession(DateTime _time)
	{
		session_start = _time;
		if(OnSessionContinue != null)
			OnSessionContinue();
	}
	public void SessionEnd(double _span)
	{
		AnalyticsController.LogEvent("session_time", "time", _span);
		// Buckets by seconds: 700 logs "session_10", and 2000 logs "session_30"; "_new" is
		// appended when either free offer check returns true.
		if(_span < 600d)
			AnalyticsController.LogEvent("session_under10" + (GameSettings.Instance.FreeUFO(false) || GameSettings.Instance.FreeContinue() ? "_new" : string.Empty));
		else if(_span < 1800d)
			AnalyticsController.LogEvent("session_10" + (GameSettings.Instance.FreeUFO(false) || GameSettings.Instance.FreeContinue() ? "_new" : string.Empty));
		else
			AnalyticsController.LogEvent("session_30" + (GameSettings.Instance.FreeUFO(false) || GameSettings.Instance.FreeContinue() ? "_new" : string.Empty));

		// Clearing both keys makes the next validation start a new session.
		PlayerPrefs.DeleteKey("session_start");
		PlayerPrefs.DeleteKey("session_end");
		if(OnSessionEnd != null)
			OnSessionEnd();
	}
	#endregion

	#region Event Functions
	public void addListeners()
	{
		TimeController.OnRefreshed += _OnRefreshedTime;
	}
	public void removeListeners()
	{
		TimeController.OnRefreshed -= _OnRefreshedTime;
	}
	void _OnRefreshedTime()
	{
		if(b_readyToValidate)
		{
			ValidateSession();
		}
	}
	#endregion

	#region MonoBehaviour Functions
	void OnApplicationQuit()
	{
		if(TimeController.Instance.b_isAvailable)
		{
			// Span runs from the in-memory start, which ContinueSession also sets, so a continued
			// session counts from its stored start.
			SessionEnd((TimeController.Instance.currentTime - session_start).TotalSeconds);
		}
	}
	void OnApplicationPause(bool _b)
	{
		if(_b)
		{
			if(TimeController.Instance.b_isAvailable)
			{
				// Stored so the next resume can measure the gap against d_newSessionInterval.
				PlayerPrefs.SetString("session_end", string.Empty + Ixnonia.Utils.DateTimeToUnixTimestamp(TimeController.Instance.currentTime));
			}
		}
		else
		{
			// Arms validation for the next time refresh and records when, for the start offset.
			b_readyToValidate = true;
			f_validationTimeSinceStartUp = Time.realtimeSinceStartup;
		}
	}
	void Awake()
	{
		b_readyToValidate = true;
		f_validationTimeSinceStartUp = Time.realtimeSinceStartup;
	}
	void Start()
	{
		addListeners();
	}
	void OnDestroy()
	{
		removeListeners();
	}
	void Update()
	{
		
	}
	#region Debug
	[ContextMenu("Debug")]
	void d_debug()
	{
	}
	#endregion
	#endregion
}
