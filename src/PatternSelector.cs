/*
 * Shows an elimination pattern on a grid of sprites and passes a click action through to btn.
 * SetPattern first resets every sprite in sprs to white, then tints the sprites whose indices the
 * pattern lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PatternSelector : MonoBehaviour 
{

    public List<UI2DSprite> sprs;

    public GenericMenuViewBtn btn;

    public void SetPattern(EliminationPattern _pattern)
    {
        for (int i = 0; i < sprs.Count; i++)
        {
            sprs[i].color = Color.white;
        }

        // Each tile value is an index into sprs, so it must be below sprs.Count. Resetting to
        // white first clears the tints of any pattern set earlier.
        for (int i = 0; i < _pattern.tiles.Count; i++)
        {
            sprs[_pattern.tiles[i]].color = new Color(0, 244.0f / 255.0f, 1);
        }
    }

    public void SetCallback(Action _a)
    {
        btn.SetCallback(_a);
    }

    public void addListeners()
    {
    }

    public void removeListeners()
    {
    }

    void Awake ()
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

	[ContextMenu("Debug")]
    void d_debug()
    {
	}
}
