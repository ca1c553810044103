/*
 * Turns on objects one at a time across frames and logs how long each takes. Start launches the
 * Execute coroutine, which walks either the l_trans list or, when that list is empty, the direct
 * children. Insert and Remove edit the list from the editor context menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AwakeSlowly : MonoBehaviour
{
	public List<Transform> l_trans;
	public Transform tran_insert;
	public int i_insert;
	
	
	IEnumerator Execute() {
		// Waiting one frame first means the first activation happens in the frame after Start, not
		// during it.
		yield return null;
		
		// An empty list falls back to the direct children in hierarchy order.
		if (l_trans.Count == 0) {
			for (int i = 0; i < transform.childCount; i++) {
				Transform _trans = transform.GetChild(i);
				float _time = Time.realtimeSinceStartup;
				_trans.gameObject.SetActive(true);
				// Each object gets two frames before the timing is logged and one more before the
				// next one starts, so three objects take about nine frames.
				yield return null;
				yield return null;
				Debug.Log("Displayed, Finished awakening: " + _trans.name + " " + (Time.realtimeSinceStartup - _time));
				yield return null;
			}
		} else {
			for (int i = 0; i < l_trans.Count; i++) {
				Transform _trans = l_trans[i];
				float _time = Time.realtimeSinceStartup;
				_trans.gameObject.SetActive(true);
				yield return null;
				yield return null;
				Debug.Log("Displayed, Finished awakening: " + _trans.name + " " + (Time.realtimeSinceStartup - _time));
				yield return null;
			}
		}
	}
	
	[ContextMenu("Insert")]
	public void Insert() {
		// List.Insert throws if i_insert is negative or greater than Count.
		l_trans.Insert(i_insert, tran_insert);
	}
	
	[ContextMenu("Remove empty")]
	public void Remove() {
		// Unity's == also treats destroyed objects as null, so entries for deleted transforms are
		// removed too.
		l_trans.RemoveAll(__x => __x == null);
	}
	
	public void addListeners() {}
	public void removeListeners() {}
	void Awake() {}
	void Start() { addListeners(); StartCoroutine("Execute"); }
	void OnDestroy() { removeListeners(); }
	void Update() {}
	
	[ContextMenu("Debug")]
	void d_debug() {}
}
