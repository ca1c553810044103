/*
 * Serves as a scene singleton that holds inspector-assigned character textures, per-theme sprite
 * sets and shared sprite lists, and returns them by string id and index. Awake turns l_chars and
 * l_themes into dictionaries, and every theme or character getter reads those dictionaries, so the
 * getters work only after Awake has run on this object. Start may replace the default l_ytEntries
 * with a list read from remote config data. The ContextMenu methods run in the editor and rewrite
 * the serialized lists and scene objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public class ResourceController : MonoBehaviour {
	#region Instance
	/// <summary>
	/// Assigned in both Awake and OnEnable and cleared in OnDestroy, so it points at the most
	/// recently enabled instance.
	/// </summary>
	public static ResourceController Instance {
		get;
		private set;
	}
	#endregion			
	#region Resource Declare
	[Serializable]
	public class CharEntry
	{
		public int i_ID;
		public List<Texture2D> l_basic;
		public List<Texture2D> l_full;
		public List<Texture2D> l_circle;
		public List<Texture2D> l_small;
	}
	[Space(20f)]
	public List<CharEntry> l_chars;
	public Texture2D tex_US;
	public Texture2D tex_UK;

	[Serializable]
	public class ThemeEntry
	{
		public string s_ID;
		public List<Sprite> l_tile;
		public List<Sprite> l_building;
		public List<Sprite> l_light;

		public Sprite tile_empty;

		public Sprite tile_empty2;

		public List<Sprite> l_spr_stone;
		public List<Sprite> l_spr_bomb;

		public List<Sprite> l_spr_indicator_highlight;
		public List<Sprite> l_spr_indicator_tag;
		public Color color_gem_trail;
		public Sprite spr_star;
	}
	[Space(20f)]
	public List<ThemeEntry> l_themes;
	/// <summary>
	/// Rebuilt from l_themes in Awake and keyed by s_ID, so themes added to l_themes later cannot
	/// be found by the theme getters.
	/// </summary>
	public Dictionary<string, ThemeEntry> d_themes;
	

	[Space(20f)]
	public List<Sprite> l_spr_stone;
	public List<Sprite> l_spr_bomb;

	[Space(20f)]
	public List<Sprite> l_spr_indicator_highlight;
	public List<Sprite> l_spr_indicator_tag;

	[Space(20f)]
	public List<Sprite> l_spr_flaskA;
	public List<Sprite> l_spr_flaskB;
	public List<Sprite> l_spr_flaskC;

	[Space(20f)]
	public List<Sprite> l_spr_rocket;
	public List<Sprite> l_spr_rocket_big;
	#endregion
	#region State
	/// <summary>
	/// Keyed by "c" plus i_ID, so the entry with i_ID 3 is found as "c3", the form the GetChar
	/// methods take.
	/// </summary>
	private Dictionary<string, CharEntry> d_chars;
	#endregion
	#region URL
	public string s_us_url = "https://play.google.com/store/apps/details?id=net.example.google.countryCreatorUS";
	#endregion
	#region ytJson
	[Serializable]
	public class YTEntry
	{
		public string s_cID;
		public int i_index;
		public string s_ytID;
	}
	
	/// <summary>
	/// Default table that Start replaces with the remote list when the config value is present;
	/// lookups match on the pair s_cID and i_index.
	/// </summary>
	public List<YTEntry> l_ytEntries = new List<YTEntry>()
	{
		new YTEntry()
		{
			s_cID = "c1",
			i_index = 0,
			s_ytID = "_LNXSeJXhgY"
		},
		new YTEntry()
		{
			s_cID = "c1",
			i_index = 1,
			s_ytID = "wDv6ITJtcws"
		},
		new YTEntry()
		{
			s_cID = "c2",
			i_index = 0,
			s_ytID = "1ur5osfUQO8"
		},
		new YTEntry()
		{
			s_cID = "c2",
			i_index = 1,
			s_ytID = "_EE5-VHJYtA"
		},
		new YTEntry()
		{
			s_cID = "c3",
			i_index = 0,
			s_ytID = "-o1fPrl_ZNs"
		},
		new YTEntry()
		{
			s_cID = "c3",
			i_index = 1,
			s_ytID = "3COshFyx5V0"
		},
		new YTEntry()
		{
			s_cID = "c3",
			i_index = 2,
			s_ytID = "UTQh7feuW30"
		},
		new YTEntry()
		{
			s_cID = "c4",
			i_index = 0,
			s_ytID = "d1pTxhnpaBc"
		},
		new YTEntry()
		{
			s_cID = "c4",
			i_index = 1,
			s_ytID = "iT5gHRjCb2A"
		},
		new YTEntry()
		{
			s_cID = "c4",
			i_index = 2,
			s_ytID = "kyeQmkhrssE"
		},
	};
	
	/// <summary>
	/// Returns the first entry matching both id and index, or an empty string when none does; with
	/// the default table ("c2", 2) finds nothing.
	/// </summary>
	public string GetYTID(string _cID, int _index)
	{
		YTEntry entry = l_ytEntries.Find(__x => __x.s_cID == _cID && __x.i_index == _index);
		if(entry != null)
			return entry.s_ytID;
		return string.Empty;
	}
	[ContextMenu("YT")]
	public void YT()
	{
		// Logs the list as URL-escaped JSON, the same form Start unescapes and deserializes, so
		// the output can be pasted into the config value.
		Debug.LogError(Uri.EscapeDataString(JsonConvert.SerializeObject(l_ytEntries)));
	}
	#endregion
	#region IAP Bundle
	[Serializable]
	public class IAPBundleEntry
	{
		public string ID;

		public string s_tex_path;
		public string s_sprName;
		public string s_title;
		public string s_desc;
		
		public string s_bg_sprName;

		[Space(20f)]
		public string s_tex_poster_path;
		public string s_poster_title_path;
		public string s_poster_desc;					
		
		[Space(20f)]
		[Tooltip("obsolete")] public Texture tex;		
		
		public Texture tex_poster;
		public UIAtlas atlas_poster_title;
		public string s_poster_title;

		/// <summary>
		/// Copies asset names into the path fields; throws if tex or tex_poster is null, and must
		/// run before RemoveResourceRef clears them.
		/// </summary>
		public void ConvertTexToName()
		{
			s_tex_path = tex.name;
			s_tex_poster_path = tex_poster.name;
			s_poster_title_path = s_poster_title;
		}
		public void RemoveResourceRef()
		{
			tex = null;
			tex_poster = null;
			atlas_poster_title = null;
		}
	}
	public List<IAPBundleEntry> l_bundle = new List<IAPBundleEntry>();
	public IAPBundleEntry GetBundle(string _ID)
	{
		return l_bundle.Find(__x => __x.ID == _ID);
	}
	#endregion
	#region Resource Functions
	/// <summary>
	/// Indices are 1-based here: _index 1 reads element 0.
	/// </summary>
	public Sprite GetRocketSpriteBig(int _index)
	{
		return l_spr_rocket_big[_index - 1];
	}
	public Sprite GetRocketSprite(int _index)
	{
		return l_spr_rocket[_index - 1];
	}	
	public Color GetGemTrailColor(string _theme)
	{
		return d_themes[_theme].color_gem_trail;
	}
	public Sprite GetIndicatorHighlight(string _theme, int _index)
	{
		return d_themes[_theme].l_spr_indicator_highlight[_index];
	}
	public Sprite GetIndicatorTag(string _theme, int _index)
	{
		return d_themes[_theme].l_spr_indicator_tag[_index];
	}
	/// <summary>
	/// _belong is 1-based, as in the other flask getters.
	/// </summary>
	public Sprite GetFlaskASprite(int _belong)
	{
		return l_spr_flaskA[_belong - 1];
	}
	public Sprite GetFlaskBSprite(int _belong)
	{
		return l_spr_flaskB[_belong - 1];
	}
	public Sprite GetFlaskCSprite(int _belong)
	{
		return l_spr_flaskC[_belong - 1];
	}
	public Sprite GetStoneSprite(string _theme, int _belong)
	{
		// -1 selects the fifth stone sprite; other values are 1-based, so _belong 2 reads element
		// 1.
		if(_belong == -1)
			return d_themes[_theme].l_spr_stone[4];
		return d_themes[_theme].l_spr_stone[_belong - 1];		
	}
	public Sprite GetBombSprite(string _theme, int _bID)
	{
		// The value Bomb2Index returns is treated as 1-based.
		return d_themes[_theme].l_spr_bomb[GameUtils.Bomb2Index(_bID) - 1];
	}	
	public Texture2D GetCharBasicImage(string _ID, string _sID)
	{
		// An empty skin id falls back to the first texture.
		if(string.IsNullOrEmpty(_sID))
			return d_chars[_ID].l_basic[0];
		// Only the last character of the skin id is parsed: "s3" reads element 2, and "s12" reads
		// element 1.
		return d_chars[_ID].l_basic[int.Parse(_sID[_sID.Length - 1].ToString()) - 1];
	}
	public Texture2D GetCharBasicImage(string _ID)
	{
		return GetCharBasicImage(_ID, null);
	}
	public Texture2D GetCharSkinImage(string _ID, string _sID)
	{
		if(string.IsNullOrEmpty(_sID))
			return d_chars[_ID].l_full[0];
		return d_chars[_ID].l_full[int.Parse(_sID[_sID.Length - 1].ToString()) - 1];
	}	
	public Texture2D GetCharIcon(string _ID, string _sID)
	{
		if(string.IsNullOrEmpty(_sID))
			return d_chars[_ID].l_small[0];
		return d_chars[_ID].l_small[int.Parse(_sID[_sID.Length - 1].ToString()) - 1];
	}
	public Texture2D GetCharIcon(string _ID)
	{
		return GetCharIcon(_ID, null);
	}
	public Texture2D GetCharCircleIcon(string _ID, string _sID)
	{
		if(string.IsNullOrEmpty(_sID))
			return d_chars[_ID].l_circle[0];
		return d_chars[_ID].l_circle[int.Parse(_sID[_sID.Length - 1].ToString()) - 1];
	}
    public string GetCharName(string _ID, string _sID = null)
    {
		// The numeric part of the id picks the key prefix: "c3" gives "char_us_3_skin_1" with no
		// skin, "c5" gives "char_ru_5_...". Only the last character of each id goes into the key.
		if(int.Parse(_ID.Replace("c", string.Empty)) <= 4)
			return Localization.Get(string.Format("char_us_{0}_skin_{1}", _ID[_ID.Length - 1], _sID == null ? '1' : _sID[_sID.Length - 1]));
		return Localization.Get(string.Format("char_ru_{0}_skin_{1}", _ID[_ID.Length - 1], _sID == null ? '1' : _sID[_sID.Length - 1]));
    }
	public string GetGameStoreURL(string _ID)
	{
		if(_ID == Games.US)
			return s_us_url;
		return s_us_url;
	}
	public Texture2D GetGameIcon(string _ID)
	{
		if(_ID == Games.US)
			return tex_US;
		if(_ID == Games.UK)
			return tex_UK;
		return tex_US;
	}
	public Sprite GetTileBaseSprite(string _theme)		
	{
		// An empty theme falls back to the "US" entry, which must exist in l_themes.
		if(string.IsNullOrEmpty(_theme)) _theme = "US";
		// When a second empty tile exists, each call picks one of the two with equal chance.
		if(d_themes[_theme].tile_empty2 != null)
			return UnityEngine.Random.value < 0.5f ? d_themes[_theme].tile_empty : d_themes[_theme].tile_empty2;
		return d_themes[_theme].tile_empty;
	}
	public Sprite GetTileSprite(string _theme, int _lvl)
	{
		if(string.IsNullOrEmpty(_theme)) _theme = "US";
		if(_lvl <= 0)
			return GetTileBaseSprite(_theme);
		// Levels are 1-based and clamped to 16 slots: level 1 reads element 0, and level 20 reads
		// element 15.
		return d_themes[_theme].l_tile[Mathf.Clamp(_lvl - 1, 0, 15)];
	}
	public Sprite GetBuildingSprite(string _theme, int _lvl)
	{
		if(string.IsNullOrEmpty(_theme)) _theme = "US";
		// Level 0 or below clamps to element 0 rather than falling back to the empty tile.
		return d_themes[_theme].l_building[Mathf.Clamp(_lvl - 1, 0, 15)];
	}
	public Sprite GetBuildingLightSprite(string _theme, int _lvl)
	{
		if(string.IsNullOrEmpty(_theme)) _theme = "US";
		return d_themes[_theme].l_light[Mathf.Clamp(_lvl - 1, 0, 15)];
	}
	#endregion
	#region Event Functions
	public void addListeners()
	{
	}
	public void removeListeners()
	{
	}
	#endregion
	void Awake()
	{
		Instance = this;
		// Builds both lookup dictionaries before any other object's Start can call the getters.
		d_chars = Ixnonia.Utils.ListToDictionary<CharEntry>(l_chars, __x => "c" + __x.i_ID);
		d_themes = Ixnonia.Utils.ListToDictionary<ThemeEntry>(l_themes, __x => __x.s_ID);
	}
	#region MonoBehaviour Functions
	void OnEnable()		
	{
		Instance = this;
	}
	void Start ()
	{
		addListeners();
		// When the remote value exists it is unescaped and deserialized, replacing the whole
		// default list.
		string json = AppConfigController.GetInstance().getCustomData<string>("ytDemo");
		if(json != null)
		{
			l_ytEntries = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ResourceController.YTEntry>>(Uri.UnescapeDataString(json));
		}
	}
	void OnDestroy ()
	{
		removeListeners();
		Instance = null;
		// For each theme, unloads the texture behind the first building sprite.
		for(int i = 0; i < l_themes.Count; ++i)
		{
			Resources.UnloadAsset(l_themes[i].l_building[0].texture);
		}
	}	
	// Update is called once per frame
	void Update ()
	{				
	}

	#region Debug
	[ContextMenu("Debug")]
	void d_debug()
	{
		// For each of the first four characters, appends a copy with the same texture lists; the
		// new entry's i_ID is the list count after it is added, so with four entries the copies
		// get ids 5 to 8.
		for(int index = 0; index < 4; ++index)
		{
			CharEntry entry = new CharEntry();
			l_chars.Add(entry);
			entry.i_ID = l_chars.Count;
			entry.l_basic = new List<Texture2D>();
			for(int j = 0; j < l_chars[index].l_basic.Count; ++j)
			{
				entry.l_basic.Add(l_chars[index].l_basic[j]);
			}
			entry.l_full = new List<Texture2D>();
			for(int j = 0; j < l_chars[index].l_full.Count; ++j)
			{
				entry.l_full.Add(l_chars[index].l_full[j]);
			}
			entry.l_circle = new List<Texture2D>();
			for(int j = 0; j < l_chars[index].l_circle.Count; ++j)
			{
				entry.l_circle.Add(l_chars[index].l_circle[j]);
			}
			entry.l_small = new List<Texture2D>();
			for(int j = 0; j < l_chars[index].l_small.Count; ++j)
			{
				entry.l_small.Add(l_chars[index].l_small[j]);
			}
		}
	}
	[ContextMenu("Sort buildings")]
	public void Sort()
	{
		for(int i = 0; i < l_themes.Count; ++i)
		{
			// Sorts by sprite name, so building and light levels, which are read by index, follow
			// name order.
			l_themes[i].l_building.Sort((__a, __b)=>__a.name.CompareTo(__b.name));
			l_themes[i].l_light.Sort((__a, __b)=>__a.name.CompareTo(__b.name));
		}
	}
	[ContextMenu("Remove other theme and mp stuff")]
	public void _rm_other()
	{
		//chars
		l_chars.Clear();

		//country
		tex_US = null;
		tex_UK = null;

		//themes
		l_themes.RemoveAll(__x => __x.s_ID != s_sp_theme);

		//spr
		l_spr_stone.Clear();
		l_spr_bomb.Clear();

		//indicator
		l_spr_indicator_highlight.Clear();
		l_spr_indicator_tag.Clear();

		//yt
		l_ytEntries.Clear();

		//rocket
		l_spr_rocket.Clear();
		l_spr_rocket_big.Clear();

		//flask
		l_spr_flaskA.Clear();
		l_spr_flaskB.Clear();
		l_spr_flaskC.Clear();

		//themes
		for(int i = 0; i < l_themes.Count; ++i)
		{
			l_themes[i].l_spr_bomb.Clear();
			l_themes[i].l_spr_indicator_highlight.Clear();
			l_themes[i].l_spr_indicator_tag.Clear();
			l_themes[i].l_spr_stone.Clear();
		}
	}

	[ContextMenu("Remove IAP Resources Ref")]
	public void _rm_IAP2()
	{
		// Names are stored before the references are cleared, so each bundle keeps only the path
		// strings.
		for(int i = 0; i < l_bundle.Count; ++i)
		{
			l_bundle[i].ConvertTexToName();
			l_bundle[i].RemoveResourceRef();
		}
	}
	[Space(50f)]
	public string s_sp_theme = "US";
	[ContextMenu("Convert buildings in scene")]
	void d_convert()
	{
		ThemeEntry entry = l_themes.Find(__x => __x.s_ID == s_sp_theme);

		if(entry == null)
		{
			Debug.LogError("cannot find theme entry from s_sp_theme: " + s_sp_theme);
			return;
		}

		GalleryComponent gComponent = FindObjectOfType<GalleryComponent>();
		GalleryInfoComponent gicComponent = FindObjectOfType<GalleryInfoComponent>();
		HeadstartComponent_Upgrade hsuComponent = FindObjectOfType<HeadstartComponent_Upgrade>();

		if(gComponent == null)
		{
			Debug.LogError("cannot find GalleryComponent");
			return;
		}
		if(gicComponent == null)
		{
			Debug.LogError("cannot find GalleryInfoComponent");
			return;
		}
		if(hsuComponent == null)
		{
			Debug.LogError("cannot find HeadstartComponent_Upgrade");
			return;
		}

		// All three components receive the same list instance, not copies.
		gComponent._sprs = gicComponent._sprs = hsuComponent._sprs = entry.l_building;

		gComponent.d_debug();
		gicComponent.d_debug();
		hsuComponent.d_debu2g();

		List<SpriteRenderer> l_sprRenderers = new List<SpriteRenderer>(FindObjectsOfType<SpriteRenderer>());

		// Each scene sprite renderer whose sprite name matches a building sprite in the selected
		// theme is switched to that theme's sprite; the others are left as they are.
		foreach(SpriteRenderer _spr in l_sprRenderers)
		{
			if(_spr.sprite == null)
				continue;

			Sprite _sprNow = entry.l_building.Find(__x => __x.name == _spr.sprite.name);
			if(_sprNow == null)
				continue;

			_spr.sprite = _sprNow;
		}
		
	}
	#endregion
	#endregion
}
