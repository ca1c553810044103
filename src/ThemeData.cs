/*
 * Serializable data holding a string key and an integer that defaults to 2.
 */
using UnityEngine;

[System.Serializable]
public class ThemeData
{
	public string s_key;
	public int i_hLevel = 2;
}
