/*
 * Keeps a button's collider and sprite and the cost and free labels beside it, and turns the
 * button's input on or off through that collider. An Inspector command fills the label references;
 * the listener hooks run from Start and OnDestroy but are empty.
 */
using UnityEngine;

public class DebugTestUIPowerBtn : MonoBehaviour
{
    public GenericMenuViewBtn btn;
    public Collider col;
    public UISprite spr;

    public GameObject go_cost;
    public UILabel lbl_cost;

    public GameObject go_free;
    public UILabel lbl_free;

    public void Active(bool _b)
    {
        // Passing false disables the collider, so the button takes no hits until Active(true) is
        // called.
        col.enabled = _b;
    }

    #region MonoBehaviour	
    private void Awake()
    {
        // Replaces any collider set in the Inspector with the one on btn, so btn must be assigned
        // or Awake throws.
        col = btn.GetComponent<Collider>();
    }

    void Start()
    {
        addListeners();
    }

    void OnDestroy()
    {
        removeListeners();
    }

    void Update()
    {

    }
    #endregion

    #region Private 
    [ContextMenu("Find")]
    void d_debug()
    {
        // Looks up siblings by name under the parent; if "cost (1)", "free" or the nested path
        // "free/lbl_free_count" is missing, Find returns null and the chained call throws.
        go_cost = transform.parent.Find("cost (1)").gameObject;
        lbl_cost = go_cost.GetComponentInChildren<UILabel>();

        go_free = transform.parent.Find("free").gameObject;
        lbl_free = transform.parent.Find("free/lbl_free_count").GetComponent<UILabel>();
    }
    #endregion

    #region Event
    public void addListeners()
    {
    }

    public void removeListeners()
    {
    }
    #endregion
}
