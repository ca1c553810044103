/*
 * Draws a number with prebuilt digit objects. l_0 to l_9 each hold one object per digit position.
 * Init indexes those lists by character and gathers every object into l_all. Display moves all of
 * them to y 10000, converts the number to characters, and moves the one object for each digit and
 * position back to y 0. The buffer allows up to 10 digits.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestStatUINumField : MonoBehaviour
{
#region Variables
	public List<GameObject> l_0, l_1, l_2, l_3, l_4, l_5, l_6, l_7, l_8, l_9;
	List<GameObject> l_all = new List<GameObject>();
	Dictionary<char, List<GameObject>> d_digits = new Dictionary<char, List<GameObject>>();
	char[] _ca = new char[10];
#endregion

#region Main methods
	/// <summary>
	/// Init must run before Display or DisableAll, or the lookup and l_all stay empty.
	/// </summary>
	public void Init() 
	{
		d_digits.Clear();
		d_digits['0'] = l_0; d_digits['1'] = l_1; d_digits['2'] = l_2; d_digits['3'] = l_3; d_digits['4'] = l_4; d_digits['5'] = l_5; d_digits['6'] = l_6; d_digits['7'] = l_7; d_digits['8'] = l_8; d_digits['9'] = l_9;
		l_all.Clear();
		l_all.AddRange(l_0); l_all.AddRange(l_1); l_all.AddRange(l_2); l_all.AddRange(l_3); l_all.AddRange(l_4); l_all.AddRange(l_5); l_all.AddRange(l_6); l_all.AddRange(l_7); l_all.AddRange(l_8); l_all.AddRange(l_9);
	}
	
	[ContextMenu("Disable all")]
	public void d_d() { Init(); DisableAll(true); }
	/// <summary>
	/// Objects are hidden by moving them to y 10000, not by deactivating them, and x and z are
	/// kept.
	/// </summary>
	public void DisableAll(bool _enable = false) { for (int i = 0; i < l_all.Count; i++) { l_all[i].transform.localPosition = new Vector3(l_all[i].transform.localPosition.x, 10000, l_all[i].transform.localPosition.z); if (_enable) { Ixnonia.Utils.SetActive(l_all[i], true); } } }
	
	public void Display(int _f) {
		DisableAll();
		int _length = ToCharArray(_f, _ca, 0);
		for (int i = 0; i < _length; i++) {
			// The object at index i of the digit's list is used, so each list needs one object per
			// position. For 47, slot 0 uses l_4[0] and slot 1 uses l_7[1].
			d_digits[_ca[i]][i].transform.localPosition = new Vector3(d_digits[_ca[i]][i].transform.localPosition.x, 0, d_digits[_ca[i]][i].transform.localPosition.z);
		}
	}
	/// <summary>
	/// This matches the TestLabel version: it counts the digits, fills them from the right, and
	/// returns the count.
	/// </summary>
	public static int ToCharArray(int value, char[] buffer, int bufferIndex) {
		if (value == 0) {
			buffer[bufferIndex] = '0';
			return 1;
		}
		
		int _l = 1; for (int j = value/10; j > 0; j/=10) { _l++; }
		for (int j = _l - 1; j >= 0; j--) { buffer[bufferIndex + j] = (char)(48 + value%10); value /= 10; }
		return _l;
	}
#endregion

#region Callbacks
	public void addListeners() {}
	public void removeListeners() {}
	void Awake() {}
	void Start() { addListeners(); }
	void OnDestroy() { removeListeners(); }
	void Update() {}
#endregion

#region Debug
	[ContextMenu("Debug")]
	void d_debug() {}
#endregion
}
