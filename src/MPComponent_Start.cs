using UnityEngine;
using System.Collections.Generic;
using Ixnonia;

/// <summary>
/// MP component for starting. Choosing character, skin, know your character, entering name, etc.
/// Also, allowing the selection of PUN Server setting.
/// </summary>
public class MPComponent_Start : GenericMenuViewComponent 
{
	[Space(20)]
	public GenericMenuViewBtn btn_public;

	public GenericMenuViewBtn btn_back;

	/// <summary>
	/// The textures of each characters.
	/// </summary>
	[Space(20)]
	public List<Texture2D> l_tex;

	/// <summary>
	/// The descriptions of each characters.
	/// </summary>
	public List<GameObject> l_desc;

	/// <summary>
	/// The buttons for switching character choice.
	/// </summary>
	[Space(20)]
	public List<GenericMenuViewBtn> l_btns;

	/// <summary>
	/// The selected panel showing the selected character.
	/// </summary>
	public List<GameObject> l_selected;

	/// <summary>
	/// The texture for showing the current selected character.
	/// </summary>
	public UITexture tex_char;

	/// <summary>
	/// The tween for animating Shuffling of the character.
	/// </summary>
	public UITweener twn_char;

	/// <summary>
	/// The description of the character.
	/// </summary>
	public UILabel lbl_char_desc;

	/// <summary>
	/// The name of the player.
	/// </summary>
	[Space(20)]
	public UIInput input_name;

	/// <summary>
	/// The button to show the input keyboard for editting name.
	/// </summary>
	public GenericMenuViewBtn btn_name;

	protected override void OnBeginShow()
	{
		base.OnBeginShow();

		btn_public.SetCallback(delegate {
			//Finding game
			PUNConnectionTester.Instance.PUN_Public("", "", null);
			UIController.Instance.MP_StartSearch();
		});

		btn_back.SetCallback(delegate {
			//back to title
			UIController.Instance.Title_ReturnMP();
		});

		for(int i = 0; i < l_btns.Count; i++)
		{
			//Allow selection

			int _index = i;
			l_btns[i].SetCallback(delegate {
				UIController_MP.Instance.Char_SelectChar(GetID(_index));
				Select(GetID(_index), true);
			});
		}

		//Choose last selected char type
		Select(UIController_MP.Instance.s_lastSelectedChar);

		// Empty handlers replace any earlier change and submit callbacks.
		input_name.onChange = Utils.GetCallback(delegate {
		});

		input_name.onSubmit = Utils.GetCallback(delegate {
		});

		//Show the keyboard for editing the name.
		btn_name.SetCallback(delegate {
			// Selecting the input object gives it focus, which opens the keyboard for the name.
			UICamera.selectedObject = input_name.gameObject;
		});
	}

	protected override void OnFinishShow()
	{
		base.OnFinishShow();
	}

	#region Character generic functions

	/// <summary>
	/// Select the specified character with animation.
	/// </summary>
	/// <param name="_ID">I.</param>
	public void Select(string _ID, bool _animate = false)
	{
		for(int i = 0; i < l_selected.Count; i++)
		{
			// List positions must match GetID order: 0 wolverine, 1 flash, 2 catwoman, 3 joker.
			l_selected[i].gameObject.SetActive(GetID(i) == _ID);
		}

		lbl_char_desc.text = GetDesc(_ID);
		if (_animate)
			Utils.ResetAndPlay(twn_char, true);

		tex_char.mainTexture = GetTexture(_ID);

		for(int i = 0; i < l_desc.Count; i++)
		{
			l_desc[i].gameObject.SetActive(GetID(i) == _ID);
		}
	}

	/// <summary>
	/// Gets the description of the character.
	/// </summary>
	/// <returns>The desc.</returns>
	/// <param name="_s">S.</param>
	public string GetDesc(string _s)
	{
		if (_s == Chars.wolverine)
		{
			return "消除自己 2 級及以下的建築物  \n(發動條件: 築成 lv 7 建設) (己方炸彈不會在自己場地倒數)";
		}
		else if (_s == Chars.flash)
		{
			return "令所有對手 3 秒內操控方向倒轉  \n(發動條件: 築成 lv 7 建設)";
		}
		else if (_s == Chars.catwoman)
		{
			return "獲得一塊石頭  (發動條件: 築成 lv 7 建設)\n給所有對手 1 塊石頭  (發動條件: 每消滅 10 層石頭)";
		}
		else if (_s == Chars.joker)
		{
			return "放置一枚計時炸彈到下家場地，倒數完結時爆出 4 塊石頭\n(發動條件: 築成 lv 7 建設)";
		}
		// An unknown ID gives an empty description.
		return string.Empty;
	}

	/// <summary>
	/// Get the ID of a index number.
	/// </summary>
	/// <returns>Identifier.</returns>
	/// <param name="_i">I.</param>
	public string GetID(int _i)
	{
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
		// An index outside 0 to 3 gives an empty string, which matches no character.
		return string.Empty;
	}

	/// <summary>
	/// Gets the texture of a character.
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="_s">S.</param>
	public Texture2D GetTexture(string _s)
	{
		// Texture list positions follow the same order as GetID; an unknown ID gives no texture.
		if ( Chars.wolverine == _s)
		{
			return l_tex[0];
		}
		else if (Chars.flash == _s)
		{
			return l_tex[1];
		}
		else if (Chars.catwoman == _s)
		{
			return l_tex[2];
		}
		else if (Chars.joker == _s)
		{
			return l_tex[3];
		}

		return null;
	}

	#endregion

	[ContextMenu("Debug")]
	void d_debug()
	{

	}
}
