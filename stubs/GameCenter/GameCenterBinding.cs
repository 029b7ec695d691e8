// Stand-in for Prime31's GameCenterBinding (Apple Game Center): sign-in and leaderboards are not rebuilt.
// Game Center counts as there, signing in always succeeds, and each report is printed.
using UnityEngine;

public class GameCenterBinding
{
	static bool b_authenticated;

	public static bool isGameCenterAvailable()
	{
		return true;
	}

	public static void authenticateLocalPlayer()
	{
		b_authenticated = true;
	}

	public static bool isPlayerAuthenticated()
	{
		return b_authenticated;
	}

	public static void reportScore(long score, string leaderboardId)
	{
		MonoBehaviour.print("GameCenter score " + score + " on " + leaderboardId);
	}

	public static void reportAchievement(string achievementId, float percentComplete)
	{
		MonoBehaviour.print("GameCenter achievement " + achievementId + " " + percentComplete + "%");
	}
}
