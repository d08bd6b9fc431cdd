/*
 * A loading-screen overlay kept across scene loads and created on first read of instance from the
 * "Prefab/UI Loading" resource. Each static Open call shows the overlay and starts a coroutine.
 * The coroutine waits for the animator's loading_idle state, then either loads New_UI or calls the
 * caller's onChange(0). Most variants then trigger a close animation, wait for the End state, call
 * onChange(1) and hide the overlay. The static methods use _instance directly, so instance must be
 * read once before any of them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class UILoader : MonoBehaviour {

	static UILoader _instance = null;

	public Animator animator;
	public GameObject uiroot;
	
	public static UILoader instance {
		get {
			// Created only once; Awake's DontDestroyOnLoad keeps the object alive, so later reads
			// return the same loader.
			if(_instance == null) {
				GameObject prefab = Resources.Load<GameObject>("Prefab/UI Loading");
				GameObject loaderObject = Instantiate(prefab);
				
				_instance = loaderObject.GetComponent<UILoader>();
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Has no body; calling it through instance only forces the getter to create the loader.
	/// </summary>
	public void Init() {}

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public static void OpenReloadLevel(bool isIdle = false) {
		_instance.uiroot.SetActive(true);
		if (isIdle)
		{
			_instance.animator.SetTrigger("idle");
		}
		_instance.StartCoroutine(_instance._OpenReloadLevel());
	}

	public static void OpenMainMenu(bool isIdle = false) {
		_instance.uiroot.SetActive(true);
		if (isIdle)
		{
			_instance.animator.SetTrigger("idle");
		}
		_instance.StartCoroutine(_instance._OpenMainMenu());
	}
	
	/// <summary>
	/// Works like Open(onChange), but the close animation waits for Close(). _Open3 clears canClose
	/// before its first yield, so a Close() made before this call has no effect.
	/// </summary>
	public static void Open(System.Action<int> onChange, bool isIdle) {
		_instance.uiroot.SetActive(true);
		if (isIdle)
		{
			_instance.animator.SetTrigger("idle");
		}

		_instance.StartCoroutine(_instance._Open3(onChange));
	}

	public static void Open(System.Action<int> onChange) {
		_instance.uiroot.SetActive(true);
		
		_instance.StartCoroutine(_instance._Open(onChange));
	}
	
	public static void Open2(System.Action<int> onChange) {
		_instance.uiroot.SetActive(true);
		
		_instance.StartCoroutine(_instance._Open2(onChange));
	}

	public IEnumerator _OpenReloadLevel() {
		uiroot.SetActive(true);
		// Polls once per frame until the animator reaches loading_idle, so the scene load starts
		// only after the loading animation has reached its idle state.
		while(!IsIdle)
		{
			yield return 0;
		}

        // Cancels every LeanTween tween and clears the pools before New_UI loads.
        LeanTween.cancelAll();
        ObjectPooler.AllDelayDespawn();
        ObjectPooler.Get(OBJECTPOOL.CHARACTER).DespawnAll();
        // Unlike _OpenMainMenu, this coroutine does not close or hide the overlay after the load.
        yield return SceneManager.LoadSceneAsync("New_UI");
	}
	
	public IEnumerator _OpenMainMenu() {
		uiroot.SetActive(true);
		while(!IsIdle)
		{
			yield return 0;
		}
        LeanTween.cancelAll();
        ObjectPooler.AllDelayDespawn();
        ObjectPooler.Get(OBJECTPOOL.CHARACTER).DespawnAll();
        yield return SceneManager.LoadSceneAsync("New_UI");
		
		animator.SetTrigger("close");
		// One frame is yielded after the trigger so the animator can process it before IsEnd is
		// polled.
		yield return 0;
		while(!IsEnd) {
			yield return 0;
		}
		yield return 0;
		
		uiroot.SetActive(false);
	}

    /// <summary>
    /// Static flag set by Close(); only _Open3 reads it, and it holds the close animation until the
    /// flag is true.
    /// </summary>
    static bool canClose = false;
    public static void Close()
    {
        canClose = true;
    }

    public IEnumerator _Open(System.Action<int> onChange) {
		while (!IsIdle)
		{
			yield return 0;
		}

		// onChange(0) marks the moment the overlay reaches idle; onChange(1) follows after the End
		// state, just before the overlay hides.
		if(onChange != null) {
			onChange(0);
		}
		
		animator.SetTrigger("close");
		yield return 0;
		while(!IsEnd) {
			yield return 0;
		}
		
		if(onChange != null) {
			onChange(1);
		}
		
		uiroot.SetActive(false);
	}
	
	public IEnumerator _Open2(System.Action<int> onChange) {
		while (!IsIdle)
		{
			yield return 0;
		}
		
		if(onChange != null) {
			onChange(0);
		}
		
		// Identical to _Open except that it fires the close2 trigger.
		animator.SetTrigger("close2");
		yield return 0;
		while(!IsEnd) {
			yield return 0;
		}
		
		if(onChange != null) {
			onChange(1);
		}
		
		uiroot.SetActive(false);
	}

	public IEnumerator _Open3(System.Action<int> onChange)
	{
		canClose = false;
		while (!IsIdle)
		{
			yield return 0;
		}

		if(onChange != null) {
			onChange(0);
		}

		while(!canClose) {
			yield return 0;
		}

		animator.SetTrigger("close");
		yield return 0;
		while(!IsEnd) {
			yield return 0;
		}
		
		if(onChange != null) {
			onChange(1);
		}
		
		uiroot.SetActive(false);
	}


	public bool IsEnd {
		get {
			// Checks only animator layer 0 for a state named "End".
			return animator.GetCurrentAnimatorStateInfo(0).IsName("End");
		}
	}

	public bool IsIdle {
		get {
			return animator.GetCurrentAnimatorStateInfo(0).IsName("loading_idle");
		}
	}

	public bool IsIdle2 {
		get {
			return animator.GetCurrentAnimatorStateInfo(0).IsName("loading_idle2");
		}
	}
}
