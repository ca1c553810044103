/*
 * The Debug menu builds an Alpha8 copy of the label font's atlas, widens its glyphs by one pixel
 * horizontally, and makes that copy the font material's texture. Test logs the atlas size and
 * keeps a reference to it.
 */
using UnityEngine;

public class TestBuildFont : MonoBehaviour
{
	public UILabel lbl;
	public Texture2D tex;
	
	public void addListeners() {}
	public void removeListeners() {}
	void Awake() {}
	void Start() { addListeners(); }
	void OnDestroy() { removeListeners(); }
	void Update() {}
	
	[ContextMenu("Debug")]
	void d_debug() {
		tex = new Texture2D(lbl.trueTypeFont.material.mainTexture.width, lbl.trueTypeFont.material.mainTexture.height, TextureFormat.Alpha8, false);
		Graphics.CopyTexture(lbl.trueTypeFont.material.mainTexture, tex);
		
		int tw = lbl.trueTypeFont.material.mainTexture.width, th = lbl.trueTypeFont.material.mainTexture.height;
		Color32[] clrs = new Color32[tw * th];
		// Each 2-pixel window writes its more opaque pixel into both of its slots, and later
		// windows overwrite earlier ones. With alphas 0, 0.5 and 1, slots 0 and 1 first get 0.5,
		// then slots 1 and 2 get 1.
		for (int i = 0; i < tex.height; i++) {
			for (int j = 0; j < tex.width - 1; j++) {
				Color[] cs = tex.GetPixels(j, i, 2, 1);
				if (cs[0].a > 0 || cs[1].a > 0) {
					if (cs[0].a > cs[1].a) {
						clrs[i * tw + j] = cs[0]; clrs[i * tw + j + 1] = cs[0];
					} else {
						clrs[i * tw + j] = cs[1]; clrs[i * tw + j + 1] = cs[1];
					}
				}
			}
		}
		tex.SetPixels32(clrs);
		// Apply(false) uploads the pixels without rebuilding mipmaps.
		tex.Apply(false);
		
		lbl.trueTypeFont.material.mainTexture = tex;
	}
	[ContextMenu("Test")]
	public void Test() {
		Debug.LogError(lbl.trueTypeFont.material.mainTexture.width + " " + lbl.trueTypeFont.material.mainTexture.height);
		// The as cast gives null when the atlas is not a Texture2D.
		tex = lbl.trueTypeFont.material.mainTexture as Texture2D;
	}
}
