/*
 * Each frame, a counter goes up by one and is shown in a label, either plain or padded to 10
 * characters with trailing zeros. A second label can show the zeros that fill the gap up to 10.
 */
using UnityEngine;
using System.Text;

public class TestLabel : MonoBehaviour
{
	public UILabel lbl, lbl_else;
	public bool b_pad, b_else;
	
	public int _i = 0, i_cache = -1;
	StringBuilder _sb = new StringBuilder();
	char[] buffer = new char[10];
	
	public void addListeners() {}
	public void removeListeners() {}
	void Awake() {}
	void Start() { addListeners(); }
	void OnDestroy() { removeListeners(); }
	
	void Update()
	{
		_i++;
		if (_i != i_cache) {
			i_cache = _i;
			if (!b_pad) {
				lbl.text = System.Convert.ToString( i_cache );
			} else {
				// For example, 42 becomes "4200000000".
				lbl.text = i_cache.ToString().PadRight(10, '0');
			}
			// The second label is only rewritten when its zero count is wrong. For example, "42"
			// needs 8 zeros.
			if (b_else && lbl.text.Length <= 10 && lbl_else.text.Length != 10 - lbl.text.Length) {
				_sb.Length = 0;
				_sb.Append('0', 10 - lbl.text.Length);
				lbl_else.text = _sb.ToString();
			}
		}
	}
	
	/// <summary>
	/// The digits of a non-negative value are counted first and then written right to left. For
	/// 305, _l is 3 and '5', '0' and '3' go to slots 2, 1 and 0. 48 is the code for '0'.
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
	
	[ContextMenu("Debug")]
	void d_debug() {}
}
