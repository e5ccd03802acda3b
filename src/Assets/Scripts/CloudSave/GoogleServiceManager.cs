/*
 * A persistent singleton for Google Play Games. The first instance survives scene loads,
 * configures Play Games with saved games enabled, activates it as the Social platform, and starts
 * sign-in; any later copy destroys itself. connected stays false until the asynchronous
 * authentication callback reports success. Achievements and leaderboards go through the Social
 * API.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GoogleServiceManager : MonoBehaviour {

	public static GoogleServiceManager instance;

	void Awake(){
		if(instance == null){
			instance = this;
			DontDestroyOnLoad(this);
			Init();
		}else
			Destroy(gameObject);
	}

	public bool connected;

	void Init(){
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
        ConnectToGoogleService();
	}

	public void ConnectToGoogleService(){
		Social.localUser.Authenticate((bool success) => {
			connected = success;
		});
	}

	public void UnlockAchievement(string id){
        // A progress value of 100 reports the achievement as fully completed, and the result
        // callback is ignored.
        Social.ReportProgress(id, 100, success => {});
	}

	public void SubmitMaxFloorToLeaderboard(){
		
	}

	public void ShowAchievement(){
		Social.ShowAchievementsUI();
	}

	public void ShowLeaderboard(){
		Social.ShowLeaderboardUI();
	}
}
