/// <summary>
/// Shows one character choice as a round icon with a lock marker, a selection highlight and, for
/// locked characters that are on sale, a discount badge with a live countdown. Init must run first,
/// because it stores the character ID that Refresh and Update read. Refresh decides whether a sale
/// applies and keeps its SaleData in a field, and Update redraws the countdown from that field
/// every frame.
/// </summary>
public class MPComponent_Char_Btn : UnityEngine.MonoBehaviour
{
    public UITexture tex_icon;
    public GenericMenuViewBtn btn_click;

    [UnityEngine.SpaceAttribute(20f)]
    public UnityEngine.GameObject go_energyBubble;

    [UnityEngine.SpaceAttribute(5f)]
    public UnityEngine.GameObject go_lockBubble;

    public UnityEngine.GameObject go_sale;
    public UILabel lbl_sale;
    public UILabel lbl_saleTimeLimit;
    private SaleData sale;

    [UnityEngine.SpaceAttribute(20f)]
    public UnityEngine.GameObject go_selected;

    [UnityEngine.SpaceAttribute(20f)]
    public string s_cID;

    /// <summary>
    /// Wires the icon and click callback once; call Refresh afterwards to set the lock, sale and
    /// selection state.
    /// </summary>
    public void Init(string _cID, System.Action _a_selected)
    {
        s_cID = _cID;
        tex_icon.mainTexture = ResourceController.Instance.GetCharCircleIcon(_cID, string.Empty);
        tex_icon.MakePixelPerfect();
        btn_click.s_sfx = "mp_change_btn";
        btn_click.SetCallback(_a_selected);
    }

    public void Refresh(bool _selected)
    {
        go_lockBubble.SetActive(GameUtils.IsCharLocked(s_cID));
        go_selected.SetActive(_selected);
        // The sale badge only applies to locked characters; unlocked ones always hide it and clear
        // their countdown here.
        if (GameUtils.IsCharLocked(s_cID))
        {
            go_lockBubble.SetActive(true);
            sale = null;
            // The sale key is the character ID plus "_buy", so a character with ID "x" is looked
            // up as "x_buy".
            if (PriceController.Instance.IsOnSale(s_cID + "_buy"))
            {
                go_sale.SetActive(true);
                PriceData price = PriceController.Instance.GetCharUnlockPrice(s_cID);
                lbl_sale.text = string.Format("-{0}%", price.f_discount_off_percent);
                // Keeping the SaleData is what lets Update show the countdown; leaving it null
                // makes Update hide the label.
                sale = PriceController.Instance.GetSaleData(s_cID + "_buy");
            }
            else
            {
                go_sale.SetActive(false);
            }
        }
        else
        {
            go_lockBubble.SetActive(false);
            go_sale.SetActive(false);
            sale = null;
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
        if (sale == null)
        {
            Ixnonia.Utils.Enable(lbl_saleTimeLimit, false);
        }
        else
        {
            // Remaining time is the sale end time minus the controller's current time, both taken
            // as seconds.
            System.TimeSpan remaining = System.TimeSpan.FromSeconds(sale.d_endTime - TimeController.Instance.d_currentTime);
            // Picks a unit by size. For example, 90000 s is 25 h, which shows "1d". 7200 s shows
            // "2hr", and 1800 s has 0 hours, so it shows "30m".
            if (remaining.TotalHours > 24d)
            {
                Ixnonia.Utils.Enable(lbl_saleTimeLimit, true);
                lbl_saleTimeLimit.text = string.Format("{0}d", (int)remaining.TotalDays);
            }
            else if (remaining.Hours > 0)
            {
                Ixnonia.Utils.Enable(lbl_saleTimeLimit, true);
                lbl_saleTimeLimit.text = string.Format("{0}hr", remaining.Hours);
            }
            else
            {
                Ixnonia.Utils.Enable(lbl_saleTimeLimit, true);
                lbl_saleTimeLimit.text = string.Format("{0}m", remaining.Minutes);
            }
            // Checked every frame, so the badge disappears when the sale ends, without another
            // Refresh.
            Ixnonia.Utils.SetActive(go_sale, PriceController.Instance.IsOnSale(sale.ID));
        }
    }

    [UnityEngine.ContextMenu("Debug")]
    private void d_debug()
    {
    }
}
