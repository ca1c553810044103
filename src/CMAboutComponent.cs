/*
 * Shows the About menu panel, whose buttons open external policy pages or switch to other views
 * through UIController. Each time the view begins showing, OnBeginShow picks one of two layouts
 * from the two GDPR checks and registers every button callback again. The close button and Escape
 * both remove this view and return to Settings; Stop Collecting opens its dialog instead. Escape
 * is ignored until a coroutine started in Start sets isUIControllerLoaded. It is then handled at
 * most once per showing, because LateUpdate clears flag after acting and only OnBeginShow sets it
 * again.
 */
using UnityEngine;
using System.ComponentModel;
using System.Collections;

public class CMAboutComponent : GenericMenuViewComponent
{
    public GenericMenuViewBtn btn_TeamService;
    public GenericMenuViewBtn btn_PrivacyPolicy;
    public GenericMenuViewBtn btn_ADChoices;
    public GenericMenuViewBtn btn_DeleteData;
    public GenericMenuViewBtn btn_StopCollecting;
    public GenericMenuViewBtn btn_close;
    public UISprite spr_back;

    public GameObject go_DeleteData;
    public GameObject go_StopCollecting;
    public GameObject go_parent;

    /// <summary>
    /// Stays false until WaitForUIController finishes, 0.3 seconds plus one end of frame after
    /// Start; until then LateUpdate ignores all input.
    /// </summary>
    public bool isUIControllerLoaded = false;

    private string url_TeamService = "https://www.publisher.example/protocol/site/tos.html";
    private string url_PrivacyPolicy = "https://www.publisher.example/protocol/site/privacy.html";
    private string url_ADChoices = "http://www.publisher.example/protocol/site/ad-choice.html";
    private string url_DeleteData = "http://www.publisher.example/en-us/opt-out/index.html";

    /// <summary>
    /// Set to true by each OnBeginShow and cleared by LateUpdate after it handles Escape, so a held
    /// or repeated Escape acts only once per showing.
    /// </summary>
    public bool flag;

    protected override void OnBeginShow()
    {
        base.OnBeginShow();

        bool GDPR_country = CMPGDPRUtils.Instance.checkIsGDPREnforcedCountry();
        bool GDPR_Ad = CMPGDPRUtils.Instance.checkIfGDPRAgreedAdStayInformed();

        // The Delete Data and Stop Collecting rows show only when both checks are true. With them,
        // the background is 170 px taller (610 against 440) and 80 px lower (y 150 against 230),
        // and the panel sits 70 px higher (y -450 against -520).
        if (GDPR_country && GDPR_Ad)
        {
            go_DeleteData.SetActive(true);
            go_StopCollecting.SetActive(true);
            transform.localPosition = new Vector3(150, -450, 0);
            spr_back.transform.localPosition = new Vector3(0, 150, 0);
            spr_back.height = 610;
            spr_back.width = 540;
        }
        else
        {
            go_DeleteData.SetActive(false);
            go_StopCollecting.SetActive(false);
            spr_back.transform.localPosition = new Vector3(0, 230, 0);
            spr_back.height = 440;
            spr_back.width = 540;
            transform.localPosition = new Vector3(150, -520, 0);
        }

        // These callbacks are registered again on every show, not once in Start.
        btn_TeamService.SetCallback(() =>
        {
            OpenUrl(url_TeamService);
        });

        btn_PrivacyPolicy.SetCallback(() =>
        {
            OpenUrl(url_PrivacyPolicy);
        });

        btn_ADChoices.SetCallback(() =>
        {
            OpenUrl(url_ADChoices);
        });

        //GDPR
        btn_DeleteData.SetCallback(() =>
        {
            OpenUrl(url_DeleteData);
        });

        // Stop Collecting replaces this view with its dialog rather than opening a page.
        btn_StopCollecting.SetCallback(() =>
        {
            AudioSet.playGenericSFX();
            UIController.Instance.RemoveAllViews(UIView.CM_About);
            UIController.Instance.AddViewOnTop(UIView.CM_StopCollectingDialog);
        });

        btn_close.SetCallback(() =>
        {
            AudioSet.playGenericSFX();
            UIController.Instance.RemoveAllViews(UIView.CM_About);
            UIController.Instance.AddViewOnTop(UIView.Settings);
        });

        flag = true;
    }

    /// <summary>
    /// Plays the generic click sound, then hands the URL to Application.OpenURL.
    /// </summary>
    private void OpenUrl(string url)
    {
        try
        {
            AudioSet.playGenericSFX();
            Application.OpenURL(url);
        }
        catch (Win32Exception e)
        {
            e.HelpLink = string.Empty;
        }
    }

    public override void Start()
    {
        base.Start();
        StartCoroutine("WaitForUIController");
    }

    IEnumerator WaitForUIController()
    {
        yield return new WaitForSeconds(0.3f);
        yield return new WaitForEndOfFrame();
        isUIControllerLoaded = true;
    }

    void LateUpdate()
    {
        if (!isUIControllerLoaded)
            return;

        if (Input.GetKeyDown(KeyCode.Escape) && flag)
        {
            UIController.Instance.RemoveAllViews(UIView.CM_About);
            // This view is removed either way; Settings is added back only when the check returns
            // true.
            if (UIController.GetInstance().checkSettingsCondationsBeforeEscape())
            {
                UIController.Instance.AddViewOnTop(UIView.Settings);
            }
            flag = false;
        }
    }
}
