using System;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps the whole save in the player's cloud saved game.
/// </summary>
public static class SaveToCloud
{
	const string savedGameName = "savegame";

	/// <summary>
	/// Signs in, then asks which save to keep when the cloud already holds one (if askForCloudData
	/// is set), or else uploads the device save. A failed sign-in turns the cloud toggle off.
	/// The settings' cover is hidden when it ends.
	/// </summary>
	public static void Login(bool askForCloudData, SettingController settingController, ForceLoginPopup forceLoginPopup)
	{
		PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build());
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) => {
			if (!success) {
				settingController.cloudToggle.isOn = false;
				settingController.HideCover();
				return;
			}
			ReadCloudData((game, data) => {
				if (askForCloudData && data.Length > 0) {
					forceLoginPopup.ShowPopup(game.LastModifiedTimestamp.ToString("yyyy/MM/dd HH:mm"));
				} else {
					UseDeviceData();
				}
				settingController.HideCover();
			});
		});
	}

	/// <summary>
	/// Puts the cloud save in place of the device save and loads the first scene again.
	/// </summary>
	public static void UseCloudData()
	{
		ReadCloudData((game, data) => {
			SaveData.Import(Encoding.UTF8.GetString(data));
			SaveData.Save();
			SceneManager.LoadScene(0);
		});
	}

	public static void UseDeviceData()
	{
		OpenSavedGame(game => {
			PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, new SavedGameMetadataUpdate.Builder().Build(), Encoding.UTF8.GetBytes(SaveData.Export()),
				(status, updated) => { Debug.Log("Save to cloud: " + status); });
		});
	}

	public static void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
	}

	static void ReadCloudData(Action<ISavedGameMetadata, byte[]> callback)
	{
		OpenSavedGame(game => {
			PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, (status, data) => {
				if (status == SavedGameRequestStatus.Success) { callback(game, data); }
			});
		});
	}

	static void OpenSavedGame(Action<ISavedGameMetadata> callback)
	{
		PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(savedGameName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
			(status, game) => {
				if (status == SavedGameRequestStatus.Success) { callback(game); }
			});
	}
}
