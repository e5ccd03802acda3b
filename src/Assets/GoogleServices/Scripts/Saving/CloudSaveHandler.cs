/*
 * Handles one Google Play Games cloud save named "savegame" behind a blocker overlay.
 * OpenSavedGame opens it, and the callbacks then keep its metadata in gamedata, read its bytes
 * into cloudByte and compare cloud playtime with the local counter to set saveW and loadW. Save
 * and Load rely on those fields, so a successful open has to come first. Each request turns the
 * blocker on and its callback turns it off, on success or failure.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;

public class CloudSaveHandler: MonoBehaviour
{	
	public UILabel progressLabel;
	public UILabel saveInfo;
	public GameObject blocker;
	public GameObject saveSuccess;
	public GameObject loadSuccess;
	public GameObject saveWarning;
	public GameObject loadWarning;
	public GameObject btnSave;
	public GameObject btnLoad;

	public bool mainMenu;

	/// <summary>
	/// Playtime and time of the cloud save, filled from metadata on read or from the local counter
	/// on save; cloudPlayTime feeds the playtime text.
	/// </summary>
	private TimeSpan cloudPlayTime;
	private DateTime cloudSaveTime;
	public SaveData sd;

	/// <summary>
	/// Raw cloud bytes, held until ProceedLoad deserializes them.
	/// </summary>
	private byte[] cloudByte;
	/// <summary>
	/// Metadata of the opened slot, which SaveGame commits against.
	/// </summary>
	private ISavedGameMetadata gamedata;

	/// <summary>
	/// saveW marks cloud playtime at least equal to local, loadW marks it lower; each makes Save or
	/// Load show a warning first.
	/// </summary>
	private bool saveW;
	private bool loadW;

	public void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game) {
        if (status == SavedGameRequestStatus.Success) {
			this.gamedata = game;
			// handle reading or writing of saved game.
			LoadGameData (game);
		} else {
			if(blocker) blocker.SetActive(false);
		}
	}

	private void SaveGame (ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime) {
		cloudPlayTime = totalPlaytime;
		cloudSaveTime = DateTime.Now;
		if(blocker) blocker.SetActive(true);
		if(progressLabel) progressLabel.text = "Saving Game Progress";

		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

		SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
		builder = builder.WithUpdatedPlayedTime(cloudPlayTime)
			.WithUpdatedDescription("Saved game at " + cloudSaveTime);

		SavedGameMetadataUpdate updatedMetadata = builder.Build();
		savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
	}

	public void OnSavedGameWritten (SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			if(blocker) blocker.SetActive(false);
			// Hours are truncated, not wrapped at 24: 26 h 5 min 9 s shows as 26:05:09.
			string content = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)cloudPlayTime.TotalHours, cloudPlayTime.Minutes, cloudPlayTime.Seconds);
			saveSuccess.SetActive(true);
			saveInfo.text = "saved at " + content + " playtime";
		}
		else {
			if(blocker) blocker.SetActive(false);
		}
	}

	private void LoadGameData (ISavedGameMetadata game) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

		cloudSaveTime = game.LastModifiedTimestamp;
		cloudPlayTime = game.TotalTimePlayed;

		if(blocker) blocker.SetActive(true);
		if(progressLabel) progressLabel.text = "Reading Save Data";
        savedGameClient.ReadBinaryData (game, OnSavedGameDataRead);
	}

	public void OnSavedGameDataRead (SavedGameRequestStatus status, byte[] data) {
        if (status == SavedGameRequestStatus.Success) {
			cloudByte = data;
			if(blocker) blocker.SetActive(false);
			string content = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)cloudPlayTime.TotalHours, cloudPlayTime.Minutes, cloudPlayTime.Seconds);
			saveInfo.text = "saved at " + content + " playtime";
			// Example: cloud 00:50:00 against a local counter of 3600 s is lower, so only loading
			// warns.
			if(cloudPlayTime < TimeSpan.FromSeconds(GameDataManager.instance.timeCounter)) {
				saveW = false;
                loadW = true;
			}
            else {
                saveW = true;
                loadW = false;
			}
			// The main menu shows its own cloud panel; elsewhere the window is saveInfo's parent.
			if (mainMenu) MainMenu.instance.cloudsave.SetActive(true);
			else saveInfo.transform.parent.gameObject.SetActive(true);
		}
		else {
			if(blocker) blocker.SetActive(false);
		}
	}

	public void OpenSavedGame () {
		if (GoogleServiceManager.instance.connected) {
			if(blocker) blocker.SetActive(true);
			if(progressLabel) progressLabel.text = "Checking Save Data";
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			// Reads from the network only, and on conflicting versions keeps the one with the
			// longest playtime.
			savedGameClient.OpenWithAutomaticConflictResolution("savegame", DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);
		} else
		{
			// Without a connection only a connect attempt is made; nothing is opened in this call.
			GoogleServiceManager.instance.ConnectToGoogleService();
		}
	}

    public void Save()
    {
        if(saveW) saveWarning.SetActive(true);
        else ProceedSave();
    }

    public void ProceedSave()
    {
        // The warning is closed in case Save showed it.
        if(saveW) saveWarning.SetActive(false);
        sd.Save();
        // Playtime written to the cloud is the local counter in seconds.
        SaveGame(gamedata, sd.byteData, TimeSpan.FromSeconds(GameDataManager.instance.timeCounter));
    }

    public void Load()
    {
        if(loadW) loadWarning.SetActive(true);
        else ProceedLoad();
    }

    public void ProceedLoad()
    {
        if(loadW) loadWarning.SetActive(false);
        var rawData = sd.ConvertFromByte(cloudByte);
        sd.Load(rawData);
        if(loadSuccess) loadSuccess.SetActive(true);
    }
	
	public void CloseSaveInfo () {
		saveSuccess.SetActive(false);
	}

    public void CloseLoadInfo()
    {
        loadSuccess.SetActive(false);
        // Closing the load message also quits the application.
        Application.Quit();
    }

    public void CloseSaveWarning()
    {
        saveWarning.SetActive(false);
    }

    public void CloseLoadWarning()
    {
        loadWarning.SetActive(false);
    }

	public void QuitGame () {
		Application.Quit ();
	}

	public void CloseSaveWindow () {
		saveInfo.transform.parent.gameObject.SetActive(false);
	}

}
