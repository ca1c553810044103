/*
 * Fills the caller's lists with candidate continue rewards and matching weights, Shuffle always
 * first and then each power gc_power allows, picks one and returns its index.
 */
using System.Collections.Generic;

namespace GC {

	[System.Serializable]
	public class GC_Continue : _Abs
	{
		public bool b_used;

		public GC_Continue() {
			
		}

		public override void Init() {
			b_used = false;
		}

		public int Continue(List<UFOReward> _types, List<float> _chances){
			_types.Add(UFOReward.Shuffle);
			// Shuffle's weight is 0 with a free continue, else 0.2 like the rest.
			if (GameSettings.Instance.FreeContinue ()) {
				_chances.Add (0f);
			} else {
				_chances.Add (0.2f);
			}
			if (m_gc.gc_power.b_canRemove (true)) {
				_types.Add (UFOReward.Remove);
				_chances.Add (.2f);
			}
			if (m_gc.gc_power.b_canRemove2 (true)) {
				_types.Add (UFOReward.Renew);
				_chances.Add (.2f);
			}
			if (m_gc.gc_power.b_canRewind (true)) {
				//rewind
				_types.Add (UFOReward.Rewind);
				_chances.Add (.2f);
			}
			if (m_gc.gc_power.b_canUpgrade (true)) {
				//upgrade
				_types.Add (UFOReward.Upgrade);
				_chances.Add (.2f);
			}

			int ret = _types.IndexOf (Ixnonia.Utils.PickFromList<UFOReward>(_chances, _types));
			// Runs after the pick, so even Shuffle's 0 becomes 0.2 in the caller's list.
			for (int i = 0; i < _chances.Count; ++i) {
				_chances[i] = .2f;
			}
			return ret;
		}

	}
}
