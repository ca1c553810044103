/*
 * The Debug context menu swaps the font on the listed labels from one font to another.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeFont : MonoBehaviour
{
	public List<UILabel> lbls;
	public Font from, to;
	
	public void addListeners() {}
	public void removeListeners() {}
	void Awake() {}
	void Start() { addListeners(); }
	void OnDestroy() { removeListeners(); }
	void Update() {}
	
	[ContextMenu("Debug")]
	void d_debug() {
		// Only labels that currently use from are changed.
		for (int i = 0; i < lbls.Count; i++) { if (lbls[i].trueTypeFont == from) { lbls[i].trueTypeFont = to; } }
	}
}
