/*
 * Fills one row of the multiplayer results list from a PlayerState: the finishing place, the
 * character icon, a border colour taken from the player's index, the name and an optional
 * experience reward line. Init does all the work; the listener and Unity hooks are empty.
 */
using UnityEngine;
using DG.Tweening;
using Ixnonia;

public class MPComponent_Result_PlayerDisplay : MonoBehaviour
{
    public UILabel lbl_place;
    public UITexture tex_icon;
    public UISprite spr_border;
    public UILabel lbl_name;
    public GameObject go_reward;
    public UILabel lbl_reward;

    [Space(5)]
    public UITweenerAnimation anim;

    public void Init(int _place, PlayerState _player, bool _reward, int i_reward = 0)
    {
        // Place 2 shows as "2. ", with a trailing space before the icon.
        lbl_place.text = _place + ". ";

        tex_icon.mainTexture = ResourceController.Instance.GetCharIcon(_player.s_cID, _player.s_sID);
        tex_icon.MakePixelPerfect();
        spr_border.color = GameUtils.PlayerIndexToColor(_player.i_index);

        lbl_name.text = _player.s_name;

        // When _reward is false the reward row is hidden rather than left blank; with i_reward 50
        // the label reads "+ 50 MP exp".
        if(_reward)
        {
            go_reward.SetActive(true);
            lbl_reward.text = string.Format("+ {0} MP exp", i_reward);
        }
        else
        {
            go_reward.SetActive(false);
        }
    }

    #region listeners

    public void addListeners()
	{
		
    }

    public void removeListeners()
	{
		
    }

    #endregion

    #region unity

    private void Awake()
	{
		
    }

	// Use this for initialization
	void Start () 
	{
        addListeners();
	}

    void OnDestroy()
    {
        removeListeners();
    }

	// Update is called once per frame
	void Update () 
	{
		
	}

    #endregion

    #region debug

    [ContextMenu("Debug")]
    void d_debug()
    {
        
    }

    #endregion
}
