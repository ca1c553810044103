using System.Collections.Generic;

namespace GC
{
	/// <summary>
	/// Swipes waiting for the board: held while gc_tileMap.f_timer runs, then played in order.
	/// </summary>
	[System.Serializable]
	public class GC_Input : _Abs
	{
		public List<LogicalInput> l_inputs = new List<LogicalInput>();

		public override void Init()
		{
			Clear();
		}

		public void Add(LogicalInput _input)
		{
			l_inputs.Add(_input);
		}

		public void Clear()
		{
			l_inputs.Clear();
		}

		public override void Update()
		{
			while (l_inputs.Count > 0 && m_gc.gc_tileMap.f_timer <= 0 && m_gc.m_state == GameState.Playing)
			{
				LogicalInput _input = l_inputs[0];
				l_inputs.RemoveAt(0);
				m_gc.gc_tileMap.Move(_input.direction);
			}
		}
	}
}
