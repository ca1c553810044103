using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;
using System.Text.RegularExpressions;
using Firebase;
using System;

public class AnalyticsController {
	public AnalyticsController() {
	}

	/*
	 * Log game event for tracking in firebase statistic.
	 * _event - event name
	 */
	public static void LogEvent(string _event) {
		FirebaseAnalytics.LogEvent(validName(_event));
		// The debug log shows the raw name, not the cleaned one sent to Firebase.
		Debug.Log("Log: " + _event);
	}

	/*
	 * Log game event for tracking in firebase statistic with one additional filed.
	 * _event - event name
	 * _param1 - field name
	 */
	public static void LogEvent(string _event, string _param1) {
		FirebaseAnalytics.LogEvent(validName(_event), validName(_param1), "Done");
		// The pair is also sent as one event name joined by "___"; with a long event name the
		// 40-character cut can drop the field part.
		string _str = _event+"___"+_param1;
		FirebaseAnalytics.LogEvent(validName(_str));
		Debug.Log("Log: " + _event + " " + _param1);
	}

	/*
	 * Log game event for tracking in firebase statistic with one additional filed with value.
	 * _event - event name
	 * _param1 - field name
	 * _param2 - field value
	 */
	public static void LogEvent(string _event, string _param1, string _param2) {
		FirebaseAnalytics.LogEvent(validName(_event), validName(_param1), _param2);
		Debug.Log("Log: " + _event + " " + _param1 + " " + _param2);
	}

	/*
	 * Log game event for tracking in firebase statistic with one additional filed with value.
	 * _event - event name
	 * _param1 - field name
	 * _param2 - field value
	 */
	public static void LogEvent(string _event, string _param1, double _param2) {
		FirebaseAnalytics.LogEvent(validName(_event), validName(_param1), _param2);
		Debug.Log("Log: " + _event + " " + _param1 + " " + _param2);
	}

	public static void LogEvent(string _event, params KeyValuePair<string, object>[] _param) {
		List<Parameter> _lparam = new List<Parameter>();
		for(int i = 0; i < _param.Length; i++) {
			_lparam.Add(new Parameter(Regex.Replace(_param[i].Key, @"\W","_"), _param[i].Value.ToString()));
		}
		string __event = Regex.Replace(_event, @"\W","_");
		FirebaseAnalytics.LogEvent(__event, _lparam.ToArray());
		string _str = _event;
		for(int i = 0; i < _lparam.Count; i++) {
			_str += "___" + _param[i].Key + "_" + _param[i].Value;
		}
		_str = validName(_str);
		FirebaseAnalytics.LogEvent(_str);
		Debug.Log("Log: " + _str);
	}

	/// <summary>
	/// Turns every non-word character into "_", prefixes "0_" when the result begins with "_", then
	/// cuts to 40 characters, so the result never exceeds 40. Example: "_lvl 2" becomes "0__lvl_2".
	/// </summary>
	private static string validName(string _s) {
		string _txt = _s;
		_txt = Regex.Replace(_txt,@"\W","_");
		if (_txt.StartsWith("_"))  {
			_txt = "0_" + _txt;
		}
		// The cut comes after the prefix, so an added "0_" counts toward the 40.
		if (_txt.Length > 40) {
			_txt = _txt.Substring(0, 40);
		}
		return _txt;
	}

	public void addListeners () {
	}

	public void removeListeners () {
	}

	/*
	 * Awake is called when the script instance is being loaded.
	 */
	void Awake () {
	}

	// Use this for initialization
	void Start () {
		addListeners();
	}

	/*
	 * OnDestroy is called when the MonoBehaviour will be destroyed.
	 */
	void OnDestroy () {
		removeListeners();
	}
	// Update is called once per frame
	void Update () {
	}

	[ContextMenu("Debug")]
	void d_debug() {
	}
}
