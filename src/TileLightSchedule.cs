/*
 * Serializable timing data for one light: night start and end ranges, an always-on flag and a show
 * chance.
 */
using UnityEngine;

[System.Serializable]
public class TileLightSchedule {
	public Range_Float range_night_start;
	public Range_Float range_night_end;
	public bool b_alwaysOn;
	public float f_night_show_chance = 1;
}
