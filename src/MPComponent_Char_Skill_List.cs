public class MPComponent_Char_Skill_List : UnityEngine.MonoBehaviour
{
    public UIGrid grid;

    private CharData m_char;

    public System.Collections.Generic.List<MPComponent_Char_Skill_Item> l_items = new System.Collections.Generic.List<MPComponent_Char_Skill_Item>();

    public System.Collections.Generic.List<string> l_demo_ytID = new System.Collections.Generic.List<string>();

    public void Init(string _cID, System.Action<int> _clickedInfo, System.Action<int> _hideInfo, System.Action<int> _clickedDemo)
    {
        m_char = PlayerData.Instance.GetCharData(_cID);
        if (m_char == null)
        {
            m_char = new CharData { i_lvl = 1, ID = _cID };
        }
        for (int i = 0; i < l_items.Count; i++)
        {
            // A per-iteration copy, so each lambda captures its own row index instead of the final
            // loop value.
            int _index = i;
            l_items[_index].gameObject.SetActive(true);
            l_items[_index].Init(m_char.i_lvl,
                () => _clickedInfo(_index),
                () => _hideInfo(_index),
                () => _clickedDemo(_index));
            // Demo buttons start hidden by turning off their parent object.
            l_items[_index].btn_demo.transform.parent.gameObject.SetActive(false);
        }
    }

    public void ShowInfo(int _i)
    {
        l_items[_i].ShowDetails(m_char.i_lvl);
        for (int i = 0; i < l_items.Count; i++)
        {
            if (_i != i)
            {
                l_items[i].Hide();
            }
        }
    }

    public void HideInfo(int _i)
    {
        // The other rows reappear only after the closing sequence finishes, not immediately.
        l_items[_i].HideDetails(() =>
        {
            for (int i = 0; i < l_items.Count; i++)
            {
                if (_i != i)
                {
                    l_items[i].Show();
                }
            }
        });
    }

    public void ShowDemo(int _i)
    {
        if (!string.IsNullOrEmpty(ResourceController.Instance.GetYTID(m_char.ID, _i)))
        {
            AnalyticsController.LogEvent(string.Format("mp_watch_demo_{0}_{1}", m_char.ID, _i));
            UIController_MP.Instance.Char_SkillPreview(ResourceController.Instance.GetYTID(m_char.ID, _i));
        }
    }

    public void addListeners()
    {
    }

    public void removeListeners()
    {
    }

    private void Awake()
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

    private void Update()
    {
    }

    [UnityEngine.ContextMenu("Debug")]
    private void d_debug()
    {
    }
}
