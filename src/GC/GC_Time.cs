namespace GC
{
	/// <summary>
	/// The match clock. f_time counts up while a game is played; in multiplayer it starts below 0
	/// (the wait before the start, f_time_wait) and is set from the host's start time.
	/// </summary>
	[System.Serializable]
	public class GC_Time : _Abs
	{
		public float f_time;
		public float f_time_wait;
		public float f_time_left;
		public bool b_time_mp;
		public bool b_time_mp_started;

		public override void Init()
		{
			f_time = 0;
			f_time_wait = 0;
			b_time_mp = false;
			b_time_mp_started = false;
		}

		public override void Update()
		{
			if (m_gc.m_state != GameState.Playing) return;
			f_time += UnityEngine.Time.deltaTime;
			f_time_wait = f_time < 0 ? -f_time : 0;
			b_time_mp_started = b_time_mp = b_time_mp && f_time < 0; // the start's countdown runs until zero; survival has no time limit (f_time_left) to show after
		}

		/// <summary>
		/// Input waits for the start of the match.
		/// </summary>
		public bool AllowInput()
		{
			return f_time >= 0;
		}

		/// <summary>
		/// The character can be changed until 5 s before the start.
		/// </summary>
		public bool CanSelectChar()
		{
			return f_time_wait > 5;
		}
	}
}
