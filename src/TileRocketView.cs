/*
 * Each frame tints both the rocket and the tile sprite with the sky colour of the player's own
 * tile view controller, so the rocket follows changes to that colour.
 */
using UnityEngine;


public class TileRocketView : MonoBehaviour {
	public SpriteRenderer spr_rocket;
	public SpriteRenderer spr_tile;

	public TileRocketView() {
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
		Color _col = ViewController.Instance.tileView_self.color_sky;
		spr_rocket.color = _col;
		spr_tile.color = _col;
	}

	[ContextMenu("Debug")]
	void d_debug() {

	}
}
