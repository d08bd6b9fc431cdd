using UnityEngine;

#if UNITY_ANDROID
using GooglePlayGames;
using GooglePlayGames.BasicApi;
#endif

public class Achievement_Manager : MonoBehaviour {

	public static Achievement_Manager Instance
	{
		get
		{
			if (_instance == null
				&& GameObject.Find("Achievement_Manager"))
			{
				_instance = GameObject.Find("Achievement_Manager").GetComponent<Achievement_Manager>();
			}

			return _instance;
		}
	}

	static Achievement_Manager _instance = null;
	static System.Action<bool> avk;

	void Start () {
#if UNITY_ANDROID
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesPlatform.Activate ();	// 현재 플랫폼을 활성화 시켜줌 
#endif
	}

	public void Login() {
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate ((bool success) => {
				if (success) {
				}
			});
		}
	}

	public void ShowAchievement() {

		if (!Social.localUser.authenticated) {
			return;
		}

		Social.ShowAchievementsUI ();
		Invoke ("ReturnState", 20.0f);
	}

	public void ShowLeaderBoard() {

		if (!Social.localUser.authenticated) {
			return;
		}

#if UNITY_ANDROID
		((PlayGamesPlatform)Social.Active).ShowLeaderboardUI ();
#endif
	}
}
