using System;

/// <summary>
/// An empty inspector field that carries [ContextMenuItem] debug entries (MPComponent_Char).
/// </summary>
[Serializable]
public class DebugEmpty
{
}
