/*
 * Redirects the game camera into a smaller render texture, shown through a UI texture, while the
 * texture downscale factor is above 1. It also applies a separate screen-resolution downscale.
 * Each frame, Update checks the debug settings and creates, rebuilds or removes the render target
 * as the factor changes. It resizes the screen from the size recorded at Start.
 */
using Ixnonia;
using UnityEngine;

public class RenderTargetController : MonoBehaviour
{

    //  Inspector Variables

    public Camera cam_game;
    public Camera cam_render;
    public UITexture uiTex;

    [Space(20)]
    public RenderTexture tex;

    public Vector2 v2_orgScreen;

    [ContextMenu("Enable")]
    public void EnableRenderTarget()
    {
        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf))
        {
            // The texture size is the screen size divided by the factor, so 1920x1080 with a
            // factor of 2 gives 960x540. ARGBHalf is used where the device supports it; otherwise
            // the default format is used.
            tex = new RenderTexture((int)(Screen.width / DebugSettings.Instance.i_textureDownscale), (int)(Screen.height / DebugSettings.Instance.i_textureDownscale), 0, RenderTextureFormat.ARGBHalf);
        }
        else
        {
            tex = new RenderTexture((int)(Screen.width / DebugSettings.Instance.i_textureDownscale), (int)(Screen.height / DebugSettings.Instance.i_textureDownscale), 0);
        }
        tex.antiAliasing = 2;
        cam_game.targetTexture = tex;
        cam_render.enabled = true;
        uiTex.mainTexture = tex;
    }

    [ContextMenu("Disable")]
    public void DisableRenderTarget()
    {
        // Detaching the texture makes the game camera draw straight to the screen again, and the
        // texture object is kept.
        cam_game.targetTexture = null;
        cam_render.enabled = false;
    }

    //  Events

    #region Event Handlers

    public void addListeners ()
    {
    }

    public void removeListeners ()
    {
    }

    #endregion

    //  Miscellaneous

    private void Awake () {
    }

    private void Start ()
    {
        addListeners();
        // Resets the resolution factor to 1 and records the starting screen size that Update
        // divides by.
        DebugSettings.Instance.f_resDownscale = 1;
        v2_orgScreen = new Vector2(Screen.width, Screen.height);
    }

    private void OnDestroy ()
    {
        removeListeners();
    }

    private void Update()
    {
        // The texture is created lazily, or again after being turned off, once the downscale factor rises above 1.
        if ((tex == null || cam_game.targetTexture != tex) && DebugSettings.Instance.i_textureDownscale > 1)
        {
            EnableRenderTarget();
        }
        // A width mismatch means the screen or the factor has changed. A factor of 1 turns the
        // target off, and any other factor rebuilds it at the new size.
        if (tex != null && tex.width != (int)(Screen.width / DebugSettings.Instance.i_textureDownscale))
        {
            if (DebugSettings.Instance.i_textureDownscale == 1)
            {
                DisableRenderTarget();
            }
            else
            {
                EnableRenderTarget();
            }
        }

        // Runs only once Start has recorded a size. For example, 1920x1080 with f_resDownscale 1.5
        // requests 1280x720 in fullscreen, and nothing is requested while the screen already
        // matches.
        if (v2_orgScreen.x != 0)
        {
            if ((int)(v2_orgScreen.x / DebugSettings.Instance.f_resDownscale) != Screen.width || 
                (int)(v2_orgScreen.y / DebugSettings.Instance.f_resDownscale) != Screen.height)
            {
                Screen.SetResolution((int)(v2_orgScreen.x / DebugSettings.Instance.f_resDownscale), (int)(v2_orgScreen.y / DebugSettings.Instance.f_resDownscale), true);
            }
        }
        
    }

    [ContextMenu("Debug")]
    private void d_debug ()
    {
    }
}
