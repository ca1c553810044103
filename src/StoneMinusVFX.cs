using UnityEngine;

/// <summary>
/// Holds references to a label and tween animation for the stone-minus effect; no behaviour is
/// attached in this class.
/// </summary>
public class StoneMinusVFX : MonoBehaviour {
	public UILabel lbl;
	public UITweenerAnimation anim;

	public StoneMinusVFX() {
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

	}
}
