/*
 * Declares shared enums for game modes, game state, ads, cross promotion, purchases, currency,
 * servers and multiplayer. Members without an explicit value count up by one from the member
 * before them, starting at zero. Aliases such as Play, Career, Rank and Solo reuse another
 * member's number, so they compare equal to it and cannot be told apart once stored as numbers.
 */
using UnityEngine;

/// <summary>
/// Enum values are stored as their numbers, so inserting or reordering members changes what already
/// saved values mean.
/// </summary>
[System.Serializable]
public enum GameMode
{
	Normal,
	TimeAttack,
	Survival,
	// older names of the single-player game, as the environment and the merge effects still call it
	Play = Normal,
	Career = Normal,
	Classic,
}

[System.Serializable]
public enum CreateType {
    Normal,
    Pass,
	Skill,
}

[System.Serializable]
public enum GameState
{
	Init,
	Start,
	Playing,
	Paused,
	AskForContinue,
	GameOver,
	GameOver_MP,
}

public enum OrientationType {
    Portrait,
    Landspace,
}

public enum AppType
{
    Free,
    Paid,
}

public enum IronSourceBannerSize
{
    BANNER = 1,
    LARGE_BANNER = 2,
    RECTANGLE_BANNER = 3,
    /// <summary>
    /// Keeps the value 4 defined, but any code that uses this member gets an obsolete warning from
    /// the compiler.
    /// </summary>
    [System.ObsoleteAttribute]
    TABLET_BANNER = 4,
    SMART_BANNER = 5
}
public enum IronSourceBannerPosition
{
    TOP = 1,
    BOTTOM = 2
}

public enum AudioType
{
    BGM,
    SFX,
}

public enum ADType {

    Interstitial, 
    Video,       
    IncentivizedAd,
    Banner,
    None,
}

public enum AdNetworkType {
    None,
    GoogleAdmob,
    Heyzap,
    Chartboost,
    Vungle,
    Mobfox,
    Ironsource,
    Mintegral,
    Default, 
}


public enum CrossPromotionCategoryType {
    Feature , 
    Games ,  
    None,
}

public enum CrossPromotionViewBtnType {
    ToggleCP , 
    PreviousPage , 
    NextPage , 
    QuitApp,
    StayApp,
}

public enum CrossPromotionViewState {
	Disable,
	SmallCP,
	FullScreenCP,
	HideCP,
	HideToShowCP,
}

public enum CPType {
    Icon_Bar,
    Icon_Panel,
    Banner_Panel_FullScreen,
    Banner_Panel_Horizontal,
    Bubble,
}

public enum CPPanelType {
	FullScreenBanner,
	Icons_HorizontalBanner,
}

public enum CPBadgeType {
    None,
    New,
    Hot,
}

public enum IAPItemType {
    Consumable,
    NonConsumable,
}

public enum CurrencyType {
    Coin , 
    PCoin,
    Item, 
}

public enum IndicatorType {
    Stone , 
    Bomb,
    Blackhole,
    Flask_A,
    Flask_B,
    Flask_C,
}

public enum ServerType {
    Normal,
    Lobby,
    Room,
}

/// <summary>
/// Backed by a byte with fixed numbers, so each value fits in one byte and keeps its number if
/// members are reordered.
/// </summary>
public enum MatchmakingMode : byte {
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2,
}

[System.Serializable]
public enum MPType {
    Public, 
    Join, 
    Host, 
    // the public match is the ranked one, and the one that spends energy
    Rank = Public,
    Solo = Public,
}

public enum MoveDirection {
    UP, 
    DOWN, 
    LEFT, 
    RIGHT, 
}
