using UnityEngine;

/// <summary>
/// Index constants for the encrypter's parameters; the values are positions, not the data itself.
/// </summary>
public static class EncryptionDataParameters
{
	/// <summary>
	/// The Encryption Mode.
	/// </summary>
	public const byte Mode = 0;

	/// <summary>
	/// The Secret Index 1.
	/// </summary>
	public const byte Secret1 = 1;

	/// <summary>
	/// The Secret Index 2.
	/// </summary>
	public const byte Secret2 = 2;
}
