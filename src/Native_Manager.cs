/*
 * Wraps Google Play Games for the game. Start configures and activates the platform with saved
 * games enabled, and the public methods sign in, show the achievement and leaderboard screens,
 * report scores and achievements, and save or load one cloud slot. Any action that needs a
 * signed-in user stores itself in m_LastWork and calls Login, whose callback replays that action
 * on success, or raises OnSaveWorkFail for a pending save or load on failure. Save and load share
 * one open callback, SavedGameOpened, which reads mSaving to choose between committing PlayerData
 * as JSON and reading the stored bytes. Callers set OnSaveWorkSuccess and OnSaveWorkFail before
 * starting a save or load.
 */
using UnityEngine;
using GooglePlayGames;

using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class Native_Manager : MonoBehaviour
{
    static Native_Manager _instance = null;

    /// <summary>
    /// Returns the component on an existing scene object named Native_Manager, or creates that
    /// object and adds the component if there is none. The result is cached in _instance, so later
    /// lookups skip the scene search.
    /// </summary>
    public static Native_Manager Instance
    {
        get{
            if(_instance == null){
                if(GameObject.Find("Native_Manager")){
                    _instance = GameObject.Find("Native_Manager").GetComponent<Native_Manager>();
                }
                else{
                    GameObject go = new GameObject("Native_Manager");
                    _instance = go.AddComponent(typeof(Native_Manager)) as Native_Manager;
                }
            }

            return _instance;
        }
    }
    public GUISkin skinn;

    /// <summary>
    /// Receives (data, null) after a load and (null, metadata) after a save, so a subscriber can
    /// tell the two apart by which argument is null.
    /// </summary>
    public System.Action<byte[],ISavedGameMetadata> OnSaveWorkSuccess;
    public System.Action OnSaveWorkFail;

    /// <summary>
    /// Holds the action to replay once Login succeeds. ShowAchievement, ShowLeaderBoard, SaveGame
    /// and LoadFromCloud set it when the user is not signed in, and Login's callback resets it to
    /// NONE.
    /// </summary>
    public LAST_WORK m_LastWork;
    /// <summary>
    /// Set to true when a Play Games screen is opened, and set back to false by ReturnState 20
    /// seconds later.
    /// </summary>
    bool GooglePlayState = false;

    // Start is called before the first frame update
    void Start()
    {
        // Saved games must be enabled here for SaveGame and LoadFromCloud to be able to open the
        // cloud slot.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
        .EnableSavedGames()
        .Build();

        PlayGamesPlatform.InitializeInstance(config);
        
        PlayGamesPlatform.DebugLogEnabled=false;
        // Activate makes Play Games the Social.Active platform, which every cast of Social.Active
        // to PlayGamesPlatform in this class depends on.
        PlayGamesPlatform.Activate();
    }
    public void Login(){
        // Only Android starts a sign-in. On iPhone nothing happens and m_LastWork stays set.
        if(Application.platform == RuntimePlatform.Android){
            Social.localUser.Authenticate((bool success) => {
                if(success){
                    // Replays the action that asked for sign-in. Because the user is now
                    // authenticated, that action proceeds instead of calling Login again.
                    if(m_LastWork != LAST_WORK.NONE){
                        if(m_LastWork == LAST_WORK.SHOW_ACHIEVEMENT){
                            ShowAchievement();
                        }
                        else if(m_LastWork == LAST_WORK.SHOW_LEADERBOARD){
                            ShowLeaderBoard();
                        }
                        else if(m_LastWork == LAST_WORK.SAVEGAME){
                            SaveGame();
                        }
                        else if(m_LastWork == LAST_WORK.LOADGAME){
                            LoadFromCloud();
                        }
                        m_LastWork = LAST_WORK.NONE;
                    }
                }
                else{
                    // On failure only a pending save or load is reported, through OnSaveWorkFail.
                    // Both callbacks are then cleared, so the caller must set them again before
                    // retrying. On success they are left in place for the replayed save or load.
                    if(m_LastWork != LAST_WORK.NONE){
                        if(m_LastWork == LAST_WORK.SHOW_ACHIEVEMENT){

                        }
                        else if(m_LastWork == LAST_WORK.SHOW_LEADERBOARD){
                        }
                        else if(m_LastWork == LAST_WORK.SAVEGAME){
                            if(OnSaveWorkFail != null){
                                OnSaveWorkFail();
                            }
                        }
                        else if(m_LastWork == LAST_WORK.LOADGAME){
                            if(OnSaveWorkFail != null){
                                OnSaveWorkFail();
                            }
                        }
                        m_LastWork = LAST_WORK.NONE;

                        OnSaveWorkFail = null;
                        OnSaveWorkSuccess = null;
                    }
                }
            });
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer){
        }
    }

    public void Logout(){
        // Signs out only when authenticated. The cast assumes Start has already activated Play
        // Games.
        if(Social.localUser.authenticated){
            ((GooglePlayGames.PlayGamesPlatform) Social.Active).SignOut();
        }
    }

    public bool IsLogin(){
        return Social.localUser.authenticated;
    }

    public void ReportAchievement(ACHIEVEMENT achieve){
        if(Application.platform == RuntimePlatform.Android){
            ReportAchAndroid(achieve);
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer){
            ReportAchiOS(achieve);
        }
    }

    /// <summary>
    /// When the user is not signed in, the request is stored and Login is started, and the screen
    /// opens from Login's callback once sign-in succeeds.
    /// </summary>
    public void ShowAchievement(){
        if(!Social.localUser.authenticated){
            m_LastWork = LAST_WORK.SHOW_ACHIEVEMENT;
            Login();
            return;
        }

        Social.ShowAchievementsUI();

        Invoke("ReturnState",20.0f);
        GooglePlayState = true;
    }
    void ReturnState(){
        GooglePlayState = false;
    }
    public void ReportBestScore(int score){
        // Unlike the show, save and load methods, score reports are dropped without starting a
        // sign-in when the user is not authenticated.
        if(!Social.localUser.authenticated){
            return;
        }

        if(Application.platform == RuntimePlatform.Android){
            Social.ReportScore(score, "YOUR_LEADERBOARD_ID_BEST_SCORE", (bool success) =>                 {
                    // handle success or failure
                });
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer){
            Social.ReportScore(score, "YOUR_LEADERBOARD_ID_BEST_SCORE", (bool success) =>                 {
                    // handle success or failure
                });
        }
    }

    public void ReportBestStage(int stage){
        if(!Social.localUser.authenticated){
            return;
        }

        // Reports the stage number to its own leaderboard, through the same call that
        // ReportBestScore uses.
        if(Application.platform == RuntimePlatform.Android){
            Social.ReportScore(stage, "YOUR_LEADERBOARD_ID_BEST_STAGE", (bool success) =>                 {
                    // handle success or failure
                });
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer){
            Social.ReportScore(stage, "YOUR_LEADERBOARD_ID_BEST_STAGE", (bool success) =>                 {
                    // handle success or failure
                });
        }
    }

    public void ReportBestCellNum(int score){
    }

    public void ReportBestSuperCellNum(int score){
    }

    public void ShowLeaderBoard(){
        if(!Social.localUser.authenticated){
            m_LastWork = LAST_WORK.SHOW_LEADERBOARD;
            Login();
            return;
        }

        ((GooglePlayGames.PlayGamesPlatform)Social.Active).ShowLeaderboardUI();

        GooglePlayState = true;
        Invoke("ReturnState",20.0f);
    }

    public void BuyItem(INAPP_ITEM item){
        if(Application.platform == RuntimePlatform.Android){
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer){
        }
    }

    /// <summary>
    /// Reporting 100 percent progress unlocks the achievement in one step. Nothing is sent when the
    /// user is not signed in.
    /// </summary>
    void ReportAchAndroid(ACHIEVEMENT achieve)
    {
        if(!Social.localUser.authenticated){
            return;
        }

        string achievementId = string.Empty;
        Debug.Log("업적보고 : " + achieve);
        achievementId = GetAchieveIDandroid(achieve);

        Social.ReportProgress(achievementId, 100.0f, (bool success) => {
                    // handle success or failure
                    if(success){
                    }
                });
    }

    /// <summary>
    /// Maps each achievement value to its ID string. A value without a case returns the empty
    /// string.
    /// </summary>
    string GetAchieveIDandroid(ACHIEVEMENT achieve){
        string id = string.Empty;

        switch (achieve){
            case ACHIEVEMENT.Cell_128:
                id = "YOUR_ACHIEVEMENT_ID_128";
                break;
            case ACHIEVEMENT.Cell_256:
                id = "YOUR_ACHIEVEMENT_ID_256";
                break;
            case ACHIEVEMENT.Cell_512:
                id = "YOUR_ACHIEVEMENT_ID_512";
                break;
            case ACHIEVEMENT.Cell_1024:
                id = "YOUR_ACHIEVEMENT_ID_1024";
                break;
            case ACHIEVEMENT.Cell_2048:
                id = "YOUR_ACHIEVEMENT_ID_2048";
                break;
            case ACHIEVEMENT.Cell_4096:
                id = "YOUR_ACHIEVEMENT_ID_4096";
                break;
            case ACHIEVEMENT.Score_2000:
                id = "YOUR_ACHIEVEMENT_ID_SCORE_2000";
                break;
            case ACHIEVEMENT.Score_3000:
                id = "YOUR_ACHIEVEMENT_ID_SCORE_3000";
                break;
            case ACHIEVEMENT.Score_5000:
                id = "YOUR_ACHIEVEMENT_ID_SCORE_5000";
                break;
            case ACHIEVEMENT.Score_7000:
                id = "YOUR_ACHIEVEMENT_ID_SCORE_7000";
                break;
            case ACHIEVEMENT.Score_10000:
                id = "YOUR_ACHIEVEMENT_ID_SCORE_10000";
                break;
            case ACHIEVEMENT.Score_20000:
                id = "YOUR_ACHIEVEMENT_ID_SCORE_20000";
                break;
            case ACHIEVEMENT.SuperCell_2:
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_2";
                break;
            case ACHIEVEMENT.SuperCell_4:
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_4";
                break;
            case ACHIEVEMENT.SuperCell_8:
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_8";
                break;
            case ACHIEVEMENT.SuperCell_16:
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_16";
                break;
            case ACHIEVEMENT.SuperCell_32:
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_32";
                break;
            case ACHIEVEMENT.SuperCell_64:
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_64";
                break;
            case ACHIEVEMENT.SuperCell_128:
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_128";
                break;
            case ACHIEVEMENT.SuperCell_256:   
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_256";
                break;
            case ACHIEVEMENT.SuperCell_512:   
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_512";
                break;
            case ACHIEVEMENT.SuperCell_1024:
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_1024";
                break;
            case ACHIEVEMENT.SuperCell_2048:
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_2048";
                break;
            case ACHIEVEMENT.SuperCell_4096:
                id = "YOUR_ACHIEVEMENT_ID_SUPERCELL_4096";
                break;
        }

        return id;
    }

    void ReportAchiOS(ACHIEVEMENT achieve)
    {
        if(!Social.localUser.authenticated){
            return;
        }

        string achievementId = string.Empty;
        // Looks the ID up in the same table the Android path uses, then reports full progress.
        achievementId = GetAchieveIDandroid(achieve);

        Social.ReportProgress(achievementId, 100.0f, (bool success) => {
                    // handle success or failure
                    if(success){
                    }
                });
    }

    /// <summary>
    /// Returns the empty string for every input.
    /// </summary>
    string GetAchieveIDiOS(ACHIEVEMENT achieve){
        string id = string.Empty;

        return id;
    }


	/// <summary>
	/// Tells SavedGameOpened whether the open came from SaveGame (true) or LoadFromCloud (false).
	/// It is read when the open completes, so only one save or load should be in flight at a time.
	/// </summary>
	bool mSaving;
	
	/// <summary>
	/// Opens the slot named savegame and resolves conflicts automatically with the unmerged
	/// version. The write itself happens in SavedGameOpened and finishes in SavedGameWritten.
	/// </summary>
	public void SaveGame() {
        string fileName = "savegame";

        if(!Social.localUser.authenticated){
            m_LastWork = LAST_WORK.SAVEGAME;
            Login();
            return;
        }

		mSaving = true;
		Debug.Log("Saving progress to the cloud...");
		((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(
			fileName,
			DataSource.ReadCacheOrNetwork,
			ConflictResolutionStrategy.UseUnmerged,
			SavedGameOpened);
	}
	
	/// <summary>
	/// Opens the same slot as SaveGame. The read continues in SavedGameOpened and finishes in
	/// SavedGameLoaded.
	/// </summary>
	public void LoadFromCloud() {
        string fileName = "savegame";

        if(!Social.localUser.authenticated){
            m_LastWork = LAST_WORK.LOADGAME;
            Login();
            return;
        }

		mSaving = false;
		Debug.Log("Load from the cloud...");
		((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(
			fileName,
			DataSource.ReadCacheOrNetwork,
			ConflictResolutionStrategy.UseUnmerged,
			SavedGameOpened);
	}

	/// <summary>
	/// Shared callback for both opens. If the open fails, it logs a warning and raises
	/// OnSaveWorkFail.
	/// </summary>
	public void SavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game) {
		// handle results
		if (status == SavedGameRequestStatus.Success) {
            if (mSaving) {
                // handle saving game data
                Debug.Log("Saving to " + game);
                // The save payload is PlayerData serialized to JSON and encoded as UTF-8 bytes.
                // The slot's metadata records the total play time and the current local time.
                byte[] savedData = System.Text.Encoding.UTF8.GetBytes(PlayerData.instance.ToJson());
                System.TimeSpan playedTime = PlayerData.instance.TotalPlayTime;
                SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder()
                    .WithUpdatedPlayedTime(playedTime)
                    .WithUpdatedDescription("Saved Game at " + System.DateTime.Now);

                SavedGameMetadataUpdate metadataUpdate = builder.Build();
                ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, metadataUpdate, savedData, SavedGameWritten);
            }
            else {
                // handle loading game data
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, SavedGameLoaded);
            }
        } else {
            Debug.LogWarning("Error opening game: " + status);

            if(OnSaveWorkFail!=null){
                OnSaveWorkFail();
            }
        }
	}
	
	public void SavedGameLoaded(SavedGameRequestStatus status, byte[] data) {
		if (status == SavedGameRequestStatus.Success) {
            Debug.Log("SaveGameLoaded, success=" + status);
            // The raw bytes are passed to OnSaveWorkSuccess unchanged, and the subscriber decodes
            // them.
            ProcessCloudData(data);

            if(OnSaveWorkSuccess!=null){
                OnSaveWorkSuccess(data,null);
            }
        } else {
            Debug.LogWarning("Error reading game: " + status);

            if(OnSaveWorkFail!=null){
                OnSaveWorkFail();
            }
        }
	}
	
	public void SavedGameWritten (SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
            Debug.Log("Game " + game.Description + " written");
            if(OnSaveWorkSuccess!=null){
                OnSaveWorkSuccess(null,game);
            }
        } else {
            Debug.LogWarning("Error saving game: " + status);

            if(OnSaveWorkFail!=null){
                OnSaveWorkFail();
            }
        }
	}	

	/// <summary>
	/// A null array means the slot has never been written. Otherwise the method only writes a log
	/// line.
	/// </summary>
	void ProcessCloudData(byte[] cloudData) {
        if (cloudData == null) {
            Debug.Log("No data saved to the cloud yet...");
            return;
        }
        Debug.Log("Decoding cloud data from bytes.");
    }

    public static string GetVersionString()
    {
        return Application.version;
    }

    /// <summary>
    /// Boxes quantity and price as Java Integer and Double objects and passes them, with the string
    /// fields, to a static iapLogEvent method of an Android helper class. It therefore works only
    /// where the Android Java bridge exists.
    /// </summary>
    public static void PurchaseLog(string productID, string productName,
        string category,int quantity,double price,string currency, string transactionID)
    {
        AndroidJavaObject iQuantity = new AndroidJavaObject("java.lang.Integer", quantity);
        AndroidJavaObject dPrice = new AndroidJavaObject("java.lang.Double", price);
        AndroidJavaClass javaClass = new AndroidJavaClass("net.lorvoro.beat2048.LorvoroHelper");
        javaClass.CallStatic("iapLogEvent", productID, productName, category, iQuantity, dPrice, currency, transactionID);
    }

    /// <summary>
    /// Always returns A.
    /// </summary>
    public static string GetTypeAB()
    {
        return "A";
    }
}
