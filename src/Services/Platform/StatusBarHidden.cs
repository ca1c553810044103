using UnityEngine;

/// <summary>
/// Hides the iOS status bar; nothing to hide on this machine.
/// </summary>
public class StatusBarHidden : MonoBehaviour
{
}
