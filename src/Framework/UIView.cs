// Names of the views the UI controller stacks; compared with the scene's view and component names as strings.
public enum UIView
{
	none,
	Start, Game, Game_mp, GameOver, Result,
	Theme, Theme_Loading_Game, IAP, Settings, Settings_Language, Gallery, Gallery_Info, Achievement,
	Popup, Popup_Gem, Popup_MP, Popup_Bundle, Popup_Rating, Popup_Comment,
	UFO_Gem, UFO_IAP, Daily_Reward, Wheel, Headstart_DC, Headstart_Upgrade,
	Connecting, Logging_In, Webview, CP_Quit,
	CM_Achi_Score, CM_Achi_Building, CM_BuyBuilding, CM_About, CM_StopCollectingDialog,
	MP_Top, MP_Main, MP_Char, MP_Skin, MP_Lobby, MP_Join, MP_Search, MP_Start,
	MP_Result, MP_Result_Place, MP_Result_Char, MP_Result_Lvl, MP_WinBonus,
	Surv_Result, Surv_Char, Screen_Main,
}

// Buttons routed through the controller's onClicked.
public enum UIBtn
{
	Back,
}
