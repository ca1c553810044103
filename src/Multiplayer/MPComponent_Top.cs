using UnityEngine;

/// <summary>
/// The top bar of the multiplayer screens: gems and MP coins. A count waits while a gem or coin
/// trail flies to it (f_nonGemAutoUpdateInterval, set by UIController).
/// </summary>
public class MPComponent_Top : GenericMenuViewComponent
{
    public UILabel lbl_coin;
    public UILabel lbl_mpCoin;
    public float f_nonGemAutoUpdateInterval;

    protected override void OnBeginShow()
    {
        base.OnBeginShow();
        f_nonGemAutoUpdateInterval = 0;
        Refresh();
    }

    void Refresh()
    {
        if (lbl_coin != null) lbl_coin.text = PlayerData.Instance.i_coins.ToString();
        if (lbl_mpCoin != null) lbl_mpCoin.text = PlayerData.Instance.i_mpCoins.ToString();
    }

    public override void Update()
    {
        base.Update();
        if (!isShowing) return;

        if (f_nonGemAutoUpdateInterval > 0)
        {
            f_nonGemAutoUpdateInterval -= Time.deltaTime;
            return;
        }
        Refresh();
    }
}
