/*
 * Edit-mode preview driver. Every frame it applies the tile visibility flags, finds an active
 * UIGradientAnimation sky, switches each tile light from the sky's TileLightSchedules night
 * ranges, advances the sky and tints every tile with the sky's current tint. Context menu entries
 * swap the building and light sprites for the theme named by s_themeID and write a PNG of the main
 * camera's view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

using Ixnonia;

[ExecuteInEditMode]
public class SkyTestObj : MonoBehaviour
{
	[Space (50f)]
	public ResourceController
		res;
	public GameObject
		go_tile;
	public GameObject
		go_light;
	public GameObject
		go_shadow;
	public UIGradientAnimation
		sky;

	public bool
		b_show_tiles = true;
	public bool
		b_show_tiles_light = true;

	public bool
		b_android_tiles_color = true;
	public bool
		b_ios_tiles_color = true;
	public string
		s_themeID = "US";

	public List <SpriteRenderer>
		l_tile = new List<SpriteRenderer> ();
	public List <SpriteRenderer>
		l_tile_light = new List<SpriteRenderer> ();
	
	/// <summary>
	/// Copies sprites by index from the entry, so its building and light lists and l_tile_light
	/// need at least as many items as l_tile.
	/// </summary>
	void SwapEntry (ResourceController.ThemeEntry _entry)
	{
		var v_isGreenThemeLight = UnityEngine.Random.value > .5f;

		for (int i = 0; i < this.l_tile.Count; i++) {
			var n_index = UnityEngine.Random.Range (0, 16);

			this.l_tile[i].sprite = _entry.l_building[i];
			this.l_tile_light[i].sprite = _entry.l_light[i];
		}
	}
	
#region monobehavior
	public void addListeners ()
	{
	}

  public void removeListeners()
    {
    }

	// Use this for initialization
	void Awake ()
	{
	}

	// Use this for initialization
	void Start ()
	{
		addListeners ();
	}

	void OnDestroy ()
	{
		removeListeners ();
	}

	void Update()
	{
		Utils.SetActive (this.go_tile, this.b_show_tiles);
		Utils.SetActive (this.go_shadow, this.b_show_tiles);
		Utils.SetActive (this.go_light, this.b_show_tiles && this.b_show_tiles_light);

		// A cached sky that has been deactivated is dropped so the search below can pick another;
		// FindObjectOfType returns active objects only.
		if (this.sky != null && !this.sky.gameObject.activeInHierarchy)
			this.sky = null;
		
		//find sky
		if (this.sky == null)
			this.sky = GameObject.FindObjectOfType <UIGradientAnimation>();
				
		if (this.sky != null) {
			var scg_light = sky.GetComponent <TileLightSchedules>();

			// Without schedules, all lights share one window and are on while sky.current is
			// strictly between 3 and 8.
			if (scg_light == null) {
				Utils.SetActive (this.go_light, this.b_show_tiles && this.b_show_tiles_light && sky.current > 3f && sky.current < 8f);
			}
			else {
				Utils.SetActive (this.go_light, this.b_show_tiles && this.b_show_tiles_light);

				// Light a uses schedule a, so l_lightSch needs an entry for each tile light.
				for (int a = 0; a < this.l_tile_light.Count; a++) {
					bool v_inRange = sky.current > scg_light.l_lightSch[a].range_night_start.current;

					bool v_outOfRange = false;

					//in case start in 24:00 and sky time loops back to 0:00
					if (scg_light.l_lightSch[a].range_night_end.current > sky.tints.Count) {
						// An end beyond the tint count means the night wraps past the end of the
						// cycle. Example with 24 tints, start 20 and end 26: current 21 is on.
						// Current 1 gives 25, which is not above 26, so on. Current 3 gives 27,
						// above 26 while below 20, so off.
						v_outOfRange = sky.current + sky.tints.Count > scg_light.l_lightSch[a].range_night_end.current && sky.current < scg_light.l_lightSch[a].range_night_start.current;
						v_inRange = !v_outOfRange;
					}
					else 
						v_outOfRange = sky.current > scg_light.l_lightSch[a].range_night_end.current;

					if (v_outOfRange)
						v_inRange = false;

					// b_alwaysOn keeps a light on whatever the range says.
					Utils.SetActive (this.l_tile_light[a].gameObject, v_inRange || scg_light.l_lightSch[a].b_alwaysOn);

					//randomize for each loop time only: 00:00 / 24:00
					if (sky.current < 1f) {
						// Runs on every frame while current is below 1, so the bounds get fresh
						// random values each time the cycle restarts.
						scg_light.l_lightSch[a].range_night_end.Randomize();
						scg_light.l_lightSch[a].range_night_start.Randomize();
					}
				}
			}
			
			//always on
			sky.b_tile_android = this.b_android_tiles_color;
			sky.b_tile_ios = this.b_ios_tiles_color;
			// The tint is read after _Update so the tiles follow this frame's sky.
			sky._Update ();
			
			//set tint
			for (int a = 0; a < this.l_tile.Count; a++) 
				l_tile[a].color = sky.currentTint;
		}
	}
	
#endregion

#region debug
	[ContextMenu ("Swap buildings with {s_themeID}")]
	void d_swap()
	{
		var _entryReal = this.res.l_themes.Find (__x => __x.s_ID == this.s_themeID);
		
		if (_entryReal == null) {
			Debug.LogError (this.s_themeID + " not found in ResourceController prefab");
			return;
		}
		
		this.SwapEntry (_entryReal);
	}

  [ContextMenu ("Screenshot")]
  public void d_ss()
    {
      SaveScreenshotToFile (Application.dataPath + "/screenshot.png");
    }
#endregion 

    public static Texture2D TakeScreenShot()
    {
      return Screenshot();
    }

  /// <summary>
  /// Renders the main camera once into a RenderTexture sized like its viewport and reads it back.
  /// RenderTexture.active must point at that texture before ReadPixels, which copies from the
  /// active target, and Apply uploads the pixels. Both targets are cleared afterwards so the camera
  /// renders to the screen again; the returned Texture2D belongs to the caller.
  /// </summary>
  static private Texture2D Screenshot()
    {
      var n_gameWidth = Camera.main.pixelWidth;
      var n_gameHeight = Camera.main.pixelHeight;

      Camera camera = Camera.main;
      RenderTexture rt = new RenderTexture (n_gameWidth, n_gameHeight, 32);
      camera.targetTexture = rt;
      Texture2D screenShot = new Texture2D (n_gameWidth, n_gameHeight, TextureFormat.ARGB32, false);

      camera.Render();

      RenderTexture.active = rt;

      screenShot.ReadPixels (new Rect (0f, 0f, n_gameWidth, n_gameHeight), 0, 0);
      screenShot.Apply(); //screenshot now valid

      camera.targetTexture = null;
      RenderTexture.active = null;
      Destroy (rt);

      return screenShot;
    }

  static public Texture2D SaveScreenshotToFile (String fileName)
    {
      Texture2D screenshot = Screenshot();

      byte[] fileData = screenshot.EncodeToPNG();
      // WriteAllBytes replaces any existing file at that path.
      File.WriteAllBytes (fileName, fileData);

      return screenshot;
    }
}
