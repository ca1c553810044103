namespace GC
{
	/// <summary>
	/// Base of the GameController parts. GameController sets m_gc when it creates the part, calls
	/// Init when a game starts and Update every frame.
	/// </summary>
	[System.Serializable]
	public class _Abs
	{
		[System.NonSerialized] public GameController m_gc;

		public virtual void Init()
		{
		}

		public virtual void Update()
		{
		}
	}
}
