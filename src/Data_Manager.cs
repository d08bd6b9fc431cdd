/*
 * Serves as the scene-wide hub of a board game whose cells carry power-of-two numbers from 2 to
 * 4096. It is a MonoBehaviour singleton reached through Instance, and it holds score, coins, sound
 * switches, per-number cell statistics and the classic-mode save file, and links the other
 * managers. Awake loads tables and fills the position lists, then Init calls Initialize, which
 * restores settings, loads either the classic save or the stage layout from m_StageData, and
 * rebuilds animator hashes. During play, AddScore, AddCoin and Play_SFX feed the UI and audio.
 * GameOver starts a coroutine chain that picks between the continue window, the end-of-game score
 * sequence and the result windows. Progress lives in PlayerPrefs, in PlayerData and in a JSON file
 * under persistentDataPath, and static helpers send analytics events.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;

public class Data_Manager : MonoBehaviour, IInit {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, and Instance returns it, so it is null before Awake
	/// runs and after this object is destroyed.
	/// </summary>
	private static Data_Manager _instance;

	// data db
	public GameDataObject gamedata;

	[Header("WINDOW")]
	public GameObject m_DailyRewardWindow;

	public GameObject m_StorePopup;
	public GameObject m_ItemStorePopup;

	public CollectionGetPopup m_CollectionGetPopup;
	public CollectionPreviewPopup m_CollectionPreviewPopup;

	[Header("SOUND")]
	public AudioClip[] SFX;
	public AudioSource Audio;
	public AudioSource AudioBGM;
	public Transform SoundManagerParent;

	public SOUND_SET m_Current_Sound_Set;

	[Header("MANAGER")]
	public BGPanel_Manager		m_BGPanel_Manager;
	public BlockCreate_Manager	m_BlockCreate_Manager;
	public Touch_Manager		m_Touch_Manager;
	public Button_Manager		m_Button_Manager;
	public Sound_Manager		m_Sound_Manager;
	public Mission_Manager		m_Mission_Manager;
	public Particle_Manager		m_Particle_Manager;
	public Game_Manager			m_Game_Manager;

	[Header("SCORE")]
	public int m_Score = 0;
	public List<int> m_StageScore = null;
	public List<int> m_StageStar = null;
	public GameObject m_ScoreDummyPosition;
	public GameObject m_StageScoreDummyPosition;
	public StageData m_StageData = null;

	public UIClassicInfo m_TopInfo_Classic = null;
	public UIStageInfo m_TopInfo_Stage = null;

	[Header("COIN")]
	public int m_Coin = 0;
	public int m_GetCoin = 0;
	public Animator m_Label_MainCoinAnimator;
	public TextMeshProUGUI m_Label_MainCoin;
	public TextMeshProUGUI m_Label_DailyMissionCoin;
	public TextMeshProUGUI m_Label_ItemStoreCoin;
	public GameObject m_CoinGlow;
	public Transform itemContainPosition;

	// create
	[Header("CREATE")]
	public bool isExistHighNum256 = false;
	public bool isExistHighNum1024 = false;

	// gameover
	[Header("GAMEOVER")]
	public bool isResultEnd = false;
	public bool isGameOver = false;
	public bool isWarning = false;

	/// <summary>
	/// Continues used in the current game; GameOverText stops offering the continue window once it
	/// reaches 11, and it is saved and restored with classic progress.
	/// </summary>
	public int m_Continue_Count = 0;

	public GameObject m_GameOver_Text;
	public GameObject m_GameOver_Window;
	public int m_currentHighestNum;
	public GameObject m_Result_Window;

	public GameObject m_ResultStage_Window;

	public GameObject m_PopupClear;

	// coinpull
	[Header("COIN")]
	public Transform m_CoinParent;
	public GameObject m_CoinFly;
	public TextMeshProUGUI m_AddCoinText;
	public Animator m_AddCoinAnimation;

	// Loading popup
	[Header("LOADING")]
	public GameObject m_LoadingScreen;
	public GameObject m_startStageAction;	// 임시 연출처리용

	//Popup open
	[Header("POPUP_ANIMATION")]
	public GameObject m_PopupOpenObj;
	public GameObject m_PopupCloseObj;

	public Animator m_Popup_Open_Animator;
	public Animator m_Popup_Close_Animator;

	/// <summary>
	/// Records whether the running animation on the shared popup animators is an open or a close;
	/// PopupAnimationEnd reads it to decide whether to hide the object.
	/// </summary>
	private POPUP_ANIM_STATE popup_state = POPUP_ANIM_STATE.NONE;

	public Animator m_WarningMove5;

	public bool isNightMode = false;

	public MENU_STATE state;

	public int lastHighScore;

	public bool tempCreate = false;
	public string timeCost;
	/// <summary>
	/// Seconds of play restored from a classic save; ShowEndingPopup adds the Stopwatch time to it
	/// to get the total.
	/// </summary>
	public float m_CurrentSecond = 0;

	public Transform[] m_EndingCellPos;
	public GameObject m_EndingCell;

	public GameObject m_EndingPopUp;
	public bool isPopupAnimating = false;

	#region ANIM_OBJECT
	public int[] m_Face_Anim_Name;
	public int[] m_Eye_Anim_Name;
	public int[] m_Mouth_Anim_Name;

	public int[] m_Face_Anim_Name_B;
	public int[] m_Eye_Anim_Name_B;
	public int[] m_Mouth_Anim_Name_B;

	public int[] m_Face_Hidden_Anim_Name;
	public int[] m_Eye_Hidden_Anim_Name;
	public int[] m_Mouth_Hidden_Anim_Name;

	public bool isLoadGameResultOn = false;
	public Camera NGUI_Camera;
	#endregion

	// BeatSound
	[Header("2048 BEAT")]
	public AudioSource[] m_BeatSound;
	public TextMeshProUGUI m_GameSceneAlbumTitle;

	[Header("TUTORIAL")]
	public Transform TutorialRoot;

	#region ETC

	[Header("ETC")]
	public bool isNotification;

	public Transform m_IdleAnim_Transform = null;

	// Watching Video
	public VIDEO_STATE videoState = VIDEO_STATE.NONE;

	public bool isPause = false;

	public GameObject m_StatsNewMark;

	public Dictionary<string, int> gameSettingDict;

	/// <summary>
	/// Static counter that GameOverSequence resets to 0 before it walks the panels; the sequence
	/// then waits until it reads 0 again.
	/// </summary>
	public static int CountGameOverScoreAction = 0;

	public bool continueTest = false;
	public bool balanceTest = false;

	#endregion

	#region SCORE_ANIMATION
	[Header("SCORE_ANIMATION")]
	Vector3 ScoreAnimOriginPos;
	int scoreJumpAnimHash = 0;
	int scoreZoomAnimHash = 0;
	int actionHash = 0;
	#endregion

	/// <summary>
	/// Guards SyncCoinLabel so that only one copy of that coroutine runs at a time.
	/// </summary>
	private bool isSyncCoin = false;

	public bool isSFXOn = true;
	public bool isBGMOn = true;

	public bool isLeaderSFX = false;
	public bool isMultipleSFX = false;
	public bool isSecondLeaderSFX = false;

	struct SFXStruct {
		public SFX sfx;
		public bool[] state;
	}

	private List<SFXStruct> sfxList = new List<SFXStruct>();

	/// <summary>
	/// Sounds chosen by the state-array overload of Play_SFX for PlayCombineSFX to play; NONE means
	/// nothing is chosen.
	/// </summary>
	SFX leaderSfx = global::SFX.NONE;
	SFX secondSfx = global::SFX.NONE;
    /// <summary>
    /// Filled in Initialize with 12 descending values, one per number slot.
    /// </summary>
    public int[] SuperCellLimit;

	public GameObject DummyPositon_Left = null;
	public GameObject DummyPositon_Right = null;
	public GameObject DummyPositon_Up = null;
	public GameObject DummyPositon_Down = null;

	private Transform OriginParent;
	/// <summary>
	/// PopupOpen and PopupClose store the popup being animated and its original parent here, so
	/// only one popup can be moved at a time; PopupAnimationEnd puts it back.
	/// </summary>
	private Transform AnimateObj;
	private Vector3 PopupOriginPos;

	private GAMESCENE_DATA m_GameSceneData;
	public bool isContinueGame;
	public int m_dragCount;
	public bool m_isMoveOver;
	public bool m_isTimeBombOver;
	public bool m_isBoardFullOver;
	public bool cannotMove;
	public Dictionary<int, int> flagGroup;
	public Dictionary<int, int> flagGroupComplete;
	public bool isBlokingAction;
	public int stageLevel;
	public static bool isSceneLoading;
	public RandomBoxInfo tempRandomboxInfo;

	/// <summary>
	/// Extra score entries kept with the classic save; LoadGameData and LoadGameStageData add each
	/// one to m_Score after loading.
	/// </summary>
	public List<int> TempAddScore = new List<int>();

	/// <summary>
	/// Requests queued by the SFXPlayData overload of Play_SFX and drained in Update; sfxQueueCount
	/// tracks how many are waiting.
	/// </summary>
	private Queue<SFXPlayData> sfxQueue = new Queue<SFXPlayData>(32);
	private int sfxQueueCount = 0;

	public bool TestPrevent = true;

	#region STATS
	[Header("STATS")]
	public int[] m_GetNumCell = new int[12];
	public bool[] isSuperCell = new bool[12];

	/// <summary>
	/// Measures play time from Initialize; SaveGameData stores its seconds and ShowEndingPopup adds
	/// them to m_CurrentSecond.
	/// </summary>
	public Stopwatch timer = new Stopwatch();

	/// <summary>
	/// Live count of cells per number slot, changed by BeatSoundAdd and BeatSoundRemove and reset
	/// to zeros in Initialize.
	/// </summary>
	public int[] Cell_Count = new int[12];

	/// <summary>
	/// Offset tables filled by CorrectionAdd, one entry per animation slot; the NGUI list holds the
	/// same kinds of offsets on a much larger scale.
	/// </summary>
	public List<Pos_Corrention> m_Emotion_Corrention_List = new List<Pos_Corrention>();
	public List<Pos_Corrention> m_NGUI_Emotion_Corrention_List = new List<Pos_Corrention>();
	public Color colorBlack = new Color(0.25f, 0.25f, 0.25f, 1.0f);
	public Color colorWhite = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	#endregion

	#region CustomSingletons
	/// <summary>
	/// Awake overwrites this with gamedata.MaxStage, so the initializer only holds until the first
	/// Data_Manager wakes.
	/// </summary>
	public static int MAX_STAGE = 210;
	public static int STAR_INTERVAL = 20;
#endregion

	/// <summary>
	/// Native functions bound through "__Internal", which resolves them from the app's own
	/// statically linked binary.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern void FacebookEvent(string log);

	[DllImport ("__Internal")]
	private static extern void FacebookEvent2(string log, string json);

	[DllImport ("__Internal")]
	private static extern void FacebookEventPurchase(double amount, string currency, string json);

	public void tempButton() {
		tempCreate = !tempCreate;
	}

	//-------------------------------------------------------

	// Unity 기본 함수

	void Awake() {

		// Instance is set first so that the steps below, and any component whose Start runs later,
		// can reach this object.
		_instance = this;

		// The static limit is replaced by the value from the data asset on every Awake.
		MAX_STAGE = gamedata.MaxStage;

		// Reads the creation level table from a Resources text asset as JSON and hands it to the
		// block creation manager; if the asset is missing, Resources.Load returns null and reading
		// its text throws.
		TextAsset creationTableAsset = Resources.Load<TextAsset>("CreationLevelTable");
		m_BlockCreate_Manager.creationTable = JsonUtility.FromJson<CreationLevelTable>(creationTableAsset.text);

		gameSettingDict = gamedata.GetDictionary();

		// The stats arrays are recreated with 12 slots before Initialize fills them from
		// PlayerPrefs.
		isSuperCell = new bool[12];
		m_GetNumCell = new int[12];
		CorrectionAdd();

		RequestInterstitial();
	}

	void Start() {

		// Sets the tween baseline equal to the stored balance so that the first AddCoin animates
		// from the real count.
		m_LastCoin = m_Coin = PlayerData.instance.Coin;
	}

	/// <summary>
	/// Shows the banner, waits one second, stops the platform activity indicator and shows the
	/// banner once more.
	/// </summary>
	private IEnumerator CheckSceneLoad() {
		ShowBannerView();
		yield return new WaitForSeconds( 1.0f );
		Handheld.StopActivityIndicator();

		ShowBannerView();
		yield break;
	}

	void ShowBannerView() {
        Ads_Manager.Instance().ShowBannerView();
    }

    void RequestBannerView() {
        Ads_Manager.Instance().RequestBanner();
    }
    void RequestInterstitial() {
        Ads_Manager.Instance().RequestInterstitial();
    }

		/// <summary>
		/// Zeroes only the stored high score and the twelve per-number counters in PlayerPrefs; the
		/// arrays in memory keep their values until Initialize reads the keys again.
		/// </summary>
		void ResetData()
		{
			PlayerPrefs.SetInt( "HighScore", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_2", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_4", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_8", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_16", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_32", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_64", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_128", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_256", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_512", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_1024", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_2048", 0 );
			PlayerPrefs.SetInt( "GetNum_Cell_4096", 0 );
		}

	/// <summary>
	/// Entry point through IInit. The order matters because LoadXml compares the counters that
	/// Initialize has just read from PlayerPrefs against the super-cell thresholds.
	/// </summary>
	public void Init() {
		Application.targetFrameRate = 60;
		Initialize();
		LoadXml();

		// Clears the first-play flag on the first run, so later runs read 0.
		int firstPlay = PlayerPrefs.GetInt("isFirstPlay", 1);
		if (firstPlay == 1) {
			PlayerPrefs.SetInt("isFirstPlay", 0);
		}

		// The coroutine runs alongside the rest of Init, so the sound manager is set up before the
		// banner's one-second wait ends.
		StartCoroutine("CheckSceneLoad");

		m_Sound_Manager.Init();

		isResultEnd = false;
	}

	public void Initialize() {
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Ads_Manager.Instance();


		// Counts entries into this scene; CheckGiftPopup compares this running total with the
		// count saved at the last gift popup.
		int TotalPlayed = PlayerPrefs.GetInt("TotalPlayTime", 0);
		TotalPlayed++;
		PlayerPrefs.SetInt("TotalPlayTime", TotalPlayed);

		// Classic mode resumes from the save file when one can be read; LoadDataCheck parses it
		// once to test it, and LoadGameData parses it again to apply it.
		if (MainSceneScript.mode == GameMode.Classic) {

			// Get GameSceneData
			if(LoadDataCheck ()) {
				LoadGameData ();

				// 이어하기
				isContinueGame = true;
			}
			else {
				// 이어하기 없음
				isContinueGame = false;
			}

			m_TopInfo_Classic.gameObject.SetActive(true);
			m_TopInfo_Stage.gameObject.SetActive(false);

			// A fresh classic game first offers a tutorial and shows the gift popup only when none
			// opened. CheckTutorialClassic also advances the classic play counter, so it runs only
			// for new games.
			if(!isContinueGame && !CheckTutorialClassic()) {
				CheckGiftPopup();
			}
		}
		else if(MainSceneScript.mode == GameMode.Stage) {
			// Stage mode needs m_StageData already loaded, because LoadGameStageData reads its
			// scores and cells.
			LoadGameStageData(false);

			// The gift check waits until the mission popup closes, and it is skipped when that
			// stage opens a tutorial.
			m_Button_Manager.m_MissionStage_Obj.GetComponent<MissionStagePopup>().onCloseEvent = () => {
				if (!CheckTutorial()) {
					CheckGiftPopup();
				}
			};
			m_Button_Manager.m_MissionStage_Obj.SetActive(true);
		}

		SuperCellLimit = new int[] { 600, 500, 400, 200, 100, 50, 30, 20, 16, 12, 8, 4 };

		// The play timer restarts here, so a resumed classic game adds the saved m_CurrentSecond
		// to it for the total time.
		timer.Reset();
		timer.Start();

		Cell_Count = new int[12];

		state = MENU_STATE.NONE;

		// Holds the stored best from before this game; the classic label shows the same stored
		// value.
		lastHighScore = PlayerPrefs.GetInt( "HighScore", 0 );

		//[Num Cell Count Init]
		m_GetNumCell[0] = PlayerPrefs.GetInt( "GetNum_Cell_2", 0 );
		m_GetNumCell[1] = PlayerPrefs.GetInt( "GetNum_Cell_4", 0 );
		m_GetNumCell[2] = PlayerPrefs.GetInt( "GetNum_Cell_8", 0 );
		m_GetNumCell[3] = PlayerPrefs.GetInt( "GetNum_Cell_16", 0 );
		m_GetNumCell[4] = PlayerPrefs.GetInt( "GetNum_Cell_32", 0 );
		m_GetNumCell[5] = PlayerPrefs.GetInt( "GetNum_Cell_64", 0 );
		m_GetNumCell[6] = PlayerPrefs.GetInt( "GetNum_Cell_128", 0 );
		m_GetNumCell[7] = PlayerPrefs.GetInt( "GetNum_Cell_256", 0 );
		m_GetNumCell[8] = PlayerPrefs.GetInt( "GetNum_Cell_512", 0 );
		m_GetNumCell[9] = PlayerPrefs.GetInt( "GetNum_Cell_1024", 0 );
		m_GetNumCell[10] = PlayerPrefs.GetInt( "GetNum_Cell_2048", 0 );
		m_GetNumCell[11] = PlayerPrefs.GetInt( "GetNum_Cell_4096", 0 );

		if (MainSceneScript.mode == GameMode.Classic) {
			m_TopInfo_Classic.highScore.text = string.Empty + PlayerPrefs.GetInt( "HighScore", 0 );
		}

		isExistHighNum256 = false;
		isExistHighNum1024 = false;

		isGameOver = false;

		// Balance and tween baseline come from PlayerData, and all three coin labels are set
		// directly, without a tween.
		m_LastCoin = m_Coin = PlayerData.instance.Coin;

		m_Label_MainCoin.text = m_Coin + string.Empty;
		m_Label_DailyMissionCoin.text = m_Coin + string.Empty;
		m_Label_ItemStoreCoin.text = m_Coin + string.Empty;

		// === [Save Value Check]===

		if ( PlayerPrefs.GetInt( "NIGHT_STATE", 0 ) == 1 )
			isNightMode = true;
		else isNightMode = false;
		m_Button_Manager.SetNightMode(true);

		// Stored switches default to on when their keys are missing, and the volumes are set to
		// full or silent to match. SetBeatSound below copies isBGMOn onto the beat sources, so it
		// must follow this read.
		if ( PlayerPrefs.GetInt( "BGM_STATE", 1 ) == 1 )
			isBGMOn = true;
		else isBGMOn = false;

		if ( PlayerPrefs.GetInt( "SFX_STATE", 1 ) == 1 )
			isSFXOn = true;
		else isSFXOn = false;

		if(isBGMOn)
			AudioBGM.volume = 1.0f;
		else AudioBGM.volume	= 0.0f;

		if(isSFXOn)
			Audio.volume = 1.0f;
		else Audio.volume		= 0.0f;
		// ======================

		SetBeatSound();
		m_currentHighestNum = 0;

		//======Ani Init=======
		m_Face_Anim_Name		= new int[14];
		m_Eye_Anim_Name			= new int[14];
		m_Mouth_Anim_Name		= new int[14];

		m_Face_Anim_Name_B = new int[14];
		m_Eye_Anim_Name_B = new int[14];
		m_Mouth_Anim_Name_B = new int[14];

		m_Face_Hidden_Anim_Name = new int[14];
		m_Eye_Hidden_Anim_Name = new int[14];
		m_Mouth_Hidden_Anim_Name = new int[14];

		// Builds 14 animator state hashes per part from the numbers returnBlockNum gives; for
		// example, i = 3 produces Face_16, Face_Hidden_16 and Face_16_B.
		for ( int i = 0 ; i < 14 ; ++i ) {
			string tempFace		= "Face_" + returnBlockNum( i );
			string tempEye		= "Eye_" + returnBlockNum( i );
			string tempMouth	= "Mouth_" + returnBlockNum( i );

			string tempFaceHiddens = "Face_Hidden_" + returnBlockNum(i);
			string tempEyeHidden = "Eye_Hidden_" + returnBlockNum(i);
			string tempMouthHidden = "Mouth_Hidden_" + returnBlockNum(i);

			m_Face_Anim_Name[ i ]	= Animator.StringToHash( tempFace );
			m_Eye_Anim_Name[ i ]	= Animator.StringToHash( tempEye );
			m_Mouth_Anim_Name[ i ]	= Animator.StringToHash( tempMouth );

			m_Face_Hidden_Anim_Name[i] = Animator.StringToHash(tempFaceHiddens);
			m_Eye_Hidden_Anim_Name[i] = Animator.StringToHash(tempEyeHidden);
			m_Mouth_Hidden_Anim_Name[i] = Animator.StringToHash(tempMouthHidden);

			//B Type
			string tempFace_B = "Face_" + returnBlockNum(i) + "_B";
			string tempEye_B = "Eye_" + returnBlockNum(i) + "_B";
			string tempMouth_B = "Mouth_" + returnBlockNum(i) + "_B";

			m_Face_Anim_Name_B[i] = Animator.StringToHash(tempFace_B);
			m_Eye_Anim_Name_B[i] = Animator.StringToHash(tempEye_B);
			m_Mouth_Anim_Name_B[i] = Animator.StringToHash(tempMouth_B);
		}

		// The saved beat selection is cast straight to SOUND_SET, with 0 when the key is missing.
		m_Current_Sound_Set		= ( SOUND_SET )PlayerPrefs.GetInt( "SELECTED_BEAT", 0 );

		CorrectionAdd();

		// NOTIFICATION_STATE defaults to 1, so notifications count as on until they are turned
		// off.
		isNotification = PlayerPrefs.GetInt("NOTIFICATION_STATE", 1) == 1 ? true : false;

		// Trigger hashes are computed once here; AddScore passes actionHash to the score
		// animators, so AddScore relies on Initialize having run.
		scoreJumpAnimHash = Animator.StringToHash("ScoreAddJumpingAnimation");
		scoreZoomAnimHash = Animator.StringToHash("ScoreAddZoomAnimation");
		actionHash = Animator.StringToHash("action");

		FirstCheckStats();
	}

	/// <summary>
	/// Shows the reward gift popup when at least five scene entries have passed since the count
	/// saved under LastGiftpopup and a reward video is ready. For example, TotalPlayTime 12 against
	/// LastGiftpopup 7 passes, but 11 does not. This method only reads that key.
	/// </summary>
	void CheckGiftPopup() {
		int totalPlayedCount = PlayerPrefs.GetInt("TotalPlayTime", 0);
		int lastGiftPopup = PlayerPrefs.GetInt("LastGiftpopup", 0);

		if (totalPlayedCount >= lastGiftPopup + 5) {
			if (Ads_Manager.Instance().IsRewardVideoLoaded()) {
				m_Button_Manager.m_RewardGiftPopup.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Sets each child AudioSource under SoundManagerParent to full volume or silence to match
	/// isBGMOn. The bound childCount - 1 leaves the last child unchanged, and each visited child
	/// must carry an AudioSource.
	/// </summary>
	public void SetBeatSound() {

		for ( int i = 0 ; i < SoundManagerParent.childCount - 1 ; ++i ) {

			var beatSource = SoundManagerParent.GetChild( i ).GetComponent<AudioSource>();

			if ( isBGMOn == true )
				beatSource.volume = 1.0f;
			else beatSource.volume = 0.0f;
		}
	}

	/// <summary>
	/// During a game only the beat sources follow the switch. On the main screen, the main BGM
	/// source follows it when selectedBgm is -1; otherwise the beat sources do.
	/// </summary>
	public void SetMainBGMVolume() {

		if (MainSceneScript.isGameStarted == true) {
			SetBeatSound();
			return;
		}

		if (PlayerData.instance.selectedBgm == -1) {
			Instance.m_Sound_Manager.m_MainBGM.volume = (isBGMOn == true) ? 1 : 0;
		}
		else SetBeatSound();
	}

	/// <summary>
	/// Cell_Count is indexed through returnArrayNum, so a number outside 2..4096 is counted in slot
	/// 0 together with the 2 cells.
	/// </summary>
	public void BeatSoundAdd( int num ) {
		Cell_Count[ returnArrayNum( num ) ]++;
	}

	/// <summary>
	/// Undoes BeatSoundAdd for the same number slot.
	/// </summary>
	public void BeatSoundRemove( int num ) {
		Cell_Count[ returnArrayNum( num ) ]--;

		if ( Cell_Count[ returnArrayNum( num ) ] == 0 ) {
			Cell_Count[ returnArrayNum( num ) ] = 0;
		}
	}

	/// <summary>
	/// Maps a power of two from 2 to 4096 to its slot 0 to 11, which is its base-2 logarithm minus
	/// one; 256 gives 7. Any other value, including 0, falls through to 0.
	/// </summary>
	int returnArrayNum( int num ) {
		int returnNum = 0;

		if ( num == 2 )
			returnNum = 0;
		else if ( num == 4 )
			returnNum = 1;
		else if ( num == 8 )
			returnNum = 2;
		else if ( num == 16 )
			returnNum = 3;
		else if ( num == 32 )
			returnNum = 4;
		else if ( num == 64 )
			returnNum = 5;
		else if ( num == 128 )
			returnNum = 6;
		else if ( num == 256 )
			returnNum = 7;
		else if ( num == 512 )
			returnNum = 8;
		else if ( num == 1024 )
			returnNum = 9;
		else if ( num == 2048 )
			returnNum = 10;
		else if ( num == 4096 )
			returnNum = 11;

		return returnNum;
	}

	#region CustomSingleton


	public static Data_Manager Instance {
		get {
			return _instance;
		}
	}

	#endregion


	#region COIN_ACTION

	/// <summary>
	/// Coin value the labels last showed; AddCoin tweens from it and shows the gap as the gain,
	/// then sets it to m_Coin.
	/// </summary>
	private int m_LastCoin = 0;
	/// <summary>
	/// GameOverText subtracts this from Time.time to get the seconds played in a failed stage.
	/// </summary>
	public float stageStartTime = 0;

	/// <summary>
	/// Adds to m_Score at once and animates the labels toward it. The zoom label starts at the old
	/// total, a 0.7-second eased tween counts from old to new, and the jump label shows the gain.
	/// For example, m_Score 1200 plus 300 sets m_Score to 1500 immediately, the label counts 1200
	/// to 1500, and the jump text reads "+ 300". Zero returns before any animation fires.
	/// </summary>
	public void AddScore(int score) {

		if (score == 0) {
			return;
		}

		int lastScore = m_Score;
		m_Score += score;

		if (MainSceneScript.mode == GameMode.Classic) {
			m_TopInfo_Classic.m_ScoreAddZoomLabel.text = (m_Score - score) + string.Empty;
			m_TopInfo_Classic.m_ScoreAddZoomAnim.SetTrigger(actionHash);

		}
		else {
			m_TopInfo_Stage.m_ScoreAddZoomAnim.SetTrigger(actionHash);
		}

		// In stage mode each tween step also moves the mission score and the gauge; tweens from
		// overlapping calls run side by side, each ending on its own target.
		LeanTween.value(lastScore, m_Score, 0.7f).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float v) => {
			if (MainSceneScript.mode == GameMode.Stage) {
				m_TopInfo_Stage.stageMissionInfo.UpdateScore((int)v);
				m_TopInfo_Stage.SetScoreGuage(v);
			}
			else {
				m_TopInfo_Classic.m_ScoreAddZoomLabel.text = ((int)v) + string.Empty;
			}
		});

		if (MainSceneScript.mode == GameMode.Classic) {
			m_TopInfo_Classic.m_ScoreAddAnimation.text = "+ " + score;
			m_TopInfo_Classic.m_ScoreAddJumpingAnim.SetTrigger(actionHash);

		}
		else {
			m_TopInfo_Stage.m_ScoreAddAnimation.text = "+ " + score;
			m_TopInfo_Stage.m_ScoreAddJumpingAnim.SetTrigger(actionHash);
		}
	}

	/// <summary>
	/// Counts the stage mission score up by one every 0.01 second, from the old total to m_Score; a
	/// gain of 300 takes 300 steps.
	/// </summary>
	IEnumerator AddScoreAnimation(int score) {
		int currentScore = m_Score - score;
		while (currentScore < m_Score) {
			currentScore = currentScore + 1;
			m_TopInfo_Stage.stageMissionInfo.UpdateScore(currentScore);
			yield return new WaitForSeconds(0.01f);
		}
	}
	#endregion

	#region CoinProcess
	/// <summary>
	/// Subtracts, saves to PlayerData, and sets every label and the baseline directly. It does not
	/// test the balance itself; CheckCoin is the separate test.
	/// </summary>
	public void UseCoin(int coin) {
		m_Coin -= coin;

		PlayerData.instance.Coin = m_Coin;

		m_Label_DailyMissionCoin.text = m_Coin + string.Empty;
		m_Label_MainCoin.text = m_Coin + string.Empty;
		m_Label_ItemStoreCoin.text = m_Coin + string.Empty;

		m_LastCoin = m_Coin;
	}

	/// <summary>
	/// Adds and saves to PlayerData. When the main coin label is visible, it triggers the label
	/// animation and shows the gain measured from m_LastCoin, and the labels tween over 0.5 seconds
	/// from m_LastCoin to the new total. AddCoinData does not move m_LastCoin, so an earlier
	/// AddCoinData is folded in: with a baseline of 100, AddCoinData(50) followed by AddCoin(20)
	/// shows "+ 70" and tweens from 100 to 170.
	/// </summary>
	public void AddCoin(int coin) {
		m_Coin += coin;

		PlayerData.instance.Coin = m_Coin;

		if (m_Label_MainCoinAnimator.gameObject.activeInHierarchy) {
			m_Label_MainCoinAnimator.SetTrigger("action");
			m_AddCoinText.text = "+ " + (m_Coin - m_LastCoin);
			m_AddCoinAnimation.SetTrigger("action");
		}

		LeanTween.value(m_LastCoin, m_Coin, 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float v) => {
			m_Label_MainCoin.text = ((int)v) + string.Empty;
			m_Label_ItemStoreCoin.text = m_Label_MainCoin.text;
			m_Label_DailyMissionCoin.text = m_Label_MainCoin.text;
		});

		m_LastCoin = m_Coin;
	}

	/// <summary>
	/// Changes the balance and PlayerData without touching the labels or m_LastCoin; the next
	/// AddCoin or UseCoin brings the labels in line.
	/// </summary>
	public void AddCoinData(int coin) {
		m_Coin += coin;

		PlayerData.instance.Coin = m_Coin;
	}

	/// <summary>
	/// True when the balance covers coin; an equal amount passes.
	/// </summary>
	public bool CheckCoin(int coin) {
		if ( m_Coin >= coin )
			return true;
		else return false;
	}

	/// <summary>
	/// While the coin glow is active, copies m_Coin into its text every 0.1 second. After 50
	/// passes, about five seconds, it hides the glow, and the loop ends at the next check. While it
	/// runs, isSyncCoin makes any second start return at once. The glow must contain a
	/// box_gold/txt_num child with a TextMeshProUGUI.
	/// </summary>
	IEnumerator SyncCoinLabel() {

		if (isSyncCoin) yield break;

		isSyncCoin = true;

		int count = 0;
		TextMeshProUGUI glowCoin = m_CoinGlow.transform.Find("box_gold/txt_num").GetComponent<TextMeshProUGUI>();
		while (m_CoinGlow.activeSelf) {
			count++;
			glowCoin.text = m_Coin + string.Empty;
			if (count >= 50) {
				m_CoinGlow.SetActive(false);
			}
			yield return new WaitForSeconds(0.1f);
		}
		isSyncCoin = false;
	}
	#endregion

	bool isScoreAnim = false;

	int randPopupNum;

	#region SFX
	/// <summary>
	/// With no state array, the clip at index (int)sfx plays at once. With a state array, state[0]
	/// marks sfx as the leading sound and state[2] as the second one, so the array needs at least
	/// three entries. PlayCombineSFX runs 0.05 second later, so several calls in that window
	/// collapse into one sound, and the last leader set wins.
	/// </summary>
	public void Play_SFX(SFX sfx, bool[] state = null) {
		if (isSFXOn == false)
			return;

		if (state == null) {
			Audio.PlayOneShot(SFX[ (int)sfx ]);
		} else {
			// Volume is forced back to full here; isSFXOn has already been checked above.
			Audio.volume = 1.0f;
			if (state[0]) {
				leaderSfx = sfx;
			}
			if (state[2]) {
				secondSfx = sfx;
			}

			Invoke("PlayCombineSFX", 0.05f);
		}
	}

	/// <summary>
	/// Plays the leader if one was set, otherwise the second choice, then clears both along with
	/// the three flags. Each Invoke from Play_SFX calls this, so later calls in the same burst find
	/// both NONE and play nothing.
	/// </summary>
	private void PlayCombineSFX() {

		if (leaderSfx != global::SFX.NONE) {
			Audio.PlayOneShot(SFX[(int)leaderSfx]);
		}
		else if (secondSfx != global::SFX.NONE) {
			Audio.PlayOneShot(SFX[(int)secondSfx]);
		}

		leaderSfx = global::SFX.NONE;
		secondSfx = global::SFX.NONE;

		isLeaderSFX = false;
		isMultipleSFX = false;
		isSecondLeaderSFX = false;
	}

	/// <summary>
	/// Queues the request instead of playing it; Update plays the queue on the next frame.
	/// </summary>
	public void Play_SFX(SFXPlayData data) {
		sfxQueueCount++;
		sfxQueue.Enqueue(data);
	}
	#endregion
	/// <summary>
	/// Drains the whole queue each frame. A request marked cannotDuplicate plays only if the same
	/// sound has not already played in this drain, while other requests always play; for A (no
	/// duplicate), A (no duplicate), A (duplicate allowed), the first and third play. playedCount
	/// has 48 slots, so SFX values must stay below 48.
	/// </summary>
	void Update() {
		if (sfxQueueCount > 0) {
			int[] playedCount = new int[48];
			while (sfxQueueCount > 0) {
				SFXPlayData data = sfxQueue.Dequeue();

				if (data.sfx != global::SFX.NONE) {
					if (data.cannotDuplicate) {
						if (playedCount[(int)data.sfx] == 0) {
							playedCount[(int)data.sfx]++;
							// Goes to the immediate overload with no state array, so the isSFXOn
							// switch still applies.
							Play_SFX(data.sfx);
						}
					} else {
						playedCount[(int)data.sfx]++;
						Play_SFX(data.sfx);
					}
				}
				sfxQueueCount--;

			}
		}
	}

	/// <summary>
	/// Splits the total seconds into hours, minutes and seconds; 3725.4 seconds gives 1 hour, 2
	/// minutes and 5 seconds. Times of 25 hours or more are shown as 24:59:59:99, and the fourth
	/// field is a random 0 to 99 from Random.Range.
	/// </summary>
	public void ShowEndingPopup() {

		m_EndingPopUp.SetActive(true);

		string currentTimeCost = "";
		int hours = 0;
		int min = 0;
		int sec = 0;
		int msec = UnityEngine.Random.Range(0, 100);
		float timeSum = Instance.timer.ElapsedMilliseconds * 0.001f + Instance.m_CurrentSecond;
		hours = ((int)(timeSum / 3600));
		min = ((int)(timeSum % 3600 / 60));
		sec = (int)timeSum - ((hours * 3600) + (min * 60));
		if (hours >= 25) {
			hours = 24; min = 59; sec = 59; msec = 99;
		}
		currentTimeCost = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", hours, min, sec, msec);
	}

	/// <summary>
	/// The store opens from the plain state, over the item store or from the continue state; any
	/// other menu state blocks it. In every allowed case, state becomes STORE.
	/// </summary>
	public void ShowStorePopup() {
		if (Instance.state != MENU_STATE.NONE && Instance.state != MENU_STATE.ITEMSTORE && Instance.state != MENU_STATE.CONTINUE) {
			return;
		}

		state = MENU_STATE.STORE;
		m_StorePopup.SetActive(true);
	}

	/// <summary>
	/// The item store opens only from MENU_STATE.NONE, and SetItem receives the item type after the
	/// popup is active.
	/// </summary>
	public void ShowItemStorePopup(int type) {
		if (Instance.state != MENU_STATE.NONE) {
			return;
		}

		state = MENU_STATE.ITEMSTORE;
		m_ItemStorePopup.SetActive(true);

        m_ItemStorePopup.GetComponent<ItemStorePopup>().SetItem(type);
    }

	/// <summary>
	/// isGameOver lets this run only once per game. It stops drag input, counts a failure for the
	/// current stage in PlayerData and saves it, then hands off to GameOverText.
	/// </summary>
	public void GameOver() {
		if (isGameOver)
			return;

		Debug.Log (" G A M E O V E R ");

		m_Touch_Manager.drag_Direction = DRAG_DIRECTION.NONE;
		isGameOver = true;

		if (MainSceneScript.mode == GameMode.Stage) {
			ScoreData scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);
			scoreData.failCount = scoreData.failCount + 1;
			PlayerData.instance.Save();
		}

		StartCoroutine( "GameOverText" );
	}

	/// <summary>
	/// After the sound and a half-second wait, picks the next screen. A full board with fewer than
	/// two removable cells, or 11 or more continues used, ends the game; otherwise the continue
	/// window opens. Ending a classic game plays the score sequence and opens the result. Ending a
	/// stage adds the whole seconds since stageStartTime to totalPlayTime, sends item, time and
	/// continue analytics, and shows the failed popup.
	/// </summary>
	private IEnumerator GameOverText() {

		Instance.Play_SFX(global::SFX.GAMEOVER);

		yield return new WaitForSeconds(0.5f);

		// Only a state with no menu is moved to CONTINUE, so an open store or other popup keeps
		// its own state.
		if ( state == MENU_STATE.NONE ){
			state = MENU_STATE.CONTINUE;
		}

		// A full board still gets the continue window when at least two cells can be removed.
		if (m_Game_Manager.IsStageCellFull()) {
			int deleteNum = m_Game_Manager.CountCanDeleteCell();
			if (deleteNum < 2) {
				if (MainSceneScript.mode == GameMode.Classic) {
					GameOverScoreAnim();
					OpenResult();
				}
				else {
					ScoreData scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);
					long spendSecond = (long)(Time.time - Instance.stageStartTime);
					scoreData.totalPlayTime += spendSecond;
					PlayerData.instance.Save();

					// Item use slots 0, 3 and 4 are reported under these names as a percentage of
					// plays.
					GA_Event_UseItem("Shuffle", scoreData.itemUseCount[0], scoreData.playCount);
					GA_Event_UseItem("Move", scoreData.itemUseCount[3], scoreData.playCount);
					GA_Event_UseItem("Hammer", scoreData.itemUseCount[4], scoreData.playCount);
					GA_Event_PlayTime(scoreData.totalPlayTime);

					GA_Event_Continue();

					m_Button_Manager.m_StageFailed.SetActive(true);
				}
			}
			else {
				m_GameOver_Window.SetActive(true);
			}
		}
		else if (m_Continue_Count >= 11) {
			if (MainSceneScript.mode == GameMode.Classic) {
				GameOverScoreAnim();
				OpenResult();
			}
			else {
				ScoreData scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);
				long spendSecond = (long)(Time.time - Instance.stageStartTime);
				scoreData.totalPlayTime += spendSecond;
				PlayerData.instance.Save();

				GA_Event_UseItem("Shuffle", scoreData.itemUseCount[0], scoreData.playCount);
				GA_Event_UseItem("Move", scoreData.itemUseCount[3], scoreData.playCount);
				GA_Event_UseItem("Hammer", scoreData.itemUseCount[4], scoreData.playCount);
				GA_Event_PlayTime(scoreData.totalPlayTime);

				GA_Event_Continue();

				m_Button_Manager.m_StageFailed.SetActive(true);
			}
		}
		else {
			m_GameOver_Window.SetActive(true);
		}
	}

	/// <summary>
	/// Both results open from coroutines so that the score effects can finish first.
	/// </summary>
	public void OpenResult() {
		if (MainSceneScript.mode == GameMode.Stage) {
			StartCoroutine("InvokeOpenResultStage");
		}
		else {
			StartCoroutine("InvokeOpenResult");
		}
	}

	/// <summary>
	/// Waits two seconds, then polls every 0.1 second until no object named GameOverAddNum(Clone)
	/// remains, and only then opens the window.
	/// </summary>
	IEnumerator InvokeOpenResult() {

		yield return new WaitForSeconds(2.0f);

		while (GameObject.Find("GameOverAddNum(Clone)")) {
			yield return new WaitForSeconds(0.1f);
		}

		m_Result_Window.SetActive(true);
	}

	/// <summary>
	/// Waits for effects to end, then for the move-bonus sequence, then for any effects that
	/// sequence started, plus 0.3 second more, before showing the stage result.
	/// </summary>
	IEnumerator InvokeOpenResultStage() {
		yield return new WaitWhile(() => m_BlockCreate_Manager.workingEffectCount > 0 || m_Game_Manager.missionClearEffect > 0);

        while (moveBonusShow)
        {
			yield return new WaitForSeconds(0.1f);
        }

		yield return new WaitWhile(() => m_BlockCreate_Manager.workingEffectCount > 0 || m_Game_Manager.missionClearEffect > 0);

		yield return new WaitForSeconds(0.3f);

		m_ResultStage_Window.SetActive(true);
	}

	public void GameOverMoveScoreAnim() {
		StartCoroutine("GameOverMoveScoreSequence");
	}

	bool moveBonusShow = false;

	/// <summary>
	/// Turns each unused move into a bonus. After the bonus banner and 1.3 seconds, each pass
	/// lowers the shown move count, picks a random normal cell below 1024 and flies a light from
	/// the move counter to it. With moveLimit 20 and moveCount 17 there are three passes, showing
	/// 2, 1 and 0. moveBonusShow stays true until the end so that InvokeOpenResultStage waits.
	/// </summary>
	IEnumerator GameOverMoveScoreSequence() {

		moveBonusShow = true;
		var dataManager = Instance;
        var bonustime = Instantiate(m_BlockCreate_Manager.m_Prasing_BonusTime, m_BlockCreate_Manager.m_Prasing_Parent.transform);
        Instance.Play_SFX(global::SFX.BONUSTIME);
        yield return new WaitForSeconds(1.3f);

		Vector3 moveCountPosition = dataManager.m_TopInfo_Stage.stageMissionInfo.moveCnt.transform.position;
		moveCountPosition.z = 0;

		int movesLeft = m_Game_Manager.currentSimulator.moveLimit - m_Game_Manager.currentSimulator.moveCount; 
		List<Panel_Script> bonusPanel = new List<Panel_Script>();
		if (movesLeft > 0) {
			for (int j = 0; j < movesLeft; j++) {
				dataManager.m_TopInfo_Stage.stageMissionInfo.UpdateMove(movesLeft - (j + 1));

				// Candidates are rebuilt from the board on every pass and cleared after it.
				foreach (Panel_Script p in m_Game_Manager.panelList) {
					if (p.cellType == BlockType.Normal && p.m_BlockNum < 1024)
						bonusPanel.Add(p);
				}

				if (bonusPanel.Count > 0) {
					int rand = UnityEngine.Random.Range(0, bonusPanel.Count);
					Panel_Script panel = bonusPanel[rand];
					panel.bonusEffect = true;

					Vector3 viewPos = MainSceneScript.Instance.camGame.WorldToScreenPoint(panel.thisTransform.position);
					Vector3 movePos = MainSceneScript.Instance.camUI.ScreenToWorldPoint(viewPos);
					movePos.z = 0;
					// Runs when the light arrives. BeatSoundRemove comes before UpgradeBlock so
					// that the old number's slot is decremented, and the 1024 test is repeated on
					// arrival; each hit adds 100 points with a coin sound.
					m_Particle_Manager.MoveToLight(panel.gameObject, moveCountPosition, movePos, 0.5f, (GameObject go) => {
						var panelScript = go.GetComponent<Panel_Script>();
						if (panelScript.m_BlockNum < 1024) {
							BeatSoundRemove(panelScript.m_BlockNum);
							panelScript.UpgradeBlock(false);
							panelScript.StartAnimation(Instance.m_Current_Sound_Set);
						}
						
						dataManager.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BONUSBG, panelScript.thisTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, true);
						panel.bonusEffect = false;

						dataManager.Play_SFX(global::SFX.COIN_SOUND);
						dataManager.AddScore(100);
					});
				}
				bonusPanel.Clear();

				// If the score is still under the stage's clear score, it is raised to exactly
				// that value, with an extra half-second pause. AddScore updates m_Score at once,
				// so later passes skip this step; for example, clearScore 5000 and m_Score 4200
				// adds 800.
				if (m_StageData.clearScore > dataManager.m_Score) {
					dataManager.AddScore(m_StageData.clearScore - dataManager.m_Score);
					yield return new WaitForSeconds(0.50f);
				}
				yield return new WaitForSeconds(0.1f);
			}

		}

        yield return new WaitForSeconds(0.2f);
		// Waits for the whole panel score sequence before the final pause and the clearing of
		// moveBonusShow.
		yield return StartCoroutine("GameOverSequence");
		yield return new WaitForSeconds(0.3f);

		moveBonusShow = false;
	}
	public void GameOverScoreAnim() {
		StartCoroutine("GameOverSequence");
	}

	/// <summary>
	/// Copies the panel list, then repeatedly takes a random panel, calls AddGameOverScore on it
	/// and removes it, 0.05 second apart. It then waits for CountGameOverScoreAction to read 0 and,
	/// in stage mode, asks the stage top info for the last star.
	/// </summary>
	IEnumerator GameOverSequence() {

		if (isScoreAnim)
			yield break;

		int mapSizeX = 4;
		int mapSizeY = 4;
		if (MainSceneScript.mode == GameMode.Stage) {
			mapSizeX = Data_Manager.Instance.m_StageData.mapSizeX;
			mapSizeY = Data_Manager.Instance.m_StageData.mapSizeY;
		}

		// Set here and cleared nowhere in this class, so any later call on this instance returns
		// at the check above.
		isScoreAnim = true;

		int panelCount = m_Game_Manager.panelList.Count;

		// The copy lets entries be removed without altering the manager's own list.
		List<Panel_Script> remainingPanels = new List<Panel_Script>(panelCount);

		for (int i = 0; i < panelCount; ++i) {
			remainingPanels.Add(m_Game_Manager.panelList[i]);
		}

		CountGameOverScoreAction = 0;

		#region Panel_Click_Action

		// i-- keeps i at 0, so the loop ends only when the copy is empty, after exactly one call
		// per panel.
		for ( int i = 0 ; i < remainingPanels.Count ; ++i ) {
			int randIndex = UnityEngine.Random.Range( 0, remainingPanels.Count );

			remainingPanels[ randIndex ].AddGameOverScore ();

			remainingPanels.RemoveAt( randIndex );

			i--;

			yield return new WaitForSeconds( 0.05f );
		}

		// Waits until the static counter, reset above, reads 0 again.
		yield return new WaitUntil(() => CountGameOverScoreAction == 0);

		#endregion

		if(MainSceneScript.mode == GameMode.Stage) {
		m_TopInfo_Stage.GetLastStar();
		}
	}

	/// <summary>
	/// PlayerData stores the last claim as DateTime.ToBinary; the reward is available whenever that
	/// date is not today.
	/// </summary>
	public bool CanBeShowDailyReward() {
		DateTime lastDailyRewardDate = DateTime.FromBinary(PlayerData.instance.lastDailyRewardDate);
		if (lastDailyRewardDate == DateTime.Today) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns if the reward was already claimed today. If the last claim was not yesterday, for
	/// example two days ago, dailyRewardTime drops to 0 before the window opens; a claim made
	/// yesterday keeps it.
	/// </summary>
	public void CheckDailyReward() {

		DateTime lastDailyRewardDate = DateTime.FromBinary(PlayerData.instance.lastDailyRewardDate);
		if (lastDailyRewardDate == DateTime.Today) {
			return;
		}
        else if(lastDailyRewardDate.AddDays(1) != DateTime.Today){
            PlayerData.instance.dailyRewardTime = 0;
        }
		

		state = MENU_STATE.DAILY_REWARD;
        m_DailyRewardWindow.SetActive(true);
	}

	/// <summary>
	/// The four "on" switches share one sprite name and the four "off" switches share another;
	/// values not listed return an empty string.
	/// </summary>
	public string GetSpriteName(SPRITE_NAME spriteName) {
			string spriteSting = string.Empty;

			switch (spriteName) {
			case SPRITE_NAME.MENU_BUTTON_BGM_ON:
			case SPRITE_NAME.MENU_BUTTON_SFX_ON:
			case SPRITE_NAME.MENU_BUTTON_NIGHTMODE_ON:
			case SPRITE_NAME.MENU_BUTTON_NOTIFICATION_ON:
				spriteSting = "option_btn_on";
				break;
			case SPRITE_NAME.MENU_BUTTON_BGM_OFF:
			case SPRITE_NAME.MENU_BUTTON_SFX_OFF:
			case SPRITE_NAME.MENU_BUTTON_NIGHTMODE_OFF:
			case SPRITE_NAME.MENU_BUTTON_NOTIFICATION_OFF:
				spriteSting = "option_btn_off";
				break;
			case SPRITE_NAME.MENU_BUTTON_CHECK_ON:
				spriteSting = "option_check_on";
				break;
			case SPRITE_NAME.MENU_BUTTON_CHECK_OFF:
				spriteSting = "option_check_off";
				break;
			}

			return spriteSting;
		}

	#region CELL_NUM_COUNT
	/// <summary>
	/// Classic mode only. Adds one to the counter for cellNum, saves it under GetNum_Cell_&lt;n&gt;
	/// and refreshes the super-cell flags. When the counter was 0 before, FirstGetCell_&lt;n&gt; is
	/// set to 1, with 9999 marking that no first get happened. Numbers outside 2..4096 change no
	/// counter but still run CheckSuperCell.
	/// </summary>
	public void PlusCellGetNum( int cellNum ) {

        if (MainSceneScript.mode != GameMode.Classic) {
            return;
        }

		bool isFirstGet = false;

		int firstNumber = 9999;
		if (cellNum == 2) {
			if (m_GetNumCell[0] == 0) {
				isFirstGet = true;
				firstNumber = 2;
			}
			m_GetNumCell[0]++;
			PlayerPrefs.SetInt("GetNum_Cell_2", m_GetNumCell[0]);
		} else if (cellNum == 4) {
			if (m_GetNumCell[1] == 0) {
				isFirstGet = true;
				firstNumber = 4;
			}
			m_GetNumCell[1]++;
			PlayerPrefs.SetInt("GetNum_Cell_4", m_GetNumCell[1]);
		} else if (cellNum == 8) {
			if (m_GetNumCell[2] == 0) {
				isFirstGet = true;
				firstNumber = 8;
			}
			m_GetNumCell[2]++;
			PlayerPrefs.SetInt("GetNum_Cell_8", m_GetNumCell[2]);
		} else if (cellNum == 16) {
			if (m_GetNumCell[3] == 0) {
				isFirstGet = true;
				firstNumber = 16;
			}
			m_GetNumCell[3]++;
			PlayerPrefs.SetInt("GetNum_Cell_16", m_GetNumCell[3]);
		} else if (cellNum == 32) {
			if (m_GetNumCell[4] == 0) {
				isFirstGet = true;
				firstNumber = 32;
			}
			m_GetNumCell[4]++;
			PlayerPrefs.SetInt("GetNum_Cell_32", m_GetNumCell[4]);
		} else if (cellNum == 64) {
			if (m_GetNumCell[5] == 0) {
				isFirstGet = true;
				firstNumber = 64;
			}
			m_GetNumCell[5]++;
			PlayerPrefs.SetInt("GetNum_Cell_64", m_GetNumCell[5]);
		} else if (cellNum == 128) {
			if (m_GetNumCell[6] == 0) {
				isFirstGet = true;
				firstNumber = 128;
			}
			m_GetNumCell[6]++;
			PlayerPrefs.SetInt("GetNum_Cell_128", m_GetNumCell[6]);
		} else if (cellNum == 256) {
			if (m_GetNumCell[7] == 0) {
				isFirstGet = true;
				firstNumber = 256;
			}
			m_GetNumCell[7]++;
			PlayerPrefs.SetInt("GetNum_Cell_256", m_GetNumCell[7]);
		} else if (cellNum == 512) {
			if (m_GetNumCell[8] == 0) {
				isFirstGet = true;
				firstNumber = 512;
			}
			m_GetNumCell[8]++;
			PlayerPrefs.SetInt("GetNum_Cell_512", m_GetNumCell[8]);
		} else if (cellNum == 1024) {
			if (m_GetNumCell[9] == 0) {
				isFirstGet = true;
				firstNumber = 1024;
			}
			m_GetNumCell[9]++;
			PlayerPrefs.SetInt("GetNum_Cell_1024", m_GetNumCell[9]);
		} else if (cellNum == 2048) {
			if (m_GetNumCell[10] == 0) {
				isFirstGet = true;
				firstNumber = 2048;
			}
			m_GetNumCell[10]++;
			PlayerPrefs.SetInt("GetNum_Cell_2048", m_GetNumCell[10]);
		} else if (cellNum == 4096) {
			if (m_GetNumCell[11] == 0) {
				isFirstGet = true;
				firstNumber = 4096;
			}
			m_GetNumCell[11]++;
			PlayerPrefs.SetInt("GetNum_Cell_4096", m_GetNumCell[11]);
		}
		CheckSuperCell();

		if (isFirstGet == true && firstNumber != 9999) {
			PlayerPrefs.SetInt("FirstGetCell_" + cellNum, 1);
		}
	}

	/// <summary>
	/// Turns a flag on once its counter reaches the threshold in gamedata.hiddenCellTable and never
	/// turns one off; LoadXml recomputes all twelve both ways. hiddenCellTable needs at least 12
	/// entries.
	/// </summary>
	public void CheckSuperCell() {
		for (int i = 0; i < 12; i++) {
			if (m_GetNumCell[i] >= gamedata.hiddenCellTable[i]) {
				isSuperCell[i] = true;
			}
		}
	}

	void FirstCheckStats() {
		int existing = PlayerPrefs.GetInt("ExistFirstGetCell", 0);
	}
	#endregion

	/// <summary>
	/// Rebuilds all twelve super-cell flags from m_GetNumCell against hiddenCellTable, so it must
	/// run after Initialize has read the counters.
	/// </summary>
	void LoadXml() {

		isSuperCell = new bool[12];
		for (int i = 0; i < 12; i++) {
			if (m_GetNumCell[i] >= gamedata.hiddenCellTable[i]) {
				isSuperCell[i] = true;
			} else {
				isSuperCell[i] = false;
			}
		}
	}

    #region LoadingClone

    public void ShowLoadingIndicator() {
        m_LoadingScreen.SetActive(true);
    }

    /// <summary>
    /// Acts only while the loading screen is active, removing it from the popup helper's
    /// bookkeeping and closing it at once; ContextMenu lets it be run from the inspector.
    /// </summary>
    [ContextMenu("HideLoadingIndicator")]
    public void HideLoadingIndicator() {
        if (m_LoadingScreen.activeInHierarchy) {
            m_LoadingScreen.GetComponent<PopupHelper>().ForceRemove();
            m_LoadingScreen.GetComponent<PopupClose>().CloseForce();
        }
    }

    #endregion

	#region Popup_Animation

	/// <summary>
	/// Moves the popup under the open-animation holder, remembering its parent and local position,
	/// and plays one of four open animations at random. Calls made while another popup animates are
	/// ignored. The chosen variant is kept in randPopupNum so that the next PopupClose plays the
	/// matching close.
	/// </summary>
	public void PopupOpen(GameObject obj) {

		if (isPopupAnimating)
			return;

		Play_SFX(global::SFX.MOVE_SOUND);
		isPopupAnimating = true;

		popup_state = POPUP_ANIM_STATE.OPEN;

		OriginParent = obj.transform.parent;
		obj.transform.parent = m_PopupOpenObj.transform;

		AnimateObj = obj.transform;
		PopupOriginPos = obj.transform.localPosition;

		m_Popup_Open_Animator.enabled = true;

		randPopupNum = UnityEngine.Random.Range(0, 4);
		if (randPopupNum == 0)
			m_Popup_Open_Animator.Play("PopupOpenAnim");
		else if(randPopupNum == 1)
			m_Popup_Open_Animator.Play("PopupOpenAnim2");
		else if(randPopupNum == 2)
			m_Popup_Open_Animator.Play("PopupOpenAnim3");
		else if(randPopupNum == 3)
			m_Popup_Open_Animator.Play("PopupOpenAnim4");
	}

	/// <summary>
	/// Performs the same move for closing, under the close holder, using the variant from the last
	/// PopupOpen. It does not check isPopupAnimating; AnimateObj and OriginParent take the new
	/// popup's values.
	/// </summary>
	public void PopupClose(GameObject obj) {

		isPopupAnimating = true;

		popup_state = POPUP_ANIM_STATE.CLOSE;

		OriginParent = obj.transform.parent;
		obj.transform.parent = m_PopupCloseObj.transform;

		AnimateObj = obj.transform;

		m_Popup_Close_Animator.enabled = true;

		if (randPopupNum == 0)
			m_Popup_Close_Animator.Play("PopupCloseAnim");
		else if (randPopupNum == 1)
			m_Popup_Close_Animator.Play("PopupCloseAnim2");
		else if (randPopupNum == 2)
			m_Popup_Close_Animator.Play("PopupCloseAnim3");
		else if (randPopupNum == 3)
			m_Popup_Close_Animator.Play("PopupCloseAnim4");
	}

	/// <summary>
	/// Returns the popup to its original parent; after a close, it also hides the popup and
	/// restores the local position captured by PopupOpen. Both holders go back to the origin, and
	/// both animators stay disabled until the next popup.
	/// </summary>
	public void PopupAnimationEnd() {
		AnimateObj.parent = OriginParent;

		if (popup_state == POPUP_ANIM_STATE.CLOSE) {
			AnimateObj.gameObject.SetActive(false);
			AnimateObj.transform.localPosition = PopupOriginPos;
		}

		m_PopupOpenObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		m_PopupCloseObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		isPopupAnimating = false;

		m_Popup_Open_Animator.enabled = false;
		m_Popup_Close_Animator.enabled = false;

		popup_state = POPUP_ANIM_STATE.NONE;
	}
	#endregion


	/// <summary>
	/// Reverses returnArrayNum for slots 0 to 11 (slot 4 gives 32), and adds 10000 for 12 and 10002
	/// for 13; any other index gives 0.
	/// </summary>
	int returnBlockNum( int index ) {
		int returnNum = 0;

		switch ( index ) {
		case 0:
			returnNum = 2;
			break;
		case 1:
			returnNum = 4;
			break;
		case 2:
			returnNum = 8;
			break;
		case 3:
			returnNum = 16;
			break;
		case 4:
			returnNum = 32;
			break;
		case 5:
			returnNum = 64;
			break;
		case 6:
			returnNum = 128;
			break;
		case 7:
			returnNum = 256;
			break;
		case 8:
			returnNum = 512;
			break;
		case 9:
			returnNum = 1024;
			break;
		case 10:
			returnNum = 2048;
			break;
		case 11:
			returnNum = 4096;
			break;
		case 12:
			returnNum = 10000;
			break;
		case 13:
			returnNum = 10002;
			break;
		}
		return returnNum;
	}

	/// <summary>
	/// Appends fourteen entries to m_Emotion_Corrention_List and fourteen to
	/// m_NGUI_Emotion_Corrention_List, one per animation slot. Each entry holds offsets for face,
	/// eyes, mouth, body and number, a number scale, and a text colour of black or white.
	/// </summary>
	void CorrectionAdd() {

		Pos_Corrention temp;

		temp = new Pos_Corrention();
		temp.FacePos = new Vector3(0.007f, 0.063f, 0.0f);
		temp.EyePos = new Vector3(0.008999933f, -0.004999973f, 0.0f);
		temp.MouthPos = new Vector3(0.001000058f, -0.109f, 0.0f);
		temp.BodyPos = new Vector3(-0.01f, -0.487f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -0.741f, 0.0f);
		temp.NumSize = new Vector3(0.034f, 0.034f, 0.034f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);
		//2
		temp.FacePos = new Vector3(0.045f, 0.115f, 0.0f);
		temp.EyePos = new Vector3(0.0f, -0.062f, 0.0f);
		temp.MouthPos = new Vector3(0.009f, -0.342f, 0.0f);
		temp.BodyPos = new Vector3(0.017f, -0.441f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -0.76f, 0.0f);
		temp.NumSize = new Vector3(0.034f, 0.034f, 0.034f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);
		//3
		temp.FacePos = new Vector3(0.004f, 0.084f, 0.0f);
		temp.EyePos = new Vector3(0.0f, -0.208f, 0.0f);
		temp.MouthPos = new Vector3(-0.014f, -0.475f, 0.0f);
		temp.BodyPos = new Vector3(-0.015f, -0.487f, 0.0f);
		temp.NumPos = new Vector3(0.034f, -0.829f, 0.0f);
		temp.NumSize = new Vector3(0.03f, 0.03f, 0.03f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);
		//4
		temp.FacePos = new Vector3(0.031f, 0.022f, 0.0f);
		temp.EyePos = new Vector3(0.008f, -0.04f, 0.0f);
		temp.MouthPos = new Vector3(0.009f, -0.417f, 0.0f);
		temp.BodyPos = new Vector3(-0.005f, -0.537f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -0.818f, 0.0f);
		temp.NumSize = new Vector3(0.024f, 0.024f, 0.024f);
		temp.color = colorWhite;

		m_Emotion_Corrention_List.Add(temp);
		//5
		temp.FacePos = new Vector3(0.045f, 0.216f, 0.0f);
		temp.EyePos = new Vector3(-0.046f, -0.143f, 0.0f);
		temp.MouthPos = new Vector3(-0.036f, -0.324f, 0.0f);
		temp.BodyPos = new Vector3(-0.003f, -0.435f, 0.0f);
		temp.NumPos = new Vector3(0.013f, -0.807f, 0.0f);
		temp.NumSize = new Vector3(0.03f, 0.03f, 0.03f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);
		//6
		temp.FacePos = new Vector3(0.029f, 0.071f, 0.0f);
		temp.EyePos = new Vector3(-0.024f, -0.19f, 0.0f);
		temp.MouthPos = new Vector3(-0.025f, -0.349f, 0.0f);
		temp.BodyPos = new Vector3(-0.006f, -0.54f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -0.78f, 0.0f);
		temp.NumSize = new Vector3(0.03f, 0.03f, 0.03f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);
		//7
		temp.FacePos = new Vector3(0.019f, 0.166f, 0.0f);
		temp.EyePos = new Vector3(0.015f, -0.13f, 0.0f);
		temp.MouthPos = new Vector3(0.004f, -0.396f, 0.0f);
		temp.BodyPos = new Vector3(0.015f, -0.432f, 0.0f);
		temp.NumPos = new Vector3(0.017f, -0.773f, 0.0f);
		temp.NumSize = new Vector3(0.024f, 0.024f, 0.024f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);

		//8
		temp.FacePos = new Vector3(0.027f, 0.154f, 0.0f);
		temp.EyePos = new Vector3(-0.012f, -0.149f, 0.0f);
		temp.MouthPos = new Vector3(-0.007f, -0.441f, 0.0f);
		temp.BodyPos = new Vector3(0.041f, -0.493f);
		temp.NumPos = new Vector3(0.026f, -0.789f, 0.0f);
		temp.NumSize = new Vector3(0.026f, 0.026f, 0.026f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);
		//9
		temp.FacePos = new Vector3(0.015f, -0.011f, 0.0f);
		temp.EyePos = new Vector3(0.006f, 0.112f, 0.0f);
		temp.MouthPos = new Vector3(0.002f, -0.24f, 0.0f);
		temp.BodyPos = new Vector3(0.01f, -0.532f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -0.83f, 0.0f);
		temp.NumSize = new Vector3(0.021f, 0.021f, 0.021f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);

		//10
		temp.FacePos = new Vector3(0.021f, 0.104f, 0.0f);
		temp.EyePos = new Vector3(0.006f, -0.09f, 0.0f);
		temp.MouthPos = new Vector3(0.002f, -0.293f, 0.0f);
		temp.BodyPos = new Vector3(0.012f, -0.569f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -0.761f, 0.0f);

		temp.NumSize = new Vector3(0.019f, 0.019f, 0.019f);
		temp.color = colorWhite;

		m_Emotion_Corrention_List.Add(temp);

		//11
		temp.FacePos = new Vector3(0.021f, 0.064f, 0.0f);
		temp.EyePos = new Vector3(0.006f, -0.005f, 0.0f);
		temp.MouthPos = new Vector3(-0.018f, -0.373f, 0.0f);
		temp.BodyPos = new Vector3(0.026f, -0.55f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -0.761f, 0.0f);
		temp.NumSize = new Vector3(0.019f, 0.019f, 0.019f);
		temp.color = colorWhite;

		m_Emotion_Corrention_List.Add(temp);

		//12
		temp.FacePos = new Vector3(0.037f, 0.084f, 0.0f);
		temp.EyePos = new Vector3(0.039f, -0.25f, 0.0f);
		temp.MouthPos = new Vector3(-0.018f, -0.373f, 0.0f);
		temp.BodyPos = new Vector3(0.013f, -0.558f, 0.0f);
		temp.NumPos = new Vector3(0.032f, -0.828f, 0.0f);
		temp.NumSize = new Vector3(0.019f, 0.019f, 0.019f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);

		//new face
		temp.FacePos = new Vector3(0.007f, 0.063f, 0.0f);
		temp.EyePos = new Vector3(0.008999933f, -0.004999973f, 0.0f);
		temp.MouthPos = new Vector3(0.001000058f, -0.109f, 0.0f);
		temp.BodyPos = new Vector3(0.0f, -0.664f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -0.741f, 0.0f);
		temp.NumSize = new Vector3(0.034f, 0.034f, 0.034f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);

		//13 아이폰
		temp.FacePos = new Vector3(0.007f, 0.063f, 0.0f);
		temp.EyePos = new Vector3(0.008999933f, -0.004999973f, 0.0f);
		temp.MouthPos = new Vector3(0.001000058f, -0.109f, 0.0f);
		temp.BodyPos = new Vector3(0.0f, -0.487f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -0.741f, 0.0f);
		temp.NumSize = new Vector3(0.034f, 0.034f, 0.034f);
		temp.color = colorBlack;

		m_Emotion_Corrention_List.Add(temp);

		//NGUI 
		temp = new Pos_Corrention();
		// The NGUI list starts from a new entry, and its values are on a much larger scale than
		// the list above.
		temp.FacePos = new Vector3(2.4f, 21.8f, 0.0f);
		temp.EyePos = new Vector3(0.0f, 21.4f, 0.0f);
		temp.MouthPos = new Vector3(1.9f, 13.3f, 0.0f);
		temp.BodyPos = new Vector3(0f, -37f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -66.9f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);
		//2
		temp.FacePos = new Vector3(2.4f, 21.8f, 0.0f);
		temp.EyePos = new Vector3(2.7f, 17.5f, 0.0f);
		temp.MouthPos = new Vector3(5.4f, -12.4f, 0.0f);
		temp.BodyPos = new Vector3(0, -37f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -66.9f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);
		//3
		temp.FacePos = new Vector3(2.4f, 21.8f, 0.0f);
		temp.EyePos = new Vector3(0.0f, -0.208f, 0.0f);
		temp.MouthPos = new Vector3(-0.014f, -24.5f, 0.0f);
		temp.BodyPos = new Vector3(0, -37f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -71.4f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);
		//4
		temp.FacePos = new Vector3(0, 20.5f, 0.0f);
		temp.EyePos = new Vector3(0, 15.8f, 0.0f);
		temp.MouthPos = new Vector3(0, 0, 0.0f);
		temp.BodyPos = new Vector3(0, -44.5f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -66.9f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorWhite;

		m_NGUI_Emotion_Corrention_List.Add(temp);
		//5
		temp.FacePos = new Vector3(0.0f, 26f, 0.0f);
		temp.EyePos = new Vector3(-3.8f, 11.5f, 0.0f);
		temp.MouthPos = new Vector3(-3.2f, -6.2f, 0.0f);
		temp.BodyPos = new Vector3(0, -34.1f, 0.0f);
		temp.NumPos = new Vector3(-1.5f, -70.2f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);
		//6
		temp.FacePos = new Vector3(0f, 23.5f, 0.0f);
		temp.EyePos = new Vector3(-0.9f, 3.5f, 0.0f);
		temp.MouthPos = new Vector3(-1.8f, -13.5f, 0.0f);
		temp.BodyPos = new Vector3(0, -44.7f, 0.0f);
		temp.NumPos = new Vector3(-1.5f, -70.2f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);
		//7
		temp.FacePos = new Vector3(0f, 17.1f, 0.0f);
		temp.EyePos = new Vector3(1.5f, 11.8f, 0.0f);
		temp.MouthPos = new Vector3(-0.3f, -21.5f, 0.0f);
		temp.BodyPos = new Vector3(0, -34.4f, 0.0f);
		temp.NumPos = new Vector3(-1.5f, -70.2f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);

		//8
		temp.FacePos = new Vector3(0.0f, 17.6f, 0.0f);
		temp.EyePos = new Vector3(0, 5.6f, 0.0f);
		temp.MouthPos = new Vector3(-0.6f, -26.8f, 0.0f);
		temp.BodyPos = new Vector3(0, -40.6f, 0.0f);
		temp.NumPos = new Vector3(-1.5f, -70.2f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);
		//9
		temp.FacePos = new Vector3(0.0f, 7, 0.0f);
		temp.EyePos = new Vector3(0, 17.1f, 0.0f);
		temp.MouthPos = new Vector3(0, -18.6f, 0.0f);
		temp.BodyPos = new Vector3(0, -42.4f, 0.0f);
		temp.NumPos = new Vector3(-1.5f, -70.2f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);

		//10
		temp.FacePos = new Vector3(0, 24.7f, 0.0f);
		temp.EyePos = new Vector3(0, 16.8f, 0.0f);
		temp.MouthPos = new Vector3(0.9f, -5f, 0.0f);
		temp.BodyPos = new Vector3(0, -45.9f, 0.0f);
		temp.NumPos = new Vector3(-1.5f, -70.2f, 0.0f);

		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorWhite;

		m_NGUI_Emotion_Corrention_List.Add(temp);

		//11
		temp.FacePos = new Vector3(0.0f, 19.1f, 0.0f);
		temp.EyePos = new Vector3(-0.6f, 20.6f, 0.0f);
		temp.MouthPos = new Vector3(-1.8f, -19.1f, 0.0f);
		temp.BodyPos = new Vector3(0, -43.3f, 0.0f);
		temp.NumPos = new Vector3(-1.5f, -70.2f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorWhite;

		m_NGUI_Emotion_Corrention_List.Add(temp);

		//12
		temp.FacePos = new Vector3(0.0f, 17.4f, 0.0f);
		temp.EyePos = new Vector3(0.0f, 0f, 0.0f);
		temp.MouthPos = new Vector3(0, 0, 0.0f);
		temp.BodyPos = new Vector3(0, -49.4f, 0.0f);
		temp.NumPos = new Vector3(-1.5f, -70.2f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);

		//13 face reverse
		temp.FacePos = new Vector3(-2.7f, 21.8f, 0.0f);
		temp.EyePos = new Vector3(0.0f, 21.4f, 0.0f);
		temp.MouthPos = new Vector3(1.9f, 13.3f, 0.0f);
		temp.BodyPos = new Vector3(6.74f, -50.7f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -66.9f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);

		//14 아이폰
		temp.FacePos = new Vector3(2.4f, 21.8f, 0.0f);
		temp.EyePos = new Vector3(0.0f, 21.4f, 0.0f);
		temp.MouthPos = new Vector3(1.9f, 13.3f, 0.0f);
		temp.BodyPos = new Vector3(0f, -53f, 0.0f);
		temp.NumPos = new Vector3(0.0f, -66.9f, 0.0f);
		temp.NumSize = new Vector3(1f, 1f, 1f);
		temp.color = colorBlack;

		m_NGUI_Emotion_Corrention_List.Add(temp);
	}

	#region ApplicationFocus


	void OnApplicationFocus( bool focusStatus ) {
	}

	/// <summary>
	/// On pause, an unfinished classic game is saved. A running game with no popup on the stack and
	/// no tutorial also gets the pause popup, set straight to its idle state.
	/// </summary>
	void OnApplicationPause( bool pauseStatus ) {
		if (pauseStatus) // pause
        {
            if (MainSceneScript.mode == GameMode.Classic && MainSceneScript.isGameStarted && !Instance.isGameOver) {
                Instance.SaveGameData();
            }

			if(MainSceneScript.isGameStarted && !Instance.isGameOver && PopupHelper.popupStack.Count == 0 && UITutorial.currentTutorial == null) {
				var pauseObject = Instance.m_Button_Manager.m_PausePopup;
				if (!pauseObject.activeInHierarchy) {
					Instance.m_Button_Manager.PopupOpen(pauseObject);
					pauseObject.GetComponent<Animator>().SetTrigger("idle");
				}
            }
		}
	}



	/// <summary>
	/// Saves an unfinished classic game, then cancels Unity's quit and ends the process with
	/// Process.Kill.
	/// </summary>
	void OnApplicationQuit() {
		if (MainSceneScript.mode == GameMode.Classic && MainSceneScript.isGameStarted && !Instance.isGameOver) {
            Instance.SaveGameData();
        }

        Application.CancelQuit();

        System.Diagnostics.Process.GetCurrentProcess().Kill();
	}

	#endregion

	public GAMESCENE_DATA GameSceneData {
		get {
			return m_GameSceneData;
		}
	}

	#region GAMESCENE_SAVE_LOAD

	/// <summary>
	/// When an object named clear_popup or result_popup exists, the save file is deleted instead of
	/// written.
	/// </summary>
	public void SaveGameData() {

		if (GameObject.Find("clear_popup") || GameObject.Find("result_popup")) {
			DeleteSaveData();
			return;
		}

		GAMESCENE_DATA saveData = new GAMESCENE_DATA();
		string tempPath = Application.persistentDataPath;

		saveData.m_Score = m_Score;
		saveData.m_Time = timer.ElapsedMilliseconds * 0.001f;
		saveData.m_DragCount = m_dragCount;
		saveData.m_HighestCellNum = m_currentHighestNum;
		saveData.m_GetCoin = m_GetCoin;
		saveData.m_ExistHighNum256 = isExistHighNum256;
		saveData.m_ExistHighNum1024 = isExistHighNum1024;
		saveData.m_ContinueCount = m_Continue_Count;
		saveData.m_TempAddScore = TempAddScore;

		if (GameObject.Find("Result")) {
			saveData.isResultOn = true;
		} else {
			saveData.isResultOn = false;
		}

		// Reads board slots 0 to 15, a 4x4 board, skipping empty slots that return null; each
		// stored cell keeps its number, position, type and attributes.
		for ( int i = 0 ; i < 16 ; ++i ) {
			Simulator.SimCell cell = Instance.m_Game_Manager.GetCell( i );
			if ( cell == null )
				continue;

			PANEL_DATA panelData = new PANEL_DATA();

			panelData.m_BlockNum = cell.uid;

			panelData.m_PosX = cell.position.x;
			panelData.m_PosY = cell.position.y;

			panelData.blockType = cell.blockType;

			panelData.attrType1 = cell.attrType1;
			panelData.attrType2 = cell.attrType2;
			panelData.attrType3 = cell.attrType3;

			panelData.attrValue1 = cell.attrValue1;

			saveData.m_PanelList.Add( panelData );
		}

		string savePath;

		// Save
		string filePath = "/GameSceneData.bin";
		// The .bin file holds JsonUtility JSON text, and LoadDataCheck and LoadGameData read the
		// same path.
		savePath = tempPath + filePath;

		DirectoryInfo directoryinfo = new DirectoryInfo(tempPath);
		if (!directoryinfo.Exists) {
			directoryinfo.Create();
		}

		if (System.IO.File.Exists(savePath)) {
			System.IO.File.Delete(savePath);
		}

		System.IO.File.WriteAllText(savePath, JsonUtility.ToJson(saveData));
	}

	/// <summary>
	/// Any exception is swallowed, and m_GameSceneData is cleared only when the delete call
	/// returns; File.Delete does not treat a missing file as an error.
	/// </summary>
	public void DeleteSaveData() {
		string tempPath = Application.persistentDataPath;
		string savePath;
		string filePath = "/GameSceneData.bin";
		savePath = tempPath + filePath;

		try {
			System.IO.File.Delete(savePath);
			m_GameSceneData = null;
		} catch { }
	}

	/// <summary>
	/// Tests for a usable save by parsing it into m_GameSceneData. A missing or unreadable file
	/// throws inside the try, which gives false and leaves the field as it was.
	/// </summary>
	public bool LoadDataCheck() {

		bool hasSaveData = false;
		// Load
		string tempPath = Application.persistentDataPath;
		string loadPath;
		string filePath = "/GameSceneData.bin";
		loadPath = tempPath + filePath;

		try {
			m_GameSceneData = JsonUtility.FromJson<GAMESCENE_DATA>(System.IO.File.ReadAllText(loadPath));
			hasSaveData = m_GameSceneData != null;
		} catch (Exception) {
			hasSaveData = false;
		}

		return hasSaveData;
	}

	/// <summary>
	/// Re-reads and applies the classic save: score, seconds played, highest number, coins earned,
	/// the 256 and 1024 flags, continue count, extra scores and the result flag. On any failure,
	/// isContinueGame drops to false and nothing is applied. Each extra score is added to m_Score,
	/// so a saved 900 with extra entries of 40 and 60 shows 1000.
	/// </summary>
	public void LoadGameData() {
		isContinueGame = true;

		string tempPath = Application.persistentDataPath;

		string loadPath;

		string filePath = "/GameSceneData.bin";

		#region Save_Load
		loadPath = tempPath + filePath;

		try {
			m_GameSceneData = JsonUtility.FromJson<GAMESCENE_DATA>(System.IO.File.ReadAllText(loadPath));
			UnityEngine.Debug.Log("@## Load GameSceneData " + loadPath);

		} catch (Exception) {
			Debug.Log("@## Load Fail GameSceneData " + loadPath);
			isContinueGame = false;
			return;
		}

		if (m_GameSceneData == null) {
			Debug.Log("@## Load Fail GameSceneData " + loadPath);
			isContinueGame = false;
			return;
		}
		#endregion

		#region Operation

		m_Score = m_GameSceneData.m_Score;
		m_CurrentSecond = m_GameSceneData.m_Time;
		m_currentHighestNum = m_GameSceneData.m_HighestCellNum;

		m_GetCoin = m_GameSceneData.m_GetCoin;

		isExistHighNum256 = m_GameSceneData.m_ExistHighNum256;
		isExistHighNum1024 = m_GameSceneData.m_ExistHighNum1024;

		m_Continue_Count = m_GameSceneData.m_ContinueCount;

		TempAddScore = m_GameSceneData.m_TempAddScore;

		isLoadGameResultOn = m_GameSceneData.isResultOn;

		if (TempAddScore.Count != 0) {
			for (int i = 0; i < TempAddScore.Count; i++)
				m_Score += TempAddScore[i];
		}

		m_TopInfo_Classic.score.text = m_Score.ToString();
		#endregion
	}


	/// <summary>
	/// Builds a fresh save object from m_StageData rather than from a file, switches the top bar to
	/// stage mode, and sets the target scores, the gauge and the 1-based stage label.
	/// </summary>
	public void LoadGameStageData( bool isNoPanel = false ) {

		isContinueGame = true;

		m_GameSceneData = new GAMESCENE_DATA();

		m_TopInfo_Classic.gameObject.SetActive(false);
		m_TopInfo_Stage.gameObject.SetActive(true);

		m_TopInfo_Stage.SetTartgetScore(m_StageData.clearScore, m_StageData.clearStar2, m_StageData.clearStar3);

		m_TopInfo_Stage.SetScoreGuage(0);
		m_TopInfo_Stage.stageText.text = (MainSceneScript.stageNum + 1) + string.Empty;

		if (!isNoPanel) {

			// Each stage cell whose type is not None becomes a panel entry. The flags use strict
			// comparisons: a 512 sets the 256 flag, a 1024 also sets only that one, and a 2048
			// sets both.
			foreach (var cell in m_StageData.stages) {

				if (cell.blockType != BlockType.None) {
					PANEL_DATA panelData = new PANEL_DATA();
					panelData.m_BlockNum = cell.uid;

					panelData.m_PosX = cell.x;
					panelData.m_PosY = cell.y;

					panelData.blockType = cell.blockType;

					panelData.attrType1 = cell.attrType1;
					panelData.attrType2 = cell.attrType2;
					panelData.attrType3 = cell.attrType3;

					panelData.attrValue1 = cell.attrValue1;

					m_GameSceneData.m_PanelList.Add(panelData);
					if (panelData.m_BlockNum > 256) {
						m_GameSceneData.m_ExistHighNum256 = true;
					}
					if (panelData.m_BlockNum > 1024) {
						m_GameSceneData.m_ExistHighNum1024 = true;
					}
				}
			}

			// These values come from the freshly built object, so they hold GAMESCENE_DATA's
			// starting values rather than anything saved.
			m_Score = m_GameSceneData.m_Score;
			m_CurrentSecond = m_GameSceneData.m_Time;
			m_currentHighestNum = m_GameSceneData.m_HighestCellNum;

			m_GetCoin = m_GameSceneData.m_GetCoin;

			isExistHighNum256 = m_GameSceneData.m_ExistHighNum256;
			isExistHighNum1024 = m_GameSceneData.m_ExistHighNum1024;

			m_Continue_Count = m_GameSceneData.m_ContinueCount;

			isLoadGameResultOn = m_GameSceneData.isResultOn;
		}

		// Runs even when isNoPanel skips the layout, adding each extra score onto the current
		// m_Score.
		if (TempAddScore.Count != 0) {
			for (int i = 0; i < TempAddScore.Count; i++)
				m_Score += TempAddScore[i];
		}

		m_TopInfo_Stage.stageMissionInfo.UpdateScore(m_Score);
	}
	#endregion

	#region LOAD_DATA

	/// <summary>
	/// Loads stage stageNum + 1 from Resources under stage/Normal or stage/Normal_B; a non-null
	/// stageFilename is read from disk instead. Map size defaults to 4x4, and MAPSIZE picks 3 to 8
	/// cells per side; any other value keeps 4x4.
	/// </summary>
	public void LoadStageData() {
		TextAsset stageTextAsset = null;
		if (MainSceneScript.isTypeNormal) {
			stageTextAsset = Resources.Load<TextAsset>("stage/Normal/" + (MainSceneScript.stageNum + 1));
		}
		else {
			stageTextAsset = Resources.Load<TextAsset>("stage/Normal_B/" + (MainSceneScript.stageNum + 1));
		}

		// A map played from the map editor is read from its file.
		string jsonString = MainSceneScript.stageFilename != null ? System.IO.File.ReadAllText(MainSceneScript.stageFilename) : stageTextAsset.text;
		m_StageData = JsonUtility.FromJson< StageData >( jsonString );

		m_StageData.mapSizeX = 4;
		m_StageData.mapSizeY = 4;
		if ( Data_Manager.Instance.m_StageData.mapSize == MAPSIZE.MAP_3x3 ) {
			m_StageData.mapSizeX = 3;
			m_StageData.mapSizeY = 3;
		} else if ( Data_Manager.Instance.m_StageData.mapSize == MAPSIZE.MAP_5x5 ) {
			m_StageData.mapSizeX = 5;
			m_StageData.mapSizeY = 5;
		} else if ( Data_Manager.Instance.m_StageData.mapSize == MAPSIZE.MAP_6x6 ) {
			m_StageData.mapSizeX = 6;
			m_StageData.mapSizeY = 6;
		} else if ( Data_Manager.Instance.m_StageData.mapSize == MAPSIZE.MAP_7x7 ) {
			m_StageData.mapSizeX = 7;
			m_StageData.mapSizeY = 7;
		} else if ( Data_Manager.Instance.m_StageData.mapSize == MAPSIZE.MAP_8x8 ) {
			m_StageData.mapSizeX = 8;
			m_StageData.mapSizeY = 8;
		}
	}

#endregion

	/// <summary>
	/// Opens the stage's tutorial prefab under TutorialRoot and returns true when a prefab name is
	/// set, and stage 1 also logs an analytics event; callers use the result to skip the gift
	/// popup.
	/// </summary>
	public bool CheckTutorial() {
		if (!string.IsNullOrEmpty(m_StageData.tutorialPrefabName)) {

			if (MainSceneScript.stageNum + 1 == 1) {
				GA_Event_Tutorial1();
			}

			Debug.Log("tutorial prefabName:" + m_StageData.tutorialPrefabName);
			GameObject prefab = Resources.Load< GameObject >( m_StageData.tutorialPrefabName );
			GameObject tutorial = Instantiate( prefab, TutorialRoot );
			tutorial.SetActive( true );
			return true;
		}

		return false;
	}

	/// <summary>
	/// Adds one to the stored classic play count and opens the first tutorial entry whose negative
	/// stagenum equals minus that count, so the third classic game matches stagenum -3. The new
	/// count is saved whether or not a tutorial opened.
	/// </summary>
	public bool CheckTutorialClassic() {
		int classic_count = PlayerPrefs.GetInt("ClassicPlayTime", 0);
		classic_count += 1;
		bool tutorialShown = false;
		foreach (var t in gamedata.tutorialData) {
			if (t.stagenum < 0 && t.stagenum == classic_count * (-1)) {
				GameObject prefab = Resources.Load<GameObject>(t.prefabName);
				GameObject tutorial = Instantiate(prefab, TutorialRoot);
				tutorial.SetActive(true);
				tutorialShown = true;
				break;
			}

		}

		PlayerPrefs.SetInt("ClassicPlayTime", classic_count);
		return tutorialShown;
	}

	#region OTHER_BUTTON

	public void SetNotification( bool isOn ) {
		if ( isOn )
			PlayerPrefs.SetInt( "isNotification", 1 );
		else PlayerPrefs.SetInt( "isNotification", 0 );
	}

	#endregion

	/// <summary>
	/// Clears the static reference so that Instance does not return a destroyed object.
	/// </summary>
	void OnDestroy () {
		    _instance = null;
	}

	public static void GA_LOG_SCREEN(string screen)
    {
        GoogleAnalyticsV4.getInstance().LogScreen(screen);
    }

	/// <summary>
	/// Stage categories use the 1-based stage number padded to five digits, so stageNum 6 gives
	/// Stage_00007.
	/// </summary>
	public static void GA_Event_PlayTime(long playtime) {
		GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
			.SetEventCategory(string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1))
			.SetEventAction("PlayTime")
			.SetEventValue(playtime));
    }

	/// <summary>
	/// Sends uses per play as a whole percentage; 3 uses over 12 plays gives 25.
	/// </summary>
	public static void GA_Event_UseItem(string itemName, long itemCount, long playCount) {
		GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
			.SetEventCategory(string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1))
			.SetEventAction("UseItem_" + itemName)
			.SetEventValue((long) (( float )itemCount / ( float )playCount * 100)));
	}

	/// <summary>
	/// Sends the average clear time, truncated; 900 over 4 clears gives 225.
	/// </summary>
	public static void GA_Event_ClearTime(long clearTime, int clearCount) {
		GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
			.SetEventCategory(string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1))
			.SetEventAction("ClearTime")
			.SetEventValue((long)(( float )clearTime / ( float )clearCount)));
	}

	public static void GA_Event_Tutorial1() {
		GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
			.SetEventCategory(string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1))
			.SetEventAction("Tutorial1"));
	}

	public static void GA_Event_Classic() {
		FBLog("Start_Classic");
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
			.SetEventCategory("Classic")
			.SetEventAction("Classic"));
	}


	public static void GA_Event_MainCount(int playCount) {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
			.SetEventCategory("Stage_00000")
			.SetEventAction("Play")
			.SetEventLabel(string.Format("PlayCount_{0:D5}", playCount))
			.SetEventValue(1));
    }

	/// <summary>
	/// Also logs through FBLog for stages 1 to 5 and every fifth stage after that, such as 10 and
	/// 15.
	/// </summary>
	public static void GA_Event_PlayCount(int playCount) {

		string playStageName = string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1);

		if(MainSceneScript.stageNum < 5 || (MainSceneScript.stageNum + 1)%5 == 0) {
			FBLog("Start_"+ playStageName);
		}

		GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
			.SetEventCategory(playStageName)
			.SetEventAction("Play")
			.SetEventLabel(string.Format("PlayCount_{0:D5}", playCount))
			.SetEventValue(1));
	}

	/// <summary>
	/// When any continue was used, sends 100 divided by the stage's play count, which is 25 for
	/// four plays; with none used, it sends 0 under the same label.
	/// </summary>
	public static void GA_Event_Continue() {
        if (Data_Manager.Instance.m_Continue_Count > 0)
        {
			var scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);

			GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
				.SetEventCategory(string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1))
				.SetEventAction("Continue")
				.SetEventLabel("ClearContinue")
				.SetEventValue((long)((1 / (float)scoreData.playCount) * 100)));
		}
        else
        {
			var scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);

			GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
				.SetEventCategory(string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1))
				.SetEventAction("Continue")
				.SetEventLabel("ClearContinue")
				.SetEventValue(0));
		}
	}

    /// <summary>
    /// Sends four events for the cleared stage: the clear rate as a percentage of plays (3 clears
    /// over 6 plays gives 50), the score, the stars and the moves left.
    /// </summary>
    public static void GA_Event_Clear(int totalStar, int totalScore, int leftMove) {

		GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();

		var scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);

		ga.LogEvent(new EventHitBuilder()
			.SetEventCategory(string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1))
			.SetEventAction("Clear")
			.SetEventLabel(string.Format("ClearCount_{0:D5}", scoreData.clearCount))
			.SetEventValue((long)(((float)scoreData.clearCount / (float)scoreData.playCount) * 100)));
		ga.LogEvent(new EventHitBuilder()
			.SetEventCategory(string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1))
			.SetEventAction("Score")
			.SetEventLabel("StageScore")
			.SetEventValue(totalScore));
		ga.LogEvent(new EventHitBuilder()
			.SetEventCategory(string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1))
			.SetEventAction("Star")
			.SetEventLabel("StarCount")
			.SetEventValue(totalStar));
		ga.LogEvent(new EventHitBuilder()
			.SetEventCategory(string.Format("Stage_{0:D5}", MainSceneScript.stageNum + 1))
			.SetEventAction("Move")
			.SetEventLabel("MoveRemain")
			.SetEventValue((long)leftMove));
    }

    #region Facebook_Event
    public static void FBLog(string log) {
	}

	public static void FBLog2(string log, string json) {
	}

	public static void FBLogPurchase(double amount, string currency, string json) {
	}
	#endregion

	//SuperCell 판단
	public bool CheckSuperCellNumber(int blockNum) {
		// Numbers outside 2..4096 map to slot 0, so they report the flag for 2.
		return isSuperCell[returnArrayNum(blockNum)];
	}

	/// <summary>
	/// Spawns a pooled score label at the position under the shared effect root, sends it "+reward"
	/// through SendMessage, and plays the gold bonus particle there.
	/// </summary>
	public void GetRewardCoinSpot(Vector3 position, int reward) {
		var scoreObject = ObjectPooler.Get(OBJECTPOOL.SCORE2).Spawn(position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot.transform);
		scoreObject.SendMessage("SetText", "+" + reward);
		m_Particle_Manager.PlayEffect(PARTICLEEFFECT.STARGOLDBONUS, position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, false);
	}

	/// <summary>
	/// Launches coinCount flying coins, each after its own random delay of 0.5 to 1.0 second,
	/// starting at a random point within 300 units of m_CoinParent's origin and heading for the
	/// main coin label. Only the coin with index 0 passes coinUpdate as true.
	/// </summary>
	public void GetCoinMainScreen(int reward, int coinCount) {

		Vector3 DesPos = m_Label_MainCoin.transform.position;
		Transform startParent = m_CoinParent;

		for (int i = 0; i < coinCount; i++) {
			// The loop variable is copied so that each delayed callback sees its own index rather
			// than the shared i, which has reached coinCount by the time the callbacks run.
			int coinIndex = i;
			LeanTween.delayedCall(UnityEngine.Random.Range(0.5f, 1.0f), () => {
				bool coinUpdate = false;
				if (coinIndex == 0) {
					coinUpdate = true;
				}
				CoinFly(reward,
					UnityEngine.Random.insideUnitCircle * 300,
					DesPos,
					startParent,
					coinUpdate);
			});
		}
	}

	/// <summary>
	/// Reward type 0 flies to the coin label with coinUpdate true; other types fly to
	/// itemContainPosition with false.
	/// </summary>
	public void GetRewardAction(int rewardType, int rewardValue) {

		Vector3 DesPos = itemContainPosition.position;
		if (rewardType == 0) {
			DesPos = m_Label_MainCoin.transform.position;
		}
		Transform startParent = m_CoinParent;


		LeanTween.delayedCall(UnityEngine.Random.Range(0.5f, 1.0f), () => {
			bool coinUpdate = false;
			if (rewardType == 0) {
				coinUpdate = true;
			}
			CoinFly_Reward(rewardType, rewardValue,
				UnityEngine.Random.insideUnitCircle * 300,
				DesPos,
				startParent,
				coinUpdate);
		});
	}

	/// <summary>
	/// Converts the destination into the parent's local space, because the start is applied as a
	/// local position and SetDes receives local coordinates; SetType is given the reward type.
	/// </summary>
	public void CoinFly_Reward(int rewardType, int rewardValue, Vector3 startPos, Vector3 desPos, Transform parent, bool coinUpdate) {

		desPos = parent.InverseTransformPoint(desPos);
		GameObject coinObject = Instantiate(m_CoinFly, startPos, Quaternion.identity, parent);

		var coinTransform = coinObject.transform;

		// startPos is reapplied as a local position, which replaces the world position passed to
		// Instantiate.
		coinTransform.localPosition = startPos;
		coinTransform.localScale = new Vector3(1, 1, 1);
		coinTransform.GetComponent<Coin_Fly>().SetType(rewardType);
		coinTransform.GetComponent<Coin_Fly>().SetDes(desPos, rewardValue, coinUpdate);

		m_Particle_Manager.PlayEffect(PARTICLEEFFECT.MISSIONBG, coinTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, false);
	}

	/// <summary>
	/// Works like CoinFly_Reward but always passes 0 to SetType.
	/// </summary>
	public void CoinFly(int reward, Vector3 startPos, Vector3 desPos, Transform parent, bool coinUpdate) {

		desPos = parent.InverseTransformPoint(desPos);
		GameObject coinObject = Instantiate(m_CoinFly, startPos, Quaternion.identity, parent);

		var coinTransform = coinObject.transform;

		coinTransform.localPosition = startPos;
		coinTransform.localScale = new Vector3(1, 1, 1);
		coinTransform.GetComponent<Coin_Fly>().SetType(0);
		coinTransform.GetComponent<Coin_Fly>().SetDes(desPos, reward, coinUpdate);

		m_Particle_Manager.PlayEffect(PARTICLEEFFECT.MISSIONBG, coinTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, false);
	}
}
