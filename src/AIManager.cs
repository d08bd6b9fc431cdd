/*
 * Runs simulated play tests of stage map files and shows their progress in a full-screen IMGUI
 * overlay. Each public Test method empties AILogger and the result logger, then starts a
 * coroutine. That coroutine calls StartWork, which sets isWorking and disables the EventSystem,
 * logs its settings and runs TestStage for each map. TestStage steps a fresh Simulator one call
 * per frame and stops early once the cancel button's StopWork clears isWorking. Update pulls the
 * windowed log text for OnGUI, and DoMyWindow shows per-play result strings from AIResultLogger.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class AIManager : MonoBehaviour {
	public static AIManager instance;

	bool isAuto = false;	// 컨트롤로만 움직이는지

	bool isWorking = false;	// 전체 프로세스 진행
	Simulator sim;
	EventSystem eventSystem;

	Action<TestResultData[]> onTestComplete; 
	bool isTestWorking = false;

	public string teststr;

	int loggerType;

	/// <summary>
	/// The EventSystem found here is the one StartWork and StopWork switch off and on, so the scene
	/// needs one before a test starts.
	/// </summary>
	void Awake()
	{
		instance = this;
		eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem> ();
	}

	void OnDestroy()
	{
		instance = null;
		if (background != null)
			Destroy (background);
	}

	string debugstr = string.Empty;

	public Vector2 scrollPosition = Vector2.zero;

	// Use this for initialization
	void Start () {
	}

	public void TestGenerateStage(string workingFolder, int startNumber, int endNumber, int repeat)
	{

		AILogger.Instance.Clear ();
		resultLogger.Clear ();

		StartCoroutine (TestGenerateStageProcess (workingFolder, startNumber, endNumber, repeat));
	}
	/// <summary>
	/// Logs its parameters, forces the log view to the end, waits one frame and then clears
	/// isTestWorking; it runs no simulation.
	/// </summary>
	public IEnumerator TestGenerateStageProcess(string workingFolder, int startNumber, int endNumber, int repeat)
	{
		StartWork ();
		AILogger.Instance.AddLogLine ("== 제네레이터 작업시작 ==");
		AILogger.Instance.AddLogFormat("작업폴더 : {0}\n", workingFolder);
		AILogger.Instance.AddLogFormat("시작레벨 : {0}\n", startNumber);
		AILogger.Instance.AddLogFormat("종료레벨 : {0}\n", endNumber);
		AILogger.Instance.AddLogFormat("반복횟수 : {0}\n", repeat);

		ScrollUpdate ();
		yield return 0;

		isTestWorking = false;
	}

	public void TestDefaultStage(string workingFolder, int startNumber, int endNumber, int repeat)
	{

		AILogger.Instance.Clear ();
		resultLogger.Clear ();

		StartCoroutine (TestDeafultStageProcess (workingFolder, startNumber, endNumber, repeat));
	}
	public IEnumerator TestDeafultStageProcess(string workingFolder, int startNumber, int endNumber, int repeat)
	{
		StartWork ();
		AILogger.Instance.AddLogLine ("== 테스터 작업시작 ==");
		AILogger.Instance.AddLogFormat("작업폴더 : {0}\n", workingFolder);
		AILogger.Instance.AddLogFormat("시작레벨 : {0}\n", startNumber);
		AILogger.Instance.AddLogFormat("종료레벨 : {0}\n", endNumber);
		AILogger.Instance.AddLogFormat("반복횟수 : {0}\n", repeat);

		ScrollUpdate ();

		// Each stage start..end found in the working folder is tested as TestCurrentStage tests one.
		List<TestResultData> resultDataList = new List<TestResultData> ();
		for (int stage = startNumber; stage <= endNumber; ++stage)
			if (System.IO.File.Exists(Application.streamingAssetsPath + "/" + workingFolder + "/" + stage + ".json"))
				yield return StartCoroutine(TestStage(resultDataList, Application.streamingAssetsPath + "/" + workingFolder + "/" + stage + ".json", repeat));

		isTestWorking = false;
	}

	public void TestCurrentStage(string mapPath, string workingFolder, int stageNumber, int repeat)
	{

		AILogger.Instance.Clear ();
		resultLogger.Clear ();

		StartCoroutine (TestCurrentStageProcess (mapPath, workingFolder, stageNumber, repeat));
	}
	public IEnumerator TestCurrentStageProcess(string mapPath, string workingFolder, int stageNumber, int repeat)
	{
		StartWork ();
		AILogger.Instance.AddLogLine ("== 테스터(현재) 작업시작 ==");
		AILogger.Instance.AddLogFormat("작업폴더 : {0}\n", workingFolder);
		AILogger.Instance.AddLogFormat("스테이지 : {0}\n", stageNumber);
		AILogger.Instance.AddLogFormat("반복횟수 : {0}\n", repeat);

		ScrollUpdate ();


		List<TestResultData> resultDataList = new List<TestResultData> ();

		yield return StartCoroutine(TestStage(resultDataList, mapPath, repeat));

		isTestWorking = false;
	}

	/// <summary>
	/// Runs repeatCount independent plays of one map. Each play uses a fresh Simulator that shares
	/// this manager's resultLogger, and each finished play appends one TestResultData to
	/// resultDataList.
	/// </summary>
	IEnumerator TestStage(List<TestResultData> resultDataList, string mapPath, int repeatCount)
	{
		AILogger.Instance.AddLogLine ("테스트 시작 : " + mapPath);

		ScrollUpdate();
		for(int i=0;i<repeatCount;++i)
		{
			AILogger.Instance.AddLog (i + 1);

			TestResultData result = new TestResultData ();

			sim = new Simulator ();
			sim.resultLogger = resultLogger;
			sim.Setup (mapPath);

			// Calls sim.Start once per frame until the simulator reports over or missionClear; if
			// StopWork has cleared isWorking the coroutine ends at once and the unfinished play is
			// not recorded.
			do {
				if (!isWorking)
					yield break;

				AILogger.Instance.AddLog (".");

				sim.Start ();

				yield return 0;
			} while(!sim.over && !sim.missionClear);

			if (sim.over)
				AILogger.Instance.AddLog ("Fail");
			if (sim.missionClear)
				AILogger.Instance.AddLog ("Sucess");
			
			AILogger.Instance.AddLog ("\n");
			ScrollUpdate ();

			result.count = i + 1;
			result.mission = sim.mapMissionType;
			result.limit_move = sim.moveLimit;
			result.a_move = sim.moveCount;
			// end_move is the moves left, e.g. a limit of 20 with 12 used gives 8; time counts 3
			// per move, so 12 moves give 36.
			result.end_move = sim.moveLimit - sim.moveCount;
			result.a_score = sim.over ? 0 : sim.score;
			result.a_star = sim.star;
			result.complete = sim.missionClear;
			result.time = sim.moveCount * 3f;
			result.bestMerge = sim.bestMerge;
			result.bestMergeCount = sim.bestMergeCount;

			resultDataList.Add (result);

			yield return 0;
		}
	}

	/// <summary>
	/// Keyboard control of the current simulator: arrow keys move in one direction, S steps and
	/// turns on auto mode, and L calls loadall. In auto mode sim.Start runs every frame until the
	/// play ends. It needs sim to have been set by TestStage.
	/// </summary>
	void _Update () {
		if (Input.GetKeyUp (KeyCode.UpArrow)) {
			sim.MovePanelTest (DRAG_DIRECTION.UP, false);
		} else if (Input.GetKeyUp (KeyCode.DownArrow)) {
			sim.MovePanelTest (DRAG_DIRECTION.DOWN, false);
		} else if (Input.GetKeyUp (KeyCode.LeftArrow)) {
			sim.MovePanelTest (DRAG_DIRECTION.LEFT, false);
		} else if (Input.GetKeyUp (KeyCode.RightArrow)) {
			sim.MovePanelTest (DRAG_DIRECTION.RIGHT, false);
		}  else if (Input.GetKeyUp (KeyCode.S)) {
			sim.Start ();
			isAuto = true;
		} else if (Input.GetKeyUp(KeyCode.L)) {
			sim.loadall ();
		}

		if (!sim.over && !sim.missionClear && isAuto) {

			sim.Start ();
		}
		debugstr = AILogger.Instance.GetString ();
	}

	/// <summary>
	/// Refreshes the log text each frame for the window at the scrollbar position, replacing
	/// whatever GetString() last cached in lastString.
	/// </summary>
	void Update()
	{
		debugstr = AILogger.Instance.GetString (vSbarValue);
	}

	/// <summary>
	/// Alternative overlay showing teststr beside a scrollbar whose thumb is fixed at half size.
	/// </summary>
	void OnGUI2 () {
		GUIStyle style = new GUIStyle (GUI.skin.label);
		if (background == null)
			background = MakeTex(2, 2, new Color32(56, 56, 56, 255));
		style.normal.background = background;
		style.padding = new RectOffset (10,10,10,10);
		GUILayout.BeginArea(new Rect (0, 0, Screen.width, Screen.height), style);
		GUILayout.BeginHorizontal ();
		GUILayout.Label (teststr, GUILayout.MaxHeight (Screen.height * 0.9f));
		vSbarValue = GUILayout.VerticalScrollbar (vSbarValue,0.5f,0f,1f, GUILayout.MaxHeight (Screen.height * 0.9f));
		GUILayout.EndHorizontal ();
		GUILayout.EndArea();
	}

	public float vSbarValue;
	Texture2D background;

	void OnGUI () {
		// Drawn only while isWorking, which stays true after a test finishes until the
		// cancel/close button calls StopWork.
		if (isWorking) {
			GUIStyle style = new GUIStyle (GUI.skin.label);
			if (background == null)
				background = MakeTex (2, 2, new Color32 (56, 56, 56, 255));
			style.normal.background = background;
			style.padding = new RectOffset (10, 10, 10, 10);
			GUILayout.BeginArea (new Rect (0, 0, Screen.width, Screen.height), style);
			if (GUILayout.Button ("취소/닫기", GUILayout.Height (Screen.height * 0.05f), GUILayout.MaxWidth(300f))) {
				StopWork ();
			}
			GUILayout.Label ("AI 테스터");
			GUILayout.BeginHorizontal ();
			GUILayout.Label (debugstr, GUILayout.MaxHeight (Screen.height * 0.9f));
			float scrollHeightRate = 1f;
			try{
				// Thumb size is visible lines over total lines, assuming 18.2 pixels per line in
				// 90% of the screen. At 1000 px that is about 49.5 lines, so 200 logged lines give
				// about 0.25. With no lines the float division gives infinity, which Clamp01 turns
				// into 1.
				scrollHeightRate = (Screen.height * 0.9f / 18.2f) / AILogger.Instance.lineCount;
				scrollHeightRate = Mathf.Clamp01(scrollHeightRate);
			}
			catch
			{
			}
			vSbarValue = GUILayout.VerticalScrollbar (vSbarValue, scrollHeightRate, 0f, 1f, GUILayout.MaxHeight (Screen.height * 0.9f));
			GUILayout.EndHorizontal ();
			GUILayout.EndArea ();

			windowRect = GUI.Window (0, windowRect, DoMyWindow, "Result");
		}
	}

	public Rect windowRect = new Rect(20,120,240,240);

	int loggerPointer = -1;
	bool isAutoUpdate = true;
	/// <summary>
	/// Lets the user browse result strings: the top 20 pixels drag the window, the slider and the
	/// previous/next buttons pick an index, and Auto pins the view to the newest result.
	/// </summary>
	void DoMyWindow(int windowID) {
		GUI.DragWindow(new Rect(0, 0, 10000, 20));

		loggerPointer = Mathf.RoundToInt(GUILayout.HorizontalSlider (loggerPointer, 0, resultLogger.resultCount - 1));

		GUILayout.BeginHorizontal ();
		if (GUILayout.Button ("이전")) {
			// Leaving auto mode first jumps to the newest index, so with 5 results a first press
			// of previous shows index 3.
			if (isAutoUpdate) {
				isAutoUpdate = false;
				loggerPointer = resultLogger.resultCount - 1;
			}
			loggerPointer = Mathf.Max (0, loggerPointer - 1);
		}
		if (GUILayout.Button ("다음")) {
			if (isAutoUpdate) {
				isAutoUpdate = false;
				loggerPointer = resultLogger.resultCount - 1;
			}
			loggerPointer = Mathf.Min (resultLogger.resultCount - 1, loggerPointer + 1);
		}
		GUILayout.EndHorizontal ();


		isAutoUpdate = GUILayout.Toggle (isAutoUpdate, "Auto");
		if (isAutoUpdate) {
			loggerPointer = resultLogger.resultCount - 1;
			GUILayout.Label (loggerPointer + "\n" + resultLogger.GetLastResult ());
		} 
		else {
			GUILayout.Label (loggerPointer + "\n" + (resultLogger.resultCount > 0 ? resultLogger.GetResult (loggerPointer) : string.Empty));
		}
	} 

	AIResultLogger resultLogger = new AIResultLogger();

	public void StartWork()
	{
		isTestWorking = true;
		isWorking = true;

		// Disabling the EventSystem stops the scene's UI from taking input under the overlay.
		eventSystem.enabled = false;
	}
	public void StopWork()
	{
		isWorking = false;

		eventSystem.enabled = true;
	}

	public void ScrollUpdate()
	{
		// Sets the scroll value to the largest float, beyond the 0 to 1 range OnGUI gives the
		// scrollbar.
		vSbarValue = float.MaxValue;
	}

	/// <summary>
	/// Builds a solid-colour texture by filling all width*height pixels and uploading them with
	/// Apply. OnGUI uses a 2x2 dark grey one, made once and destroyed in OnDestroy.
	/// </summary>
	Texture2D MakeTex(int width, int height, Color col)
	{
		Color[] pix = new Color[width * height];
		for (int i = 0; i < pix.Length; ++i)
		{
			pix[i] = col;
		}
		Texture2D result = new Texture2D(width, height);
		result.SetPixels(pix);
		result.Apply();
		return result;
	}

}
