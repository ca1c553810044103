/*
 * Editor helper that holds an inspector-editable list of light schedules. The Debug context menu
 * rebuilds the list by copying the referenced tile controller's schedules field by field. Debug2
 * then shifts every range in the local list down by one; no runtime code touches the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileLightSchedules : MonoBehaviour {
	[Space (200)]
	public TileViewController d_tile;
	public UIGradientAnimation d_sky;

	[Space (20)]
	public List<TileLightSchedule> l_lightSch = new List<TileLightSchedule>();

	public TileLightSchedules() {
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
	}
	void OnDestroy() {
		removeListeners();
	}

	// Update is called once per frame
	void Update() {
	}

	[ContextMenu("Debug")]
	void d_debug() {
		float _section = d_sky.tints.Count - 1;
		l_lightSch.Clear();
		for (int a = 0; a < d_tile.l_lightSch.Count; a++) {
			// Each schedule and its ranges are built anew from the source values, so the
			// controller's schedule entries are not placed into this list.
			l_lightSch.Add(new TileLightSchedule() {
				range_night_start = new Range_Float() {
					from = d_tile.l_lightSch[a].range_night_start.from,
					to = d_tile.l_lightSch[a].range_night_start.to,
				},
				range_night_end = new Range_Float() {
					from = d_tile.l_lightSch[a].range_night_end.from,
					to = d_tile.l_lightSch[a].range_night_end.to,
				},
				f_night_show_chance = d_tile.l_lightSch[a].f_night_show_chance,
				b_alwaysOn = d_tile.l_lightSch[a].b_alwaysOn
			});
		}
	}

	[ContextMenu("Debug2")]
	void d_debug2() {
		// Subtracts 1 from both ends of both ranges, so a start range of 18 to 20 becomes 17 to
		// 19; running the command twice shifts the ranges by 2.
		for (int a = 0; a < l_lightSch.Count; a++) {
			l_lightSch[a].range_night_end.from -= 1;
			l_lightSch[a].range_night_end.to -= 1;
			l_lightSch[a].range_night_start.from -= 1;
			l_lightSch[a].range_night_start.to -= 1;
		}
	}
}
