/*
 * Each rendered frame, this ignores the camera's own image and writes rt, drawn through mat, to
 * the output.
 */
using UnityEngine;

public class BlitCamera : MonoBehaviour
{
	public Camera cam;
	public Material mat;
	public RenderTexture rt;
	
	void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		Graphics.Blit(rt, dest, mat);
	}
	
	public void addListeners() {}
	public void removeListeners() {}
	void Awake() {}
	void Start() { addListeners(); }
	void OnDestroy() { removeListeners(); }
	void Update() {}
	
	[ContextMenu("Debug")]
	void d_debug() {}
}
