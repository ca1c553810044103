/*
 * Base indicator that attaches itself to a parent with a stacking offset. Its depth, index and
 * type setters do nothing here and are overridden in subclasses.
 */
using UnityEngine;

public class ItemDropIndicator : MonoBehaviour
{
    public UISprite spr;
    public Transform parent;
    public int tile;
    public int ID;

    public virtual void SetPosition(Transform _parent, int _index = 0)
    {
        Ixnonia.Utils.SetParentAndResetLocalTransform(_parent, base.transform, true, true);
        // Added after the utility call: 20 units up per index, so index 2 sits 40 units above
        // index 0.
        base.transform.localPosition += new Vector3(0, 20 * _index, 0);
    }

    public virtual void SetDepth(int _depth, int _index = 0)
    {
    }

    public virtual void SetIndex(string s_theme, int _index)
    {

    }

    public virtual void SetType(string s_theme, IndicatorType _type)
    {

    }

    #region DATA
    #endregion

    public void addListeners()
    {
    }

    public void removeListeners()
    {
    }

    // Use this for initialization
    void Awake()
    {
    }

    private void Start()
    {
        addListeners();
    }

    private void OnDestroy()
    {
        removeListeners();
    }

    // Update is called once per frame
    void Update()
    {

    }

    [ContextMenu("Debug")]
    void d_debug()
    {

    }
}
