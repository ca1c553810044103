/*
 * Holds the leaderboard identifier as one string constant that callers refer to by name.
 */
using UnityEngine;

public static class GPGSIds
{
	public const string leaderboard_highest_score = "YOUR_LEADERBOARD_ID";
}
