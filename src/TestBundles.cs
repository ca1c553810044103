/*
 * Editor context menu items for triggering popups by hand. Each one forwards to
 * UIController.Instance, so that singleton has to exist in the scene when a menu item is used.
 */
using UnityEngine;

public class TestBundles : MonoBehaviour
{
	public void addListeners() {}
	public void removeListeners() {}
	void Awake() {}
	void Start() { addListeners(); }
	void OnDestroy() { removeListeners(); }
	void Update() {}
	
	[ContextMenu("recommend x5 item")]
	public void r5i() { UIController.Instance.r5i(); }
	
	[ContextMenu("recommend x2 item upgrade")]
	public void r2iu() { UIController.Instance.r2iu(); }
	
	[ContextMenu("recommend x2 item")]
	public void r2i() { UIController.Instance.r2i(); }
	
	[ContextMenu("recommend bundle 1")]
	public void rb1() { UIController.Instance.rb1(); }
	
	[ContextMenu("recommend bundle 2")]
	public void rb2() { UIController.Instance.rb2(); }
	
	[ContextMenu("recommend bundle 3")]
	public void rb3() { UIController.Instance.rb3(); }
	
	[ContextMenu("recommend headstart")]
	public void rh() { UIController.Instance.rh(); }
	
	[ContextMenu("recommend double gem")]
	public void rd() { UIController.Instance.rd(); }
	
	[ContextMenu("ask for rating")]
	public void rat() { UIController.Instance.NewAskForLikePopup(); }
}
