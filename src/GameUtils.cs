/*
 * Static helpers for a four-player tile-merging board game. Store bundles are offered based on IAP
 * receipt state plus PlayerData flags. MakePurchase checks IsAffordable, then either deducts coin
 * balances and saves, or hands IAP prices to the MakeIAPPurchase coroutine, reporting results
 * through the caller's callbacks. Board cells are packed as x * 5 + y, and a tile's integer level
 * encodes its kind (positive building, zero empty, -99 bomb, -98 diamond, other negatives stone),
 * which GetTileType decodes for IsMergeable. Players and bombs map to four seats by modulo 4
 * arithmetic, while the remaining methods map IDs, rewards and skills to sprite names, label text
 * and score report keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;
using Photon;
using System;

public class GameUtils
{
    public void addListeners()
    {

    }

    public void removeListeners()
    {

    }

    void Awake()
    {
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

    /// <summary>
    /// Offers a store bundle only if the IAP controller knows the product and it has no receipt
    /// yet. After that, the IDs listed below can be hidden by ownership flags in PlayerData, and
    /// any other known product without a receipt is shown.
    /// </summary>
    public static bool CanShowBundle(string _ID)
    {
        // Checked first so that getStoreKitProductByID below is only called for a product the
        // controller has.
        if (!IAPController.GetInstance().hasStoreKitProductByID(_ID))
            return false;
        if (IAPController.GetInstance().getStoreKitProductByID(_ID).hasReceipt)
            return false;
        if (_ID == "headstartBuilding")
        {
            if (PlayerData.Instance.b_headstartBuilding)
                return false;
        }
        else if (_ID == "doubleGem")
        {
            if (PlayerData.Instance.b_doubleGem)
                return false;
        }
        else if (_ID == "freeItemTwoTimes")
        {
            // The two-times and five-times offers hide each other: owning either one removes both.
            if (PlayerData.Instance.b_freeItemTwoTimes || PlayerData.Instance.b_freeItemFiveTimes)
                return false;
        }
        else if (_ID == "freeItemFiveTimes")
        {
            if (PlayerData.Instance.b_freeItemTwoTimes || PlayerData.Instance.b_freeItemFiveTimes)
                return false;
        }
        else if (_ID == "freeItemTwoTimesUpgrade") //only for existing user
        {
            // Unlike the other branches, this one returns directly: the upgrade shows only to
            // players who own the two-times item but not the five-times one.
            if (PlayerData.Instance.b_freeItemTwoTimes && !PlayerData.Instance.b_freeItemFiveTimes)
                return true;
            return false;
        }
        else if (_ID == "bundle1")
        {
            // Hidden once bundle2 or bundle3 is owned, or once tripleDaily, headstartBuilding and
            // doubleGem are all owned individually.
            if (PlayerData.Instance.b_bundle2 || PlayerData.Instance.b_bundle3 || 
                (PlayerData.Instance.b_tripleDaily && PlayerData.Instance.b_headstartBuilding && PlayerData.Instance.b_doubleGem))
                return false;
        }
        else if (_ID == "bundle2")
        {
            if (PlayerData.Instance.b_bundle3 ||
                (PlayerData.Instance.b_bundle1 && PlayerData.Instance.b_freeItemFiveTimes))
                return false;
        }
        else if (_ID == "bundle3")
        {
            if (PlayerData.Instance.b_allTheme && PlayerData.Instance.b_bundle1 && PlayerData.Instance.b_freeItemFiveTimes)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Turns a dotted version into one integer by giving each part two decimal digits per remaining
    /// position. For "1.2.3", 1 becomes 1000000, 2 becomes 20000 and 3 becomes 300, for a total of
    /// 1020300. The scale depends on the part count, so results are comparable only for versions
    /// with the same number of parts: "1.2" gives 10200. Parts of 100 or more spill into the next
    /// slot.
    /// </summary>
    public static int VersionNumber(string _v)
    {
        int _result = 0;
        string[] _splits = _v.Split('.');
        for (int i = 0; i < _splits.Length; i++)
        {
            int _t = 0;
            string _s = _splits[i];
            // Part i gets (count - i) pairs of zeros, so the first part is scaled the most.
            for (int j = 0; j < _splits.Length - i; j++)
            {
                _s += "00";
            }
            // A non-numeric part, or one too large for Int32 after padding, fails to parse and
            // adds 0.
            Int32.TryParse(_s, out _t);
            _result += _t;
        }
        return _result;
    }

    /// <summary>
    /// Checks the version.
    /// </summary>
    /// <returns><c>true</c>, if version is equal or higher, <c>false</c> otherwise.</returns>
    /// <param name="_v">App Version</param>
    /// <param name="_and">Android min version</param>
    /// <param name="_ios">iOS min version</param>
    public static bool CheckVersion(string _v, string _and, string _ios)
    {
        // Android compares against _and; every other platform, the editor included, uses _ios.
        if (Application.platform == RuntimePlatform.Android)
        {
            return VersionNumber(_v) >= VersionNumber(_and);
        }
        else
        {
            return VersionNumber(_v) >= VersionNumber(_ios);
        }
    }

    /// <summary>
    /// 通用成就命名规则
    /// </summary>
    /// <returns>The sprite base name.</returns>
    public static string AchSpriteName(string _id)
    {
        // a_s1 to a_s14 map to Achievement_Lvl3 to Achievement_Lvl16, an offset of two; the
        // remaining cases map to named achievements.
        switch (_id)
        {
            case "a_s1":
                return "Achievement_Lvl3";
            case "a_s2":
                return "Achievement_Lvl4";
            case "a_s3":
                return "Achievement_Lvl5";
            case "a_s4":
                return "Achievement_Lvl6";
            case "a_s5":
                return "Achievement_Lvl7";
            case "a_s6":
                return "Achievement_Lvl8";
            case "a_s7":
                return "Achievement_Lvl9";
            case "a_s8":
                return "Achievement_Lvl10";
            case "a_s9":
                return "Achievement_Lvl11";
            case "a_s10":
                return "Achievement_Lvl12";
            case "a_s11":
                return "Achievement_Lvl13";
            case "a_s12":
                return "Achievement_Lvl14";
            case "a_s13":
                return "Achievement_Lvl15";
            case "a_s14":
                return "Achievement_Lvl16";
            case "a_s15":
                return "Achievement_UFO";
            case "a_s16":
                return "Achievement_continue";
            case "a_s17":
                return "Achievement_useitems";
            case "a1":
                return "Achievement_wingame";
            case "a2":
                return "Achievement_finishgame";
            case "a3":
                return "Achievement_refill";
            case "a4":
                return "Achievement_double";
            case "a5":
                return "Achievement_10ads";
            case "a6":
                return "Achievement_100ads";
            case "a7":
                return "Achievement_1000ads";
        }
        // Unmatched IDs get this fallback, which is spelled with a lowercase "lvl", unlike the
        // a_s1 result.
        return "Achievement_lvl3";
    }

    public static string DefaultSkin(string _cid)
    {
        // Every 'c' in the ID becomes 's' and "_1" is appended, so "c2" gives "s2_1"; a null ID
        // throws.
        return _cid.Replace('c', 's') + "_1";
    }

    /// <summary>
    /// Bomb IDs cycle through the four seats, so bomb 6 belongs to index 2 and bomb 8 to index 0.
    /// The index is reduced the same way, so an index of 4 also matches 0.
    /// </summary>
    public static bool BombBelongsTo(int _bid, int _index)//_index is the index of the player, 0,1,2,3
    {
        return _bid % 4 == _index % 4;
    }

    /// <summary>
    /// Players not found in the multiplayer controller own no bombs; otherwise ownership uses the
    /// player's stored i_index.
    /// </summary>
    public static bool BombBelongsTo(int _bid, string _uid)
    {
        if (!GameController.Instance.gc_multiplayer.HasPlayerByID(_uid))
            return false;

        return BombBelongsTo(_bid, GameController.Instance.gc_multiplayer.GetPlayerByID(_uid).i_index);
    }

    /// <summary>
    /// Maps a bomb ID to a 1-based seat from 1 to 4, with multiples of 4 going to 4: 8 gives 4 and
    /// 6 gives 2. This range matches the 1-based input of PlayerIndexToColor.
    /// </summary>
    public static int Bomb2Index(int _bid)
    {
        return _bid % 4 == 0 ? 4 : _bid % 4;
    }

    /// <summary>
    /// Both labels are cleared first, so a reused widget keeps no text from a previous reward. Item
    /// rewards fill _lbl with a localized name, and gem rewards fill _lbl_always_shown with an
    /// amount; _spr must be non-null.
    /// </summary>
    public static void SetWidgetByUFOReward(UISprite _spr, UILabel _lbl, UFOReward _type, UILabel _lbl_always_shown, string _theme)
    {
        if (_lbl != null)
            _lbl.text = string.Empty;

        if (_lbl_always_shown != null)
            _lbl_always_shown.text = string.Empty;

        switch (_type)
        {
            case UFOReward.Remove:
                // The RU and FR themes use the icon_item_ sprite set; every other theme uses the
                // plain icon set.
                _spr.spriteName = _theme == "RU" || _theme == "FR" ? "icon_item_remove" : "icon_remove";
                if (_lbl != null)
                    _lbl.text = Localization.Get("remove");
                break;
            case UFOReward.Renew:
                // Renew uses the removeminors sprites for FR and all other themes, and has its own
                // sprite only for RU.
                if (_theme == "RU")
                {
                    _spr.spriteName = "icon_item_renew";
                }
                else if (_theme == "FR")
                {
                    _spr.spriteName = "icon_item_removeminors";
                }
                else
                {
                    _spr.spriteName = "icon_removeminors";
                }
                if (_lbl != null)
                    _lbl.text = Localization.Get("renew");
                break;
            case UFOReward.Rewind:
                _spr.spriteName = _theme == "RU" || _theme == "FR" ? "icon_item_rewind" : "icon_rewind";
                if (_lbl != null)
                    _lbl.text = Localization.Get("rewind");
                break;
            case UFOReward.Shuffle:
                _spr.spriteName = _theme == "RU" || _theme == "FR" ? "icon_item_shuffle" : "icon_shuffle";
                if (_lbl != null)
                    _lbl.text = Localization.Get("shuffle");
                break;
            case UFOReward.Upgrade:
                _spr.spriteName = _theme == "RU" || _theme == "FR" ? "icon_item_upgrade" : "icon_upgrade";
                if (_lbl != null)
                    _lbl.text = Localization.Get("upgrade");
                break;
            case UFOReward.Swap:
                _spr.spriteName = _theme == "RU" || _theme == "FR" ? "icon_item_swap" : "icon_swap";
                if (_lbl != null)
                    _lbl.text = Localization.Get("swap");
                break;
            case UFOReward.gem_30:
                // Only currency and double-gem rewards reset the sprite color to white; item
                // rewards keep the sprite's current color.
                _spr.spriteName = "currency";
                _spr.color = Color.white;
                if (_lbl_always_shown != null)
                    _lbl_always_shown.text = "30";
                break;
            case UFOReward.gem_40:
                _spr.spriteName = "currency";
                _spr.color = Color.white;
                if (_lbl_always_shown != null)
                    _lbl_always_shown.text = "40";
                break;
            case UFOReward.gem_50:
                _spr.spriteName = "currency";
                _spr.color = Color.white;
                if (_lbl_always_shown != null)
                    _lbl_always_shown.text = "50";
                break;
            case UFOReward.gem_1000:
                _spr.spriteName = "currency";
                _spr.color = Color.white;
                if (_lbl_always_shown != null)
                    _lbl_always_shown.text = "1000";
                break;
            case UFOReward.gem_1500:
                _spr.spriteName = "currency";
                _spr.color = Color.white;
                if (_lbl_always_shown != null)
                    _lbl_always_shown.text = "1500";
                break;
            case UFOReward.gem_2000:
                _spr.spriteName = "currency";
                _spr.color = Color.white;
                if (_lbl_always_shown != null)
                    _lbl_always_shown.text = "2000";
                break;
            case UFOReward.gem2_3m:
                _spr.spriteName = "icon_doubleGem";
                _spr.color = Color.white;
                if (_lbl_always_shown != null)
                    _lbl_always_shown.text = string.Format("{0} " + Localization.Get("minutes"), 3);
                break;
            case UFOReward.gem2_10m:
                _spr.spriteName = "icon_doubleGem";
                _spr.color = Color.white;
                if (_lbl_always_shown != null)
                    _lbl_always_shown.text = string.Format("{0} " + Localization.Get("minutes"), 10);
                break;
            case UFOReward.gem2_30m:
                _spr.spriteName = "icon_doubleGem";
                _spr.color = Color.white;
                if (_lbl_always_shown != null)
                    _lbl_always_shown.text = string.Format("{0} " + Localization.Get("minutes"), 30);
                break;
            default:
                // Unlisted reward types show the rewind icon with the enum name as text.
                _spr.spriteName = "icon_rewind";
                if (_lbl != null)
                    _lbl.text = _type.ToString();
                break;
        }

        // Resizes the sprite to the native size of the newly chosen sprite.
        _spr.MakePixelPerfect();
    }

    /// <summary>
    /// Only the four listed skills change the sprite; any other ID keeps the current sprite, which
    /// is still resized.
    /// </summary>
    public static void SetWidgetBySkill(UISprite _spr, string _ID)
    {
        if (_ID == Skill.wolverine)
        {
            _spr.spriteName = "ingame_icon_char_3";
        }
        else if (_ID == Skill.flash)
        {
            _spr.spriteName = "ingame_icon_char_2";
        }
        else if (_ID == Skill.catwoman)
        {
            _spr.spriteName = "ingame_icon_char_4";
        }
        else if (_ID == Skill.joker)
        {
            _spr.spriteName = "ingame_icon_char_1";
        }
        _spr.MakePixelPerfect();
    }

    public static Vector2 Int2Tile(int _i)
    {
        // Boards are packed five cells per x: index 13 gives (2, 3), and Tile2Int(2, 3) gives back
        // 13.
        return new Vector2(_i / 5, _i % 5);
    }

    public static int Tile2Int(int _x, int _y)
    {
        return _x * 5 + _y;
    }

    /// <summary>
    /// Where (x, y) goes when the whole board turns a quarter (clockwise, or the other way with
    /// _reverse): _final is the new cell and _first the corner of a two-leg path (along x, then y).
    /// Returns the longest such path, 2 * (size - 1), so every tile ends within the same time.
    /// </summary>
    public static int RotateBoard(int _size, int _x, int _y, ref Vector2 _first, ref Vector2 _final, bool _reverse)
    {
        // Example on a board of size 5, turning clockwise: (0, 1) ends at (1, 4) with corner (1,
        // 1). With _reverse, (0, 1) ends at (3, 0). A size of 5 returns 8.
        _final = _reverse ? new Vector2(_size - 1 - _y, _x) : new Vector2(_y, _size - 1 - _x);
        _first = new Vector2(_final.x, _y);
        return 2 * (_size - 1);
    }

    public static Color PlayerIndexToColor(int _i)
    {
        // Takes a 1-based index: player 1 uses the first color, and 0 or an index past the end of
        // the list throws.
        return GameSettings.Instance.l_playerColors[_i - 1];
    }

    /// <summary>
    /// Ranks 1 to 4 get text for bonuses A to D, while other ranks fall out of the inner switch and
    /// return empty. Bonus E gives "x2" for any rank.
    /// </summary>
    public static string BonusText(int _rank, EliminationBonus _bonus)
    {
        switch (_bonus)
        {
            case EliminationBonus.A:
                switch (_rank)
                {
                    case 1:
                        return "+ 20%";
                    case 2:
                        return "+ 10%";
                    case 3:
                        return "+ 5%";
                    case 4:
                        return "+ 0%";
                }
                break;
            case EliminationBonus.B:
                switch (_rank)
                {
                    case 1:
                        return "+ 0%";
                    case 2:
                        return "- 5%";
                    case 3:
                        return "- 10%";
                    case 4:
                        return "- 20%";
                }
                break;
            case EliminationBonus.C:
                switch (_rank)
                {
                    case 1:
                        return "+ 10%";
                    case 2:
                        return "+ 5%";
                    case 3:
                        return "- 5%";
                    case 4:
                        return "- 10%";
                }
                break;
            case EliminationBonus.D:
                switch (_rank)
                {
                    case 1:
                        return "Block 0s";
                    case 2:
                        return "Block 2s";
                    case 3:
                        return "Block 3s";
                    case 4:
                        return "Block 5s";
                }
                break;
            case EliminationBonus.E:
                return "x2";
        }
        return string.Empty;
    }

    public static TileType GetTileType(int level)
    {
        // -99 and -98 are tested before the final branch, so every other negative level is treated
        // as stone.
        if (level > 0) return TileType.Building;
        else if (level == 0) return TileType.Empty;
        else if (level == -99) return TileType.Bomb;
        else if (level == -98) return TileType.Diamond;
        else return TileType.Stone;
    }

    public static int TileTypeStoneToLvl(int _level)
    {
        // Negates the level, so stone level -3 becomes 3.
        return -_level;
    }

    public static int TileTypeSpToLvl(TileType _type)
    {
        switch (_type)
        {
            case TileType.Diamond:
                return -98;
            case TileType.Bomb:
                return -99;
            default:
                // Types other than diamond and bomb are logged and give 0, which GetTileType reads
                // as empty.
                Debug.LogError("cannot convert tile type to level: " + _type);
                return 0;
        }
    }

    public static bool IsMergeable(Tile _tile_last, Tile _tile)
    {
        // Bombs and diamonds on either side never merge. A diamond as _tile passes these two
        // checks but matches no branch below and ends at false.
        if (GetTileType(_tile_last.level) == TileType.Diamond || GetTileType(_tile.level) == TileType.Bomb)
            return false;
        if (GetTileType(_tile_last.level) == TileType.Bomb || GetTileType(_tile.level) == TileType.Bomb)
            return false;
        // Buildings merge at equal levels, or when both are at or above i_levels and their sum
        // stays within 255. Buildings never merge with stones or empty tiles.
        if (GetTileType(_tile_last.level) == TileType.Building && GetTileType(_tile.level) == TileType.Building)
            return (_tile.level == _tile_last.level || (_tile.level >= GameSettings.Instance.i_levels && _tile_last.level >= GameSettings.Instance.i_levels && _tile.level + _tile_last.level <= 255));
        // Any two stones merge, regardless of their levels.
        if (GetTileType(_tile_last.level) == TileType.Stone && GetTileType(_tile.level) == TileType.Stone)
            return true;

        return false;
    }

    public static int GetRelativeIndex(int _playerIndex, int _otherIndex)
    {
        // Gives the seat distance from the player, wrapped into 0 to 3: player 3 and other 1 give
        // -2 + 4 = 2.
        int _result = _otherIndex - _playerIndex;
        if (_result < 0)
        {
            _result += 4;
        }
        return _result;
    }

    public static int GetIndexFromRelative(int _playerIndex, int _rIndex)
    {
        // Wraps only above 4, so it suits 1-based seats: player 3 with offset 2 gives 5, which
        // wraps to 1.
        int _r = _playerIndex + _rIndex;
        if (_r > 4)
        {
            _r -= 4;
        }
        return _r;
    }

    public static int cID2Index(string _s)
    {
        // wolverine, flash, catwoman and joker map to 0 to 3; unknown IDs also give 0.
        if (_s == Chars.wolverine)
        {
            return 0;
        }
        else if (_s == Chars.flash)
        {
            return 1;
        }
        else if (_s == Chars.catwoman)
        {
            return 2;
        }
        else if (_s == Chars.joker)
        {
            return 3;
        }
        else
        {
            return 0;
        }
    }

    public static string Index2CID(int _i)
    {
        // C# keeps the sign in %, so a negative input stays negative and reaches the last branch:
        // -1 gives wolverine, while 5 gives flash.
        _i = _i % 4;
        if (_i == 0)
        {
            return Chars.wolverine;
        }
        else if (_i == 1)
        {
            return Chars.flash;
        }
        else if (_i == 2)
        {
            return Chars.catwoman;
        }
        else if (_i == 3)
        {
            return Chars.joker;
        }
        else
        {
            return Chars.wolverine;
        }
    }

    public static string GameID(string _bundleID)
    {
        // Takes the last dot-separated segment, so "a.b.game" gives "game"; a string without dots
        // is returned whole.
        string[] _splits = _bundleID.Split('.');
        return _splits[_splits.Length - 1];
    }

    public static string GameID()
    {
        return GameUtils.GameID(PlatformSettings.currentPlatform.bundleID);
    }
    public static bool IsCharLocked(string _cID)
    {
        // A character is locked if the player has not unlocked it or the current game ID locks it.
        // IsCharOwned below checks only PlayerData, so a character can be owned yet still locked
        // here.
        return PlayerData.Instance.IsCharLocked(_cID) || GameSettings.Instance.IsCharLockedByGameID(_cID, GameUtils.GameID(PlatformSettings.currentPlatform.bundleID));
    }

    public static bool IsCharOwned(string _cID)
    {
        return !PlayerData.Instance.IsCharLocked(_cID);
    }

    /// <returns><c>true</c>, if affordable, <c>false</c> otherwise.</returns>
    /// <param name="_price">Price.</param>
    public static bool IsAffordable(PriceData _price)
    {
        // Free, AD and IAP prices always count as affordable. Complex needs both coin balances,
        // and unknown types are not affordable.
        if (_price.type == PriceType.Free)
            return true;
        else if (_price.type == PriceType.Coin)
            return PlayerData.Instance.i_coins >= _price.i_coin;
        else if (_price.type == PriceType.Complex)
            return PlayerData.Instance.i_coins >= _price.i_coin && PlayerData.Instance.i_mpCoins >= _price.i_mpCoin;
        else if (_price.type == PriceType.AD)
            return true;
        else if (_price.type == PriceType.MPCoin)
            return PlayerData.Instance.i_mpCoins >= _price.i_mpCoin;
        else if (_price.type == PriceType.IAP)
            return true;
        return false;
    }

    /// <summary>
    /// 购买
    /// </summary>
    /// <param name="_price"></param>
    /// <param name="_success"></param>
    /// <param name="_fail"></param>
    /// <param name="_cancel"></param>
    public static void MakePurchase(PriceData _price, Action<UnityEngine.Purchasing.Product, string> _success = null, Action _fail = null, Action _cancel = null)
    {
        // Affordability is checked before any branch deducts, so the deductions below start from
        // balances at least as large as the price.
        if (!IsAffordable(_price))
        {            
            if (_fail != null)
            {
                _fail();
            }
            return;
        }

        // Non-IAP successes call _success with two nulls, since there is no store product.
        if (_price.type == PriceType.Free)
        {
            if (_success != null)
            {
                _success(null, null);
            }
        }
        else if (_price.type == PriceType.Coin)
        {
            // Coins are deducted and saved before ReportG and the success callback run.
            PlayerData.Instance.i_coins -= _price.i_coin;
            PlayerData.SaveAndWrite();
            ClientServerController.Instance.ReportG(true);

            if (_success != null)
            {
                _success(null, null);
            }
        }
        else if (_price.type == PriceType.Complex)
        {
            PlayerData.Instance.i_coins -= _price.i_coin;
            // Coins are reported only when the coin part is non-zero.
            if (_price.i_coin > 0)
                ClientServerController.Instance.ReportG(true);
            // The multiplayer coin part is deducted locally only in dry-run mode or when logged
            // out; otherwise the local balance is left as it is here.
            if (ClientServerController.Instance.b_dryRun || !ClientServerController.Instance.b_isLoggedIn)
                PlayerData.Instance.i_mpCoins -= _price.i_mpCoin;
            PlayerData.SaveAndWrite();

            if (_success != null)
            {
                _success(null, null);
            }
        }
        else if (_price.type == PriceType.MPCoin)
        {
            // Follows the same rule as the Complex branch: when logged in outside dry-run, nothing
            // is deducted or saved here, yet _success still runs.
            if (ClientServerController.Instance.b_dryRun || !ClientServerController.Instance.b_isLoggedIn)
            {
                PlayerData.Instance.i_mpCoins -= _price.i_mpCoin;
                PlayerData.SaveAndWrite();
            }

            if (_success != null)
            {
                _success(null, null);
            }
        }
        else if (_price.type == PriceType.IAP)
        {
            // The IAP flow runs as a coroutine on UICamera.eventHandler, so that component must
            // exist. Callbacks fire from IAPController later, never before this call returns.
            UICamera.eventHandler.StartCoroutine(MakeIAPPurchase(_price, _success, _fail, _cancel));
        }
        else
        {
            // AD prices pass IsAffordable but match no branch above, so they reach this call to
            // _fail.
            if (_fail != null)
            {
                _fail();
            }
        }
    }

    /// <summary>
    /// 内购
    /// </summary>
    /// <returns>The IAP purchase.</returns>
    /// <param name="_price">Price.</param>
    /// <param name="_success">Success.</param>
    /// <param name="_fail">Fail.</param>
    /// <param name="_cancel">Cancel.</param>
    public static IEnumerator MakeIAPPurchase(PriceData _price, Action<UnityEngine.Purchasing.Product, string> _success = null, Action _fail = null, Action _cancel = null)
    {
        // Waits one frame before contacting the store. A non-empty s_iap is used first; otherwise
        // the purchase goes by s_iapID.
        yield return null;
        if (!string.IsNullOrEmpty(_price.s_iap))
        {
            IAPController.GetInstance().purchaseProduct(_price.s_iap, 1, null, _success, _fail, _cancel);
        }
        else
        {
            IAPController.GetInstance().purchaseProductByID(_price.s_iapID, 1, null, _success, _fail, _cancel);
        }
    }



    public static string FormatScoreForReport(int score)
    {
        string _s = "sg_game_score_";
        // Thresholds rise by 1000 up to 6000, then by 3000 up to 90000.
        int[] _ta = {1000, 2000, 3000, 4000, 5000, 6000, 9000, 12000, 15000, 18000, 21000, 24000, 27000, 30000, 33000, 36000, 39000, 42000, 45000, 48000, 51000, 54000, 57000, 60000, 63000, 66000, 69000, 72000, 75000, 78000, 81000, 84000, 87000, 90000};
        for (int i = 0; i < _ta.Length; i++)
        {
            // The strict comparison picks the first threshold above the score: 7500 gives
            // "sg_game_score_9000", and exactly 1000 gives the 2000 key. Negative scores give the
            // 1000 key.
            if (score < _ta[i])
            {
                _s += _ta[i].ToString();
                return _s;
            }
        }

        // Used for scores of 90000 or more.
        return "sg_game_score_90000plus";
    }

    [ContextMenu("Debug")]
    void d_debug()
    {
    }
}
