using System;
using UnityEngine;

/// <summary>
/// Google Play Games through Unity's Social API: sign-in on the title screen (it sits on the menu
/// object beside MainMenuController, which shows the result), achievements and leaderboards.
/// </summary>
public class PlayGamesManager : MonoBehaviour
{
	/// <summary>
	/// Greys the login button while the sign-in runs, then shows connected or disconnected;
	/// GooglePlayLogFeedback also turns the cloud buttons on or off.
	/// </summary>
	public void GooglePlayLogin()
	{
		Debug.Log("组件PlayGamesManager--------GooglePlayLogin()");
		MainMenuController menu = GetComponent<MainMenuController>();
		menu.GooglePlayLoadFeedback();
		Social.localUser.Authenticate((bool success) =>
		{
			Debug.Log("组件PlayGamesManager--------GooglePlayLogin(success)=" + success.ToString());
			// The answer may come after the title scene was left.
			if (menu != null)
				menu.GooglePlayLogFeedback(success);
		});
	}

	public static void ShowAchievements()
	{
		Debug.Log("组件PlayGamesManager--------ShowAchievements()");
		Social.ShowAchievementsUI();
	}

	public static void UnlockAchievement(string id)
	{
		Debug.Log("组件PlayGamesManager--------UnlockAchievement(id)=" + id);
		Social.ReportProgress(id, 100.0, (bool success) =>
		{
			Debug.Log("组件PlayGamesManager--------UnlockAchievement(success)=" + success.ToString());
		});
	}

	/// <summary>
	/// Reports value out of total as a percentage (Social counts 100 as unlocked), capped at 100.
	/// </summary>
	public static void SetAchievementValue(string id, int value, int total)
	{
		double progress = total > 0 ? Math.Min(100.0, value * 100.0 / total) : 100.0;
		Debug.Log("组件PlayGamesManager--------SetAchievementValue(id)=" + id + ";value=" + value + "/" + total + ";progress=" + progress);
		Social.ReportProgress(id, progress, (bool success) =>
		{
			Debug.Log("组件PlayGamesManager--------SetAchievementValue(success)=" + success.ToString());
		});
	}

	/// <summary>
	/// Social has no per-board screen, so the leaderboards screen is shown and the id only logged.
	/// </summary>
	public static void ShowLeaderboard(string id)
	{
		Debug.Log("组件PlayGamesManager--------ShowLeaderboard(id)=" + id);
		Social.ShowLeaderboardUI();
	}

	public static void PostToLeaderboard(string id, int score)
	{
		Debug.Log("组件PlayGamesManager--------PostToLeaderboard(id)=" + id + ";score=" + score);
		Social.ReportScore(score, id, (bool success) =>
		{
			Debug.Log("组件PlayGamesManager--------PostToLeaderboard(success)=" + success.ToString());
		});
	}
}
