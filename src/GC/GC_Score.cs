namespace GC
{
	/// <summary>
	/// Score of the game in progress; the profile's high score follows it in single player.
	/// </summary>
	[System.Serializable]
	public class GC_Score : _Abs
	{
		public int score;
		public bool b_newHighscore;
		int i_startHighscore;

		public override void Init()
		{
			Set(0);
		}

		/// <summary>
		/// Starts counting from a score (0 for a new game, the saved score for a loaded one).
		/// </summary>
		public void Set(int _score)
		{
			score = _score;
			b_newHighscore = false;
			i_startHighscore = PlayerData.Instance.I_hScore;
		}

		/// <summary>
		/// A merge into level n scores 2^n.
		/// </summary>
		public void AddMerge(int _level)
		{
			Add(1 << UnityEngine.Mathf.Clamp(_level, 0, 30));
		}

		public void Add(int _points)
		{
			score += _points;
			if (m_gc.b_tutorial && !m_gc.b_firstTutorial || m_gc.m_mode != GameMode.Normal) return;
			PlayerData.Instance.I_hScore = score;
			if (score > i_startHighscore) b_newHighscore = true;
		}
	}
}
