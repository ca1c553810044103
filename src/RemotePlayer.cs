/*
 * Serializable plain record holding one remote player's name, index, finish and AI flags, and
 * character string.
 */
using System;
using UnityEngine;

[Serializable]
public class RemotePlayer
{
    public string name;
    public int index;
    public bool finish;
    public bool AI;
    /// <summary>
    /// Defaults to the text "null", not a null reference.
    /// </summary>
    public string s_char = "null";
}
