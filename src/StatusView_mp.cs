/*
 * A multiplayer status entry for one player: it stores the player ID, shows the name, shows a
 * crown when SetRank marks the player first, and plays a "Power" clip.
 */
using UnityEngine;

public class StatusView_mp : MonoBehaviour
{
	public UILabel lbl_name;
	public UISprite spr_power;
	public GameObject go_crown;
	public UITweenerAnimation anim;

	public string ID;

	public void Init(string _ID, string _name)
	{
		ID = _ID;
		lbl_name.text = _name;
		// The crown starts hidden until SetRank is called.
		go_crown.SetActive (false);
	}

	public void UpdateName(string _name)
	{
		lbl_name.text = _name;
	}

	public void SetRank (bool _first)
	{
		go_crown.SetActive (_first);
	}

	public void UsedPower(GC.GC_Power.Type _type)
	{
		// The power type does not affect which clip plays.
		anim.Play ("Power", true, true);
	}

	public void addListeners()
	{
		
	}

	public void removeListeners()
	{
		
	}

	void Awake()
	{

	}

	// Use this for initialization
	void Start(){ addListeners(); }

	void OnDestroy(){ removeListeners(); }


	// Update is called once per frame
	void Update () 
	{

	}

	[ContextMenu ("Debug")]
	void d_debug ()
	{
		
	}
}
