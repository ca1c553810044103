using UnityEngine;

/// <summary>
/// References the selector animation, button colours and the tile it belongs to; no behaviour here.
/// </summary>
public class TileSelectorView : MonoBehaviour {
	public UITweenerAnimation anim;
	public UIButtonColors btn;

	public TileView tile;

	public TileSelectorView() { }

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
