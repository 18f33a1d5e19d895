using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class LeaderBoard
{
	private string leaderBoardIdEasy = "YOUR_LEADERBOARD_ID_EASY";
	private string leaderBoardPointIdEasy = "YOUR_LEADERBOARD_POINT_ID_EASY";
	private string leaderBoardIdNormal = "YOUR_LEADERBOARD_ID_NORMAL";
	private string leaderBoardPointIdNormal = "YOUR_LEADERBOARD_POINT_ID_NORMAL";
	private string leaderBoardIdHard = "YOUR_LEADERBOARD_ID_HARD";
	private string leaderBoardPointIdHard = "YOUR_LEADERBOARD_POINT_ID_HARD";
	private string leaderBoardIdExtreme = "YOUR_LEADERBOARD_ID_EXTREME";
	private string leaderBoardPointIdExtreme = "YOUR_LEADERBOARD_POINT_ID_EXTREME";

	public void ShowLeaderBoard()
	{
		// GooglePlayService認証
		if(!Social.localUser.authenticated)
		{
#if UNITY_ANDROID
			// PlayGamesClient初期設定
			PlayGamesClientConfiguration config =
			new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.DebugLogEnabled = true;
			PlayGamesPlatform.Activate();
#endif

			// 認証
			Social.localUser.Authenticate((bool success) =>
							  {
				if(success)
				{
					// 認証成功した場合リーダーボード表示
					Social.ShowLeaderboardUI();
					PlayerPrefs.SetInt("saveInGooglePlay", 1);
				}
				else
				{
					// 失敗した場合
					PlayerPrefs.SetInt("saveInGooglePlay", 0);
				}
			});
		}
		else
		{
			Social.ShowLeaderboardUI();
		}
	}

	/// <summary>
	/// スコア送信
	/// </summary>
	/// <param name="score">スコア</param>
	public void SendScore(int score, int difficulty)
	{
		string id = string.Empty;

		if(difficulty == 0)
		{
			id = leaderBoardIdEasy;
		}

		if(difficulty == 1)
		{
			id = leaderBoardIdNormal;
		}

		if(difficulty == 2)
		{
			id = leaderBoardIdHard;
		}

		if(difficulty == 3)
		{
			id = leaderBoardIdExtreme;
		}

		Social.ReportScore(score, id, (bool success) =>
				   {
			if(success)
			{
			}
			else
			{
				Debug.Log("Send Score Fail");
			}
		});
	}

	/// <summary>
	/// スコア送信
	/// </summary>
	/// <param name="score">スコア</param>
	public void SendTotalPoint(int score, int difficulty)
	{
		string id = string.Empty;

		if(difficulty == 0)
		{
			id = leaderBoardPointIdEasy;
		}

		if(difficulty == 1)
		{
			id = leaderBoardPointIdNormal;
		}

		if(difficulty == 2)
		{
			id = leaderBoardPointIdHard;
		}

		if(difficulty == 3)
		{
			id = leaderBoardPointIdExtreme;
		}

		Social.ReportScore(score, id, (bool success) =>
				   {
		});
	}

	private void processAuthentication(bool success)
	{
		if(success)
		{
		}
		else
		{
			Debug.Log("Social Auth Fail");
		}
	}
}
