/*
 * Each frame, while a target is assigned, moves the parent transform to the target's world
 * position so the attached particle effect follows it; once the target is null, the parent stays
 * where it was last placed.
 */
using UnityEngine;

public class StoneReduceVFX : MonoBehaviour {
	public Transform tran_parent;
	public Transform tran_target;
	public ParticleSystem ps;

	public StoneReduceVFX() {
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
		if (tran_target != null) {
			tran_parent.position = tran_target.position;
		}
	}

	[ContextMenu("Debug")]
	void d_debug() {

	}
}
