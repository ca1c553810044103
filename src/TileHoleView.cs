/*
 * Shows a hole tile's charge as a row of objects and can force all of them visible for a while.
 * SetCharge stores the current and full counts, SetFullFor starts a countdown in seconds, and
 * Update ticks that countdown down each frame and switches every charge object from that state.
 * Start resets the charge to 0 of 10.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixnonia;

public class TileHoleView : MonoBehaviour {
	public UITweenerAnimation anim;
	public Transform trans_center;
	public List<GameObject> l_charge;

	private float f_full;
	private int i_charge = -1;
	private int i_full = 1;

	public TileHoleView() {
	}

	public void Play() {
		anim.Play("Play", true, true);
	}

	public void SetCharge(int _i, int _full) {
		i_charge = _i;
		i_full = _full;
	}

	public void SetFullFor(float _s) {
		f_full = _s;
	}

	public void addListeners() {
	}
	public void removeListeners() {
	}

	void Awake() {
	}
	// Use this for initialization
	void Start() {
		addListeners();
		SetCharge(0, 10);
	}
	void OnDestroy() {
		removeListeners();
	}

	// Update is called once per frame
	void Update() {
		if (f_full > 0) {
			f_full -= Time.deltaTime;
		}
		for (int a = 0; a < l_charge.Count; a++) {
			// Objects are walked from the end of the list, and the first i_full - i_charge of them
			// are hidden; with 10 objects and a charge of 7 of 10, the last 3 are off and the
			// first 7 on. While f_full is above zero, all of them are on.
			Utils.SetActive(l_charge[l_charge.Count - 1 - a], f_full > 0 || !(i_full - i_charge > a));
		}
	}

	[ContextMenu("Debug")]
	void d_debug() {

	}
}
