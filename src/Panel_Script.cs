/*
 * Runs one numbered block on a merge-puzzle board: its look, its moves and merges, its removal,
 * and its beat sounds and score effects. The object is pooled. Awake gathers its renderers once,
 * OnSpawn and OnDespawn set up and reset its state each time it is reused, and board code reached
 * through Data_Manager.Instance calls MovePanel or MoveAndDeletePanel to move it. After a merging
 * move, the absorbed panel is despawned, UpgradeBlock doubles m_BlockNum, and SetupSprite
 * refreshes the sprites and adds a beat-sound entry. Coroutines run on two schedulers: Unity
 * coroutines started by name, which StopAnim stops, and MEC coroutines tagged with hashCode, which
 * OnDespawn and SetActive kill. Flags such as nowMoving, isCombineAnim and isAnotherAnimating let
 * those coroutines wait on each other.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MEC;
using TMPro;
using System;
using System.Collections.Generic;

/// <summary>
/// One instance sits on each block object. Board position, number, block type and three attribute
/// layers all live here and are read by the board managers.
/// </summary>
public class Panel_Script : MonoBehaviour
{
	/// <summary>
	/// Cached in Awake. SetPos, MovePanel, MoveAndDeletePanel and the shake coroutines fetch the
	/// transform again if the cache is still null.
	/// </summary>
	public GameObject thisGameObject;
	public Transform thisTransform;

	public Transform rootTransform;

	/// <summary>
	/// The block's value. It picks sprites, sound indices (through returnArrayNum), score and SFX.
	/// SetNum and UpgradeBlock keep the text in step with it.
	/// </summary>
	public TextMeshPro m_BlockNumText;
	public int m_BlockNum;

	/// <summary>
	/// Board column and row stored as floats. Callers cast them to int to index m_BG_List and
	/// SetPanel_Array, so they must hold whole numbers inside the map.
	/// </summary>
	public Vector2 Pos;

	Touch_Manager touch_Manager;

	/// <summary>
	/// Movement and merge flags, all cleared by OnDespawn. nowMoving is true from the start of a
	/// move call until its coroutine finishes. WillDelete is set on the panel that another panel
	/// absorbs.
	/// </summary>
	public bool WillBlockMove;
	public bool nowMoving;
	public bool WillDelete;
	public bool isCombining;
	/// <summary>
	/// Set only by MoveEmotionAndCheckSuperCell, and only in Classic mode. When set, SetScore gives
	/// double points and the game-over score gives four times the number.
	/// </summary>
	public bool isSuperCell = false;

	/// <summary>
	/// True between StartAnimation and StopAnimation or OnDespawn. CheckDeleteMusic reads it on
	/// every panel to decide whether the beat sound for a number should keep playing.
	/// </summary>
	public bool isBeatAnimation;
	BlockCreate_Manager blockCreat_Manager;

	BLOCK_ANIMATION anim_State;

	public Animator rootAnimator;

	public SpriteRenderer FaceSprite;
	public SpriteRenderer EyeSprite;
	public SpriteRenderer MouthSprite;
	public SpriteRenderer BodySprite;

	public SpriteRenderer EyeSprite_Animation;
	public SpriteRenderer MouthSprite_Animation;

	public GameObject m_GameOverScore;

	public SpriteRenderer m_Face_SpriteRenderer;
	public SpriteRenderer m_Body_SpriteRenderer;

	public GameObject m_SmokeEffect;

	public Cell_Anim_Script AnimScript;
	public Transform m_Image;

	/// <summary>
	/// Block type and attribute layers. UpdateCellType turns each value into an index of a renderer
	/// group, so the order of the enum values has to match the order of the object arrays.
	/// </summary>
	public BlockType cellType = BlockType.Normal;
	public CellType1 attrType1 = CellType1.None;
	public CellType2 attrType2 = CellType2.None;
	public CellType3 attrType3 = CellType3.None;

	/// <summary>
	/// One renderer array per entry of blockTypeObject, built in Awake in the same order, so list
	/// index i belongs to object i. The three attr lists follow the same rule with their object
	/// arrays.
	/// </summary>
	public List<Renderer[]> blockTypeRenderer = new List<Renderer[]>();

	public List<Renderer[]> attr1TypeRenderer = new List<Renderer[]>();

	public List<Renderer[]> attr2TypeRenderer = new List<Renderer[]>();

	public List<Renderer[]> attr3TypeRenderer = new List<Renderer[]>();

	/// <summary>
	/// The code uses attr1TypeObject[2] as a child moved under head, and attr1TypeObject[3] for the
	/// time-bomb countdown and its break effect, so that array needs at least four entries.
	/// </summary>
	public GameObject[] blockTypeObject;
	public GameObject[] attr1TypeObject;
	public GameObject[] attr2TypeObject;
	public GameObject[] attr3TypeObject;

	public TextMeshPro timeBombCountTxt;

	public int x;
	public int y;

	public GameObject body;
	public GameObject head;

	public Renderer[] bodyRenderer;
	public Renderer[] headRenderer;

	Sprite_Manager spriteManager;

	/// <summary>
	/// MEC tag unique to this instance, so Timing.KillCoroutines(hashCode) ends only this panel's
	/// Merge and Create coroutines.
	/// </summary>
	string hashCode;
	float speed = 0.6f;
	int[] scoreArray = new int[] { 4, 8, 16, 32, 64, 128, 256, 1024, 2048, 4096, 8192 };

	/// <summary>
	/// Added to the target y of both move methods, and also used as the rise height in
	/// JumpAnimation.
	/// </summary>
	public float yOffset = 0.15f;

	/// <summary>
	/// The resting scale. Awake applies it, and CheckMergeAnimation and CreateAnim restore it after
	/// their scale-from-zero pop.
	/// </summary>
	[Header("Default Sacle")]
	public float defaultScale = 1f;

	public bool active;
	/// <summary>
	/// One-shot callback. ProceeMergeComplete calls it once and then clears it.
	/// </summary>
	public Action OnMergeComplete;

	/// <summary>
	/// Gathers renderer arrays once for the life of the object. Every later UpdateCellType and
	/// OnDespawn call reuses these arrays, so renderers added or activated under these objects
	/// afterwards are never switched by this script.
	/// </summary>
	private void Awake()
	{
		hashCode = this.GetHashCode().ToString();
		rootAnimator = GetComponent<Animator>();
		// The four calls fill the lists in the same order as their object arrays, which the index
		// math in UpdateCellType depends on.
		SetRendererChild(blockTypeObject, blockTypeRenderer);
		SetRendererChild(attr1TypeObject, attr1TypeRenderer);
		SetRendererChild(attr2TypeObject, attr2TypeRenderer);
		SetRendererChild(attr3TypeObject, attr3TypeRenderer);

		// Head renderers are gathered before attr1TypeObject[2] is moved under head below. Because
		// of that order, headRenderer does not include that object's renderers, and hiding the
		// head in UpdateCellType leaves them alone.
		SetRenderer(head, out headRenderer);
		SetRenderer(body, out bodyRenderer);
		thisGameObject = gameObject;
		thisTransform = transform;
		// Resets the scale in case the prefab was saved with another scale.
		thisTransform.localScale = Vector3.one * defaultScale;


		// Puts this attribute object under head so it follows head's transform. This throws if
		// attr1TypeObject has fewer than three entries.
		attr1TypeObject[2].transform.parent = head.transform;
	}

	/// <summary>
	/// Stores one array per object. GetComponentsInChildren without an argument skips inactive
	/// children, so any renderer under an object that is inactive when Awake runs is left out of
	/// the list.
	/// </summary>
	private void SetRendererChild(GameObject[] gameObjects, List<Renderer[]> rendererList)
	{
		foreach (var typeObject in gameObjects)
		{
			rendererList.Add(typeObject.GetComponentsInChildren<Renderer>());
		}
	}

	private void SetRenderer(GameObject go, out Renderer[] renderers)
	{
		renderers = go.GetComponentsInChildren<Renderer>();
	}

	/// <summary>
	/// Start runs once per component, so the first setup goes through here. OnSpawn is public so it
	/// can run again on each reuse from the pool.
	/// </summary>
	void Start()
	{
		OnSpawn();
	}

	/// <summary>
	/// Puts a pooled block back to a neutral state. It stops LeanTween tweens on this object, the
	/// MEC coroutines tagged with hashCode and all Unity coroutines, then clears the type, the
	/// attributes and the flags. Only the block-type renderers are hidden here; attribute renderers
	/// stay as they were until UpdateCellType runs in the next OnSpawn. spriteManager and
	/// blockCreat_Manager become null, so anything that uses them needs OnSpawn first.
	/// </summary>
	public void OnDespawn()
	{
		active = false;
		spriteManager = null;
		blockCreat_Manager = null;
		LeanTween.cancel(gameObject);
		Timing.KillCoroutines(hashCode);
		StopAllCoroutines();
		// Runs while m_BlockNum still holds the old value, so the beat sound checked is the one
		// for this block's last number.
		CheckDeleteMusic();

		for (int i = 0; i < blockTypeRenderer.Count; ++i)
		{
			foreach (var renderer in blockTypeRenderer[i])
			{
				renderer.enabled = false;
			}
		}

		cellType = BlockType.Normal;
		attrType1 = CellType1.None;
		attrType2 = CellType2.None;
		attrType3 = CellType3.None;
		WillBlockMove = false;
		nowMoving = false;
		WillDelete = false;
		isCombining = false;
		isSuperCell = false;
		isBeatAnimation = false;
		anim_State = BLOCK_ANIMATION.NONE;
	}

	//Respawn 할 때 마다 호출
	public void OnSpawn()
	{
		// Draws the number text in front, the same order that SetSpriteOrderFront uses.
		m_BlockNumText.sortingLayerID = 0;
		m_BlockNumText.sortingOrder = 99;

		AnimScript.SetupAnimatorController(Data_Manager.Instance.m_Current_Sound_Set);

		spriteManager = Sprite_Manager.Instance;

		blockCreat_Manager = Data_Manager.Instance.m_BlockCreate_Manager;

		// Eyes, mouth and text are switched back on every spawn, because the Wood and Stone
		// branches below switch them off and a pooled object keeps that state.
		EyeSprite.enabled = true;
		MouthSprite.enabled = true;

		EyeSprite_Animation.enabled = true;
		MouthSprite_Animation.enabled = true;

		m_BlockNumText.GetComponent<Renderer>().enabled = true;

		// Clears any offset left on m_Image by JumpAnimation or by a merge.
		m_Image.localPosition = Vector3.zero;

		// OnDespawn resets cellType to Normal, so the Wood and Stone branches below run only if
		// the caller sets cellType before calling OnSpawn.
		if (cellType == BlockType.Normal)
		{
			MouthSprite_Animation.transform.localPosition = Vector2.zero;
			EyeSprite_Animation.transform.localPosition = Vector2.zero;

			// For 256 the mouth animator's parent gets a fixed local offset instead of
			// MouthSprite's position. ChangeEmotionState uses the same offset.
			if (m_BlockNum != 256)
			{
				AnimScript.m_EyeAnimator.transform.parent.transform.localPosition = EyeSprite.transform.localPosition;
				AnimScript.m_MouthAnimator.transform.parent.transform.localPosition = MouthSprite.transform.localPosition;
			}
			else
			{
				AnimScript.m_EyeAnimator.transform.parent.transform.localPosition = EyeSprite.transform.localPosition;
				AnimScript.m_MouthAnimator.transform.parent.transform.localPosition = new Vector3(-0.016f,0.003f,0);
			}

			// Only the number 2 gets its face and body sprites here; other numbers get theirs
			// through SetupSprite. OnDespawn clears isSuperCell, so the hidden sprites appear only
			// if the flag was set again before this call.
			if (m_BlockNum == 2)
			{
				if(isSuperCell)
				{
					m_Face_SpriteRenderer.sprite = spriteManager.Face_Hidden[0];
					m_Body_SpriteRenderer.sprite = spriteManager.Body_Hidden[0];
				}
				else
				{
					m_Face_SpriteRenderer.sprite = spriteManager.Face[0];
					m_Body_SpriteRenderer.sprite = spriteManager.Body[0];
				}
			}
		}
		else if (cellType == BlockType.Wood)
		{
			// Index 12 is the same pair that SetupSprite uses for Wood and for the number 10000;
			// Stone below uses index 13, as 10002 does.
			m_Face_SpriteRenderer.sprite = spriteManager.Face[12];
			m_Body_SpriteRenderer.sprite = spriteManager.Body[12];

			EyeSprite.enabled = false;
			MouthSprite.enabled = false;

			EyeSprite_Animation.enabled = false;
			MouthSprite_Animation.enabled = false;

			m_BlockNumText.GetComponent<Renderer>().enabled = false;
		}

		else if (cellType == BlockType.Stone)
		{
			m_Face_SpriteRenderer.sprite = spriteManager.Face[13];
			m_Body_SpriteRenderer.sprite = spriteManager.Body[13];

			EyeSprite.enabled = false;
			MouthSprite.enabled = false;
			EyeSprite_Animation.enabled = false;
			MouthSprite_Animation.enabled = false;
			m_BlockNumText.GetComponent<Renderer>().enabled = false;
		}

		// Runs last so the renderer groups and the head and body visibility match the type just
		// set up.
		UpdateCellType();
	}

	/// <summary>
	/// Editor context-menu helper. It hides the attr1 renderers but leaves attrType1 as it is, so
	/// the next UpdateCellType shows them again.
	/// </summary>
	[ContextMenu("Off Attr1")]
	public void offattr1()
	{
		for (int i = 0; i < attr1TypeObject.Length; ++i)
		{
			SetRendererObject(attr1TypeRenderer[i], false);
		}

	}


	/// <summary>
	/// Hides every type and attribute renderer, then shows only the groups chosen by the current
	/// values. An attribute value with integer n shows group n - 1. For example, an attrType2 whose
	/// value is 1 shows attr2TypeRenderer[0], and None shows nothing.
	/// </summary>
	public void UpdateCellType()
	{
		int length = blockTypeObject.Length; 

		for (int i= 0; i < length; ++i)
		{
		
			SetRendererObject(blockTypeRenderer[i], false);
		}

		length = attr1TypeObject.Length;
		for (int i = 0; i < length; ++i)
		{
			SetRendererObject(attr1TypeRenderer[i], false);
		}

		length = attr2TypeObject.Length;
		for (int i = 0; i < length; ++i)
		{
			SetRendererObject(attr2TypeRenderer[i], false);
		}

		length = attr3TypeObject.Length;
		for (int i = 0; i < length; ++i)
		{
			SetRendererObject(attr3TypeRenderer[i], false);
		}

		if(attrType1 > CellType1.None)
		{
			SetRendererObject(attr1TypeRenderer[(int)attrType1 - 1], true);
		}
		if (attrType2 > CellType2.None)
		{
			SetRendererObject(attr2TypeRenderer[(int)attrType2 - 1], true);
		}
		if (attrType3 > CellType3.None)
		{
			SetRendererObject(attr3TypeRenderer[(int)attrType3 - 1], true);
		}

		// Each call reloads the countdown from attrValue1. Any countdown kept only in
		// timeBombCount is lost when UpdateCellType runs again, for example when a bomb frees this
		// block from a vine.
		timeBombCount = -1;

		if (attrType1 == CellType1.TimeBomb)
		{
			timeBombCount = attrValue1;
			UpdateTimeBomb();
		}

		// Block types above Normal use group (int)cellType - 2, so a type whose value is 2 shows
		// blockTypeRenderer[0]. The character head, body and number text are hidden for these
		// types. This toggles the text component itself, while OnSpawn toggles the text's
		// Renderer; both have to be on for the number to show.
		if (cellType > BlockType.Normal)
		{
			SetRendererObject(headRenderer,false);
			SetRendererObject(bodyRenderer,false);

			m_BlockNumText.enabled = false;
			SetRendererObject(blockTypeRenderer[(int)cellType - 2], true);
		}
		else
		{
			SetRendererObject(headRenderer, true);
			SetRendererObject(bodyRenderer, true);
			m_BlockNumText.enabled = true;
		}
	}

	/// <summary>
	/// Shows or hides every renderer in one group. It expects a non-null array with no null
	/// entries.
	/// </summary>
	void SetRendererObject(Renderer[] rendererObj, bool isShow)
	{
		for (int i = 0; i < rendererObj.Length; ++i)
		{	
			rendererObj[i].enabled = isShow;
		}
	}

	/// <summary>
	/// Raises the per-number count kept by Data_Manager for the current m_BlockNum. The merge paths
	/// call it after UpgradeBlock, so the doubled number is the one counted.
	/// </summary>
	public void SetStats()
	{
		Data_Manager.Instance.PlusCellGetNum(m_BlockNum);
	}


	/// <summary>
	/// Stores the board index and takes OriginPos from wherever the transform is now, not from x
	/// and y. CreateMove later slides back to that position. The direction argument is not read.
	/// </summary>
	public void SetPos(int x, int y, DRAG_DIRECTION direction = DRAG_DIRECTION.NONE)
	{
		this.x = x;
		this.y = y;

		if (thisTransform == null)
			thisTransform = this.transform;

		OriginPos = thisTransform.position;
		Pos = new Vector2(x, y);


	}


	Vector3 OriginPos;

	Vector3 oriPosition;

	/// <summary>
	/// Hiding moves the block to world (100, 100) and remembers where it was; showing puts it back.
	/// Two hides in a row overwrite the saved position with (100, 100, 0), and a show with nothing
	/// saved uses the zero vector.
	/// </summary>
	public void SetVisible(bool isVisible)
	{
		if (isVisible)
		{
			thisTransform.position = oriPosition;
		}
		else
		{
			oriPosition = thisTransform.position;
			thisTransform.position = Vector2.one * 100;
		}
	}

	/// <summary>
	/// Runs on MEC under this panel's tag, so OnDespawn and SetActive(false) can cancel it.
	/// </summary>
	public void Merge(int highNumber, float speed)
	{
		Timing.RunCoroutine(CheckMergeAnimation(highNumber, speed), hashCode);

	}

	/// <summary>
	/// Keeps the block at zero scale for `speed` seconds, then pops it back and fires the highnum
	/// trigger if this block holds the given high number, or the merge trigger if not. It then
	/// waits until layer 0 enters a state whose short name hashes to the same value as "merge" or
	/// "highnum", and then one named "End", before calling ProceeMergeComplete. While the object
	/// stays active, a missing state with one of those names keeps it waiting.
	/// </summary>
	IEnumerator<float> CheckMergeAnimation(int highNumber, float speed)
	{

		int hide = Animator.StringToHash("hide");
		int highnum = Animator.StringToHash("highnum");
		int merge = Animator.StringToHash("merge");
		int end = Animator.StringToHash("End");

		thisTransform.localScale = Vector3.zero;
		yield return Timing.WaitForSeconds(speed);
		thisTransform.localScale = Vector3.one * defaultScale;
		if (highNumber == m_BlockNum)
		{
			rootAnimator.SetTrigger(highnum);
			Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.HIGHNUMBG, thisTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);
			PlayLeaderSFX();
		}
		else
		{
			rootAnimator.SetTrigger(merge);
			Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.MERGE, thisTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);
		}

		int current = rootAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash;
		
		while (current != merge && current != highnum)
		{
			yield return Timing.WaitForOneFrame;
			// Leaves the first wait when the object is deactivated. The second loop checks
			// activeSelf itself, so a despawned block still reaches ProceeMergeComplete.
			if (!thisGameObject.activeSelf)
				break;
			current = rootAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash;
		}
		while (thisGameObject.activeSelf && rootAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != end)
		{
			yield return Timing.WaitForOneFrame;
		}

		ProceeMergeComplete();


	}

	/// <summary>
	/// Same pop-in as Merge without any animator step: zero scale for `speed` seconds, then the
	/// completion callback.
	/// </summary>
	public void Create(float speed)
	{
		Timing.RunCoroutine(CreateAnim(speed), hashCode);
	}

	IEnumerator<float> CreateAnim(float speed)
	{
		int hide = Animator.StringToHash("hide");

		thisTransform.localScale = Vector3.zero;
		yield return Timing.WaitForSeconds(speed);
		thisTransform.localScale = Vector3.one * defaultScale;

		ProceeMergeComplete();

	}

	/// <summary>
	/// Cancels only the MEC coroutines. Unity coroutines and tweens keep running.
	/// </summary>
	public void SetActive(bool isActive)
	{
		active = isActive;


		if (!active)
		{
			Timing.KillCoroutines(hashCode);
		}
	}


	/// <summary>
	/// Clears the callback after calling it, so each assignment runs once. If the callback assigns
	/// a new handler, that handler is cleared at once by the following step.
	/// </summary>
	public void ProceeMergeComplete()
	{
		if (OnMergeComplete != null)
		{
			OnMergeComplete();
			OnMergeComplete = null;
		}
	}

	#region Create

	public void CreateMotionEnd()
	{
		rootTransform.localScale = new Vector3(1, 1, 1);
	}

	IEnumerator CreateMotion(DRAG_DIRECTION direction)
	{

		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Places the block beside its OriginPos on the side opposite the drag, 4.5 units away
	/// vertically or 3 horizontally, then moves it 0.4 units each frame back toward OriginPos and
	/// snaps it there. For UP, y starts 4.5 below the target and reaches it after 12 steps, since
	/// 11 steps of 0.4 leave it 0.1 short.
	/// </summary>
	IEnumerator CreateMove(DRAG_DIRECTION direction)
	{
		bool MoveEnd = false;

		float speed = 0.4f;

		float speedX = 0f;
		float speedY = 0f;

		float UpDownSpace = 4.5f;
		float LeftRIghtSpace = 3f;

		if (direction == DRAG_DIRECTION.UP)
		{
			thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y - UpDownSpace, thisTransform.position.z);
			speedY = speed;
		}
		else if (direction == DRAG_DIRECTION.DOWN)
		{
			thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y + UpDownSpace, thisTransform.position.z);
			speedY = -speed;
		}
		else if (direction == DRAG_DIRECTION.LEFT)
		{
			thisTransform.position = new Vector3(thisTransform.position.x + LeftRIghtSpace, thisTransform.position.y, thisTransform.position.z);
			speedX = -speed;
		}
		else if (direction == DRAG_DIRECTION.RIGHT)
		{
			thisTransform.position = new Vector3(thisTransform.position.x - LeftRIghtSpace, thisTransform.position.y, thisTransform.position.z);
			speedX = speed;
		}

		while (!MoveEnd)
		{
			thisTransform.position = new Vector3(thisTransform.position.x + speedX, thisTransform.position.y + speedY, thisTransform.position.z);

			if (direction == DRAG_DIRECTION.UP)
			{
				if (thisTransform.position.y >= OriginPos.y)
				{
					MoveEnd = true;
					thisTransform.position = OriginPos;
				}
			}
			else if (direction == DRAG_DIRECTION.DOWN)
			{
				if (thisTransform.position.y <= OriginPos.y)
				{
					MoveEnd = true;
					thisTransform.position = OriginPos;
				}
			}
			else if (direction == DRAG_DIRECTION.LEFT)
			{
				if (thisTransform.position.x <= OriginPos.x)
				{
					MoveEnd = true;
					thisTransform.position = OriginPos;
				}
			}
			else if (direction == DRAG_DIRECTION.RIGHT)
			{
				if (thisTransform.position.x >= OriginPos.x)
				{
					MoveEnd = true;
					thisTransform.position = OriginPos;
				}
			}

			yield return new WaitForEndOfFrame();
		}
	}

	#endregion

	#region Normal

	/// <summary>
	/// Sets only the number and its text. Sprites and sound are not updated; SetupSprite or
	/// UpgradeBlock does that.
	/// </summary>
	public void SetNum(int num)
	{
		m_BlockNum = num;

		m_BlockNumText.text = num + "";


	}

	Vector2 index;

	DRAG_DIRECTION direction;

	/// <summary>
	/// Lifts the target by yOffset, so (1, 2, 0) with 0.15 becomes (1, 2.15, 0). The coroutine is
	/// started by name so StopCoroutine with that name can stop it.
	/// </summary>
	public void MovePanel(Vector3 pos, Vector2 index, DRAG_DIRECTION direction)
	{
		pos = new Vector3(pos.x, pos.y + yOffset, pos.z);
		if (thisTransform == null)
			thisTransform = this.transform;

		nowMoving = true;

		this.index = index;
		this.direction = direction;

		StartCoroutine("MovePanelCoroutine", pos);
	}

	/// <summary>
	/// Updates the board index before the tween starts, so board code sees the new cell while the
	/// block is still in motion. After the LeanTween move of moveTime completes, the face resets to
	/// idle and nowMoving is cleared.
	/// </summary>
	IEnumerator MovePanelCoroutine(Vector3 pos)
	{
		Pos = index;
		bool moving = true;
		LeanTween.move(gameObject, pos, Data_Manager.Instance.m_BlockCreate_Manager.moveTime).setOnComplete(() =>
		{
			moving = false;
		});

		while (moving)
		{
			yield return new WaitForEndOfFrame();
		}

		StopAnim();
		SetAnimation(BLOCK_ANIMATION.IDLE);

		nowMoving = false;


		yield break;
	}

	#endregion


	public void ResetIdleAnim()
	{
		StopAnim();
		SetAnimation(BLOCK_ANIMATION.IDLE);
	}

	Panel_Script WillDetelePanel;
	Vector2 lastScriptPos;

	/// <summary>
	/// This panel survives and takes in panelScript. The absorbed panel is only stored here; the
	/// coroutine despawns it after the move.
	/// </summary>
	public void MoveAndDeletePanel(Vector3 pos, Vector2 index, Panel_Script panelScript, Vector2 lastScriptPos, DRAG_DIRECTION direction)
	{
		if (thisTransform == null)
			thisTransform = this.transform;
		nowMoving = true;

		this.index = index;
		this.direction = direction;
		this.WillDetelePanel = panelScript;
		this.lastScriptPos = lastScriptPos;
		StartCoroutine("MoveAndDeletePanelCoroutine", pos);
	}


	IEnumerator MoveAndDeletePanelCoroutine(Vector3 pos)
	{
		//open the vine
		if (attrType2 == CellType2.Vine)
			attrType2 = CellType2.None;

		// The vine is already cleared on the moving block. The yOffset lift is applied here,
		// inside the coroutine rather than in the caller, unlike MovePanel.
		pos = new Vector3(pos.x, pos.y + yOffset, pos.z);

		Pos = index;
		bool moving = true;
		LeanTween.move(gameObject, pos, Data_Manager.Instance.m_BlockCreate_Manager.moveTime).setOnComplete(() =>
		{
			moving = false;
		});

		while (moving)
		{
			yield return new WaitForEndOfFrame();
		}

		// The vine effect depends on the absorbed panel's vine but is played at this block's new
		// position.
		if (WillDetelePanel.attrType2 == CellType2.Vine)
			Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BREAKVINE, thisTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);


		isCombining = false;
		// Takes the absorbed panel out of the board list straight away and marks it for deletion,
		// before any of the branches below despawn it.
		blockCreat_Manager.m_Panel_List.Remove(WillDetelePanel);

		WillDetelePanel.WillDelete = true;

		// Removes two beat entries using the number from before doubling. UpgradeBlock later adds
		// one back for the new number through SetupSprite, but only when the block is Normal.
		Data_Manager.Instance.BeatSoundRemove(m_BlockNum);
		Data_Manager.Instance.BeatSoundRemove(m_BlockNum);



		// Stage mode caps the top value: 4096 becomes 2048 here, and UpgradeBlock doubles it back
		// to 4096, so a merge at 4096 stays at 4096.
		if (m_BlockNum == 4096 && MainSceneScript.mode == GameMode.Stage)
		{
			m_BlockNum = 2048;
		}

		// A fruit attribute is cleared with its board effect before the tile below is checked.
		if (attrType1 == CellType1.Fruit)
		{
			Data_Manager.Instance.m_BlockCreate_Manager.FruitClearEffect((int)Pos.x, (int)Pos.y);
			attrType1 = CellType1.None;
		}

		// Lowers the floor of the cell this block has just reached. This happens in every branch,
		// including the bomb branch.
		CheckCombineTile();

		// Bomb merge: both panels are despawned and this cell is set to null, with no upgrade or
		// score. JustCombine is still set after the despawn.
		if (attrType1 == CellType1.Bomb)
		{
			Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BOMB, thisTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);
			ObjectPooler.Get(OBJECTPOOL.CHARACTER).Despawn(WillDetelePanel.gameObject, 0);

			blockCreat_Manager.m_Panel_List.Remove(this);
			blockCreat_Manager.SetPanel_Array((int)Pos.x, (int)Pos.y, null);
			ObjectPooler.Get(OBJECTPOOL.CHARACTER).Despawn(gameObject, 0);


			Data_Manager.Instance.Play_SFX(SFX.BOMB);
			CheckDeleteMusic();
			JustCombine = true;
		}

		else if (attrType1 == CellType1.Reverse)
		{
			attrType1 = CellType1.None;
			if (m_BlockNum == 2)
				m_BlockNum = 4;

			m_BlockNum = m_BlockNum / 4;
			UpgradeBlock();
			SetStats();

			BlockScore(m_BlockNum);

			SetAnimation(BLOCK_ANIMATION.COMBINE);
			ObjectPooler.Get(OBJECTPOOL.CHARACTER).Despawn(WillDetelePanel.gameObject, 0);

			CheckDeleteMusic();
			JustCombine = true;
		}
		else
		{
			// A time bomb on the surviving block is defused by the merge. The effect plays at the
			// bomb object's position, and the countdown is set to -1 before UpgradeBlock reloads
			// it.
			if (attrType1 == CellType1.TimeBomb)
			{
				Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BREAKDYNAMITE, attr1TypeObject[3].transform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);
				attrType1 = CellType1.None;
				timeBombCount = -1;
			}
			UpgradeBlock();
			SetStats();

			// Shows the new, already doubled number as the floating score.
			BlockScore(m_BlockNum);
			SetAnimation(BLOCK_ANIMATION.COMBINE);
			ObjectPooler.Get(OBJECTPOOL.CHARACTER).Despawn(WillDetelePanel.gameObject, 0);

			CheckDeleteMusic();
			JustCombine = true;
		}

		// nowMoving is cleared only after every branch has run. JustCombine, set above, makes the
		// next CombineAnimation call play exactly once.
		nowMoving = false;
		yield break;
	}

	/// <summary>
	/// Back and front sort orders for the number, the animated eyes and mouth, the face and the
	/// body. For 32 the animated mouth sits one step above the eyes in both orders.
	/// </summary>
	public void SetSpriteOrderBack()
	{
		m_BlockNumText.sortingOrder = 8;
		EyeSprite_Animation.sortingOrder = 7;
		MouthSprite_Animation.sortingOrder = 7;
		FaceSprite.sortingOrder = 6;
		BodySprite.sortingOrder = 5;
		if (m_BlockNum == 32)
		{
			MouthSprite_Animation.sortingOrder = 8;
		}
	}

	public void SetSpriteOrderFront()
	{
		m_BlockNumText.sortingOrder = 99;
		EyeSprite_Animation.sortingOrder =15;
		MouthSprite_Animation.sortingOrder = 15;
		FaceSprite.sortingOrder = 11;
		BodySprite.sortingOrder = 9;
		if (m_BlockNum == 32)
		{
			MouthSprite_Animation.sortingOrder = 16;
		}
	}

	/// <summary>
	/// Spawns a pooled score label at this block's world position, converted into the effect root's
	/// local space and parented there. SendMessage requires a receiver named SetText that takes a
	/// string on the spawned object, or Unity logs an error.
	/// </summary>
	public void BlockScore(int score)
	{
		GameObject go = ObjectPooler.Get(OBJECTPOOL.SCORE).Spawn(BlockCreate_Manager.m_EffectRoot.transform.InverseTransformPoint(thisTransform.position), Quaternion.identity, BlockCreate_Manager.m_EffectRoot.transform);
		go.SendMessage("SetText", score.ToString());
	}

	/// <summary>
	/// Removes one floor layer under this block and returns true if one was removed. For example,
	/// floor 2 becomes 1 with no clear effect, and floor 1 becomes 0, which runs TileClearEffect
	/// when the stage map type is Tile.
	/// </summary>
	public bool CheckCombineTile()
	{
		BGPanel_Script bg = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[(int)Pos.x, (int)Pos.y];

		if (bg.floor > 0)
		{
			bg.SetFloor(bg.floor - 1);

			Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BREAKTILE, thisTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);

			if (bg.floor == 0)
			{
				if (Data_Manager.Instance.m_StageData.mapType == MapMissionType.Tile)
				{
					Data_Manager.Instance.m_BlockCreate_Manager.TileClearEffect((int)Pos.x, (int)Pos.y);
				}
			}
			return true;
		}
		return false;
	}


	// 붙어서 삭제
	public void Remove()
	{
		blockCreat_Manager.m_Panel_List.Remove(this);
		blockCreat_Manager.SetPanel_Array((int)Pos.x, (int)Pos.y, null);

		StartCoroutine(WaitAnimationAndDespawn());

		Data_Manager.Instance.BeatSoundRemove(m_BlockNum);
		CheckDeleteMusic();
	}

	IEnumerator WaitAnimationAndDespawn()
	{
		// Waits one frame before the first check of the animator state. If layer 0 never reaches a
		// state named "End", the block is never despawned.
		yield return 0;

		while (!rootAnimator.GetCurrentAnimatorStateInfo(0).IsName("End"))
		{
			yield return 0;
		}

		ObjectPooler.Get(OBJECTPOOL.CHARACTER).Despawn(gameObject, 0);
	}

	//폭탄으로 삭제
	public void Bomb()
	{
		Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BOMB, thisTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);

		if (isLeaf)
		{
			blockCreat_Manager.CheckLeaves(this);
		}
		else if (isVine)
		{
			attrType2 = CellType2.None;
			UpdateCellType();
		}
		else if(isBush)
		{
			blockCreat_Manager.CheckBush(this);
		}
		else
		{
			if (attrType1 == CellType1.Fruit)
			{
				Data_Manager.Instance.m_BlockCreate_Manager.FruitClearEffect((int)Pos.x, (int)Pos.y);
				attrType1 = CellType1.None;
			}

			blockCreat_Manager.m_Panel_List.Remove(this);
			blockCreat_Manager.SetPanel_Array((int)Pos.x, (int)Pos.y, null);
			ObjectPooler.Get(OBJECTPOOL.CHARACTER).Despawn(gameObject, 0);

			Data_Manager.Instance.BeatSoundRemove(m_BlockNum);

			CheckDeleteMusic();

			CheckCombineTile();

			// Side effects and a movement pass with no direction run before the scan below, so the
			// scan sees the board after that pass.
			blockCreat_Manager.CheckSideEffect((int)Pos.x, (int)Pos.y);
			blockCreat_Manager.MovePanel(DRAG_DIRECTION.NONE);

			// Checks Normal and Wood blocks that have no vine. A block counts as movable when a
			// neighbour cell inside the map is empty and CheckBricks returns false for that
			// direction. Index i - 1 is LEFT, i + 1 is RIGHT, j - 1 is DOWN and j + 1 is UP.
			bool isMove = false;

			Panel_Script[,] tempPanel_Array = blockCreat_Manager.m_Panel_Array;

			for (int i = 0; i < blockCreat_Manager.mapSizeX; i++)
			{
				for (int j = 0; j < blockCreat_Manager.mapSizeY; j++)
				{
					if (tempPanel_Array[i, j] != null)
					{
						if (tempPanel_Array[i, j].cellType == BlockType.Normal || tempPanel_Array[i, j].cellType == BlockType.Wood)
						{
							if (!tempPanel_Array[i, j].isVine)
							{
								if (i - 1 >= 0)
								{
									if (tempPanel_Array[i - 1, j] == null)
									{
										if (!blockCreat_Manager.CheckBricks(i, j, DRAG_DIRECTION.LEFT))
										{
											isMove = true;
										}
									}
								}
								if (i + 1 <= blockCreat_Manager.mapSizeX - 1)
								{
									if (tempPanel_Array[i + 1, j] == null)
									{
										if (!blockCreat_Manager.CheckBricks(i, j, DRAG_DIRECTION.RIGHT))
										{
											isMove = true;
										}
									}
								}
								if (j - 1 >= 0)
								{
									if (tempPanel_Array[i, j - 1] == null)
									{
										if (!blockCreat_Manager.CheckBricks(i, j, DRAG_DIRECTION.DOWN))
										{
											isMove = true;
										}
									}
								}
								if (j + 1 <= blockCreat_Manager.mapSizeY - 1)
								{
									if (tempPanel_Array[i, j + 1] == null)
									{
										if (!blockCreat_Manager.CheckBricks(i, j, DRAG_DIRECTION.UP))
										{
											isMove = true;
										}
									}
								}
							}
						}
					}
				}
			}

			// When no block can move, it plays the move sound and starts the create process with
			// DOWN on the board manager, which keeps that coroutine running after this block is
			// despawned.
			if (!isMove)
			{
				Data_Manager.Instance.Play_SFX(SFX.REAL_MOVE_SOUND);
				blockCreat_Manager.StartCoroutine(blockCreat_Manager.BlockCreateProcess(DRAG_DIRECTION.DOWN));
			}
		}
	}

	/// <summary>
	/// Only the black variant spawns anything: a pooled smoke object that is played and returned to
	/// its pool after one second.
	/// </summary>
	private void CreateSmokeEffect(bool isBlack = false)
	{
		if (isBlack)
		{
			GameObject ef_black_smoke = ObjectPooler.Get(OBJECTPOOL.BLACKSMOKE).Spawn(thisTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);
			ef_black_smoke.GetComponent<ParticleSystem>().Play();
			ObjectPooler.Get(OBJECTPOOL.BLACKSMOKE).Despawn(ef_black_smoke, 1f);
		}
		else
		{
		}

	}

	/// <summary>
	/// Sends 3 to 6 puffs, because Random.Range with int arguments leaves out its upper bound. Each
	/// axis allows at most half the count, rounded down, to go negative. With 5 puffs, (int)2.5 =
	/// 2, so at most two go left and two go down. Every direction component has a size between 0.3
	/// and 1. Puffs are instantiated, not pooled.
	/// </summary>
	IEnumerator CreateSmokeEffectCoroutine(bool isBlack)
	{
		int puffCount = UnityEngine.Random.Range(3, 7);
		int minusXCount = 0;
		int minusYCount = 0;

		for (int i = 0; i < puffCount; i++)
		{
			float xDir;
			float yDir;

			int randSign1 = UnityEngine.Random.Range(0, 2);
			int randSign2 = UnityEngine.Random.Range(0, 2);

			if (randSign1 == 0 && minusXCount < (int)(puffCount * 0.5f))
			{
				xDir = UnityEngine.Random.Range(-1f, -0.3f);
				minusXCount++;
			}
			else
				xDir = UnityEngine.Random.Range(0.3f, 1f);

			if (randSign2 == 0 && minusYCount < (int)(puffCount * 0.5f))
			{
				yDir = UnityEngine.Random.Range(-1f, -0.3f);
				minusYCount++;
			}
			else
				yDir = UnityEngine.Random.Range(0.3f, 1f);

			GameObject ef_smoke_go = Instantiate(m_SmokeEffect, thisTransform.position, Quaternion.identity);
			SmokeEffect_Script ef_smoke_script = ef_smoke_go.GetComponent<SmokeEffect_Script>();
			ef_smoke_script.SetDirection(xDir, yDir);
			if (isBlack)
			{
				ef_smoke_go.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0.5f);
			}
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Animation Part====================================================
	/// </summary>

	public void SwitchPosition(Vector2 index, Vector2 pos)
	{
		Pos = index;
		this.index = index;
		thisTransform.position = new Vector3(pos.x, pos.y, thisTransform.position.z);
	}


	/// <summary>
	/// Adds the number to the score, or twice the number for a super cell.
	/// </summary>
	private void SetScore()
	{
		if (isSuperCell)
		{
			Data_Manager.Instance.AddScore(m_BlockNum * 2);
		}
		else
		{
			Data_Manager.Instance.AddScore(m_BlockNum);
		}
	}

	/// <summary>
	/// True during the game-over score sequence. While it is set, CannotMove plays no NotMove
	/// sound.
	/// </summary>
	bool isGameOverSequence = false;

	/// <summary>
	/// The static counter goes up here and down at the end of GameOverScoreAnimation, so it counts
	/// panels still in that sequence. isCannotMoveAnim is cleared first so the CannotMove coroutine
	/// is not skipped by its guard.
	/// </summary>
	public void AddGameOverScore()
	{
		Data_Manager.CountGameOverScoreAction += 1;
		isGameOverSequence = true;
		isCannotMoveAnim = false;
		StartCoroutine("CannotMove");
		StartCoroutine("GameOverScoreAnimation");
	}

	IEnumerator GameOverScoreAnimation()
	{
		// workingEffectCount is shared through the board manager. Only the panel that raises it to
		// 1 plays the completion sound at the end.
		blockCreat_Manager.workingEffectCount++;
		bool sfxPlay = false;
		if(blockCreat_Manager.workingEffectCount == 1)
		{
			sfxPlay = true;
		}

		// The pending value is twice the number, or four times for a super cell. For example, a
		// super 64 queues 256. The same value is removed from TempAddScore when AddScore applies
		// it below.
		if (isSuperCell)
		{
			Data_Manager.Instance.TempAddScore.Add(m_BlockNum * 2 * 2);
		}
		else
		{
			Data_Manager.Instance.TempAddScore.Add(m_BlockNum * 2);
		}

		yield return new WaitForSeconds(0.01f);

		GameObject go = Instantiate(m_GameOverScore, thisTransform.position, Quaternion.identity);
		SpriteRenderer go_SpriteRenderer = go.GetComponent<SpriteRenderer>();
		go_SpriteRenderer.enabled = true;
		go_SpriteRenderer.sprite = spriteManager.Get_Number(m_BlockNum);
		Vector3 DesPosition;

		if (MainSceneScript.mode == GameMode.Classic)
		{
			DesPosition = Data_Manager.Instance.m_TopInfo_Classic.m_ScoreAddZoomLabel.transform.position;
		}
		else
		{
			DesPosition = Data_Manager.Instance.m_TopInfo_Stage.m_ScoreAddZoomLabel.transform.position;
		}

		// Moves the score label's position from the UI camera into game-camera world space by way
		// of screen coordinates, then flattens z so it lies in the board plane.
		DesPosition = MainSceneScript.Instance.camUI.WorldToScreenPoint(DesPosition);
		DesPosition = MainSceneScript.Instance.camGame.ScreenToWorldPoint(DesPosition);
		DesPosition.z = 0;

		Transform goTransform = go.transform;

		// In Classic the target is above, so the sprite moves up until it is within 0.2 below the
		// target. In other modes it moves down until within 0.2 above. Each frame Slerp covers a
		// fraction of what is left. A sprite already past the limit does not move.
		if (MainSceneScript.mode == GameMode.Classic)
		{
			while (goTransform.position.y <= DesPosition.y - 0.2f)
			{
				goTransform.position = Vector3.Slerp(goTransform.position, DesPosition, 0.05f);
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			while (goTransform.position.y >= DesPosition.y + 0.2f)
			{
				goTransform.position = Vector3.Slerp(goTransform.position, DesPosition, 0.05f);
				yield return new WaitForEndOfFrame();
			}
		}

		if (sfxPlay)
		{
			Data_Manager.Instance.Play_SFX(SFX.MISSION_COMPLETE);
		}


		if (isSuperCell)
		{
			int tempScore = m_BlockNum * 2 * 2;
			Data_Manager.Instance.AddScore(tempScore);
			// List.Remove takes away the first equal entry. Equal amounts queued by different
			// panels can be swapped with no effect.
			Data_Manager.Instance.TempAddScore.Remove(tempScore);
		}
		else
		{
			int tempScore = m_BlockNum * 2;
			Data_Manager.Instance.AddScore(m_BlockNum * 2);
			Data_Manager.Instance.TempAddScore.Remove(tempScore);
		}
		Destroy(go);

		StopAnim();

		// After the score is applied, the block waits one second, then switches to a static smile
		// and releases both counters.
		yield return new WaitForSeconds(1f);
		ChangeEmotionState(EMOTION_STATE.STATIC);
		MouthSprite.sprite = spriteManager.Get_Mouth_Smile(m_BlockNum);
		EyeSprite.sprite = spriteManager.Get_Eye_Smile(m_BlockNum);
		Data_Manager.CountGameOverScoreAction -= 1;
		blockCreat_Manager.workingEffectCount--;
		isGameOverSequence = false;
	}

	[ContextMenu("UpgradeBlock")]
	public void SetBlock()
	{
		UpgradeBlock();
	}

	/// <summary>
	/// Doubles the number and refreshes the text and renderer groups. A non-Normal block returns
	/// before the sprites, high-number flags, beat sound and highest-number record are touched. For
	/// example, 512 becomes 1024 and sets isExistHighNum1024.
	/// </summary>
	public void UpgradeBlock(bool reportMission = true)
	{
		m_BlockNum *= 2;

		m_BlockNumText.text = m_BlockNum + "";

		UpdateCellType();
		if (cellType != BlockType.Normal)
		{
			return;
		}

		if (m_BlockNum == 256)
		{
			Data_Manager.Instance.isExistHighNum256 = true;
		}
		else if (m_BlockNum == 1024)
		{
			Data_Manager.Instance.isExistHighNum1024 = true;
		}
		SetupSprite();

		if(Data_Manager.Instance.m_currentHighestNum <= m_BlockNum && cellType == BlockType.Normal)
		{
			Data_Manager.Instance.m_currentHighestNum = m_BlockNum;
		}
	}

	/// <summary>
	/// Picks face and body sprites through the same number-to-index table as returnArrayNum. A
	/// number not in the table leaves the sprites unchanged, and Wood or Stone then override the
	/// choice. Every call ends in MoveEmotionAndCheckSuperCell(true), so each call adds one
	/// beat-sound entry for the current number.
	/// </summary>
	public void SetupSprite()
	{
		switch (m_BlockNum)
		{
			case 2:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[0];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[0];
				break;
			case 4:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[1];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[1];
				break;
			case 8:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[2];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[2];
				break;
			case 16:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[3];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[3];
				break;
			case 32:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[4];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[4];
				break;
			case 64:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[5];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[5];
				break;
			case 128:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[6];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[6];
				break;
			case 256:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[7];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[7];
				break;
			case 512:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[8];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[8];
				break;
			case 1024:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[9];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[9];
				break;
			case 2048:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[10];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[10];
				break;
			case 4096:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[11];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[11];
				break;
			case 10000:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[12];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[12];
				break;
			case 10002:
				m_Face_SpriteRenderer.sprite = spriteManager.Face[13];
				m_Body_SpriteRenderer.sprite = spriteManager.Body[13];
				break;			
		}

		if (cellType == BlockType.Wood)
		{
			m_Face_SpriteRenderer.sprite = spriteManager.Face[12];
			m_Body_SpriteRenderer.sprite = spriteManager.Body[12];
		}
		else if (cellType == BlockType.Stone)
		{
			m_Face_SpriteRenderer.sprite = spriteManager.Face[13];
			m_Body_SpriteRenderer.sprite = spriteManager.Body[13];
		}

		// After game over the static face smiles; otherwise it shows the normal expression. The
		// animated eyes and mouth always get the surprise sprites.
		if (Data_Manager.Instance.isGameOver)
		{
			MouthSprite.sprite = spriteManager.Get_Mouth_Smile(m_BlockNum);
			EyeSprite.sprite = spriteManager.Get_Eye_Smile(m_BlockNum);
		}
		else
		{
			MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);
			EyeSprite.sprite = spriteManager.Get_Eye_Normal(m_BlockNum);
		}


		EyeSprite_Animation.sprite = spriteManager.Get_Eye_Surprise(m_BlockNum);
		MouthSprite_Animation.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);

		MoveEmotionAndCheckSuperCell(true);
	}

	/// <summary>
	/// Places the face, eyes, mouth, body and number text using the correction entry for this
	/// number. A number outside the table maps to index 0 and gets the layout for 2.
	/// </summary>
	private void MoveEmotionAndCheckSuperCell(bool AddBeatSound)
	{
		Vector3 FacePos = Vector3.zero;
		Vector3 EyePos = Vector3.zero;
		Vector3 MouthPos = Vector3.zero;
		Vector3 BodyPos = Vector3.zero;


		Pos_Corrention pCorrection = Data_Manager.Instance.m_Emotion_Corrention_List[returnArrayNum(m_BlockNum)];
		FacePos = pCorrection.FacePos;
		EyePos = pCorrection.EyePos;
		MouthPos = pCorrection.MouthPos;
		BodyPos = pCorrection.BodyPos;

		m_BlockNumText.transform.localPosition = pCorrection.NumPos;
		m_BlockNumText.transform.localScale = pCorrection.NumSize;
		m_BlockNumText.color = pCorrection.color;


		FaceSprite.transform.localPosition = FacePos;
		EyeSprite.transform.localPosition = EyePos;
		MouthSprite.transform.localPosition = MouthPos;
		BodySprite.transform.localPosition = BodyPos;

		if (AddBeatSound)
			Data_Manager.Instance.BeatSoundAdd(m_BlockNum);

		if (cellType == BlockType.Normal)
		{
			// Super cells only exist in Classic mode. The flag is cleared first so it follows the
			// number the panel holds now.
			isSuperCell = false;
			if (Data_Manager.Instance.isSuperCell[returnArrayNum(m_BlockNum)] && MainSceneScript.mode == GameMode.Classic)
			{
				isSuperCell = true;
				m_Face_SpriteRenderer.sprite = spriteManager.Get_Face_Hidden(m_BlockNum);
				m_Body_SpriteRenderer.sprite = spriteManager.Get_Body_Hidden(m_BlockNum);
			}
		}

	}


	/// <summary>
	/// Always runs StopAnim first. If a face idle is flagged, it is stopped and the face goes back
	/// to OriginFacePos. MOVE and COMBINE only stop what is running. CANNOT_MOVE clears the guard
	/// before starting CannotMove again so that start is not skipped.
	/// </summary>
	public void SetAnimation(BLOCK_ANIMATION animation)
	{
		StopAnim();
		if (isIdleAnim)
		{
			StopCoroutine("IdleFaceAnimCoroutine");
			isIdleAnim = false;
			m_Face_SpriteRenderer.transform.localPosition = OriginFacePos;
		}

		switch (animation)
		{
			case BLOCK_ANIMATION.IDLE:
				idleAnim();
				break;
			case BLOCK_ANIMATION.MOVE:
				break;
			case BLOCK_ANIMATION.CANNOT_MOVE:
				StopCoroutine("CannotMove");
				isCannotMoveAnim = false;
				StartCoroutine("CannotMove");
				break;
			case BLOCK_ANIMATION.COMBINE:
				break;
		}
	}

	bool isIdleNormal = false;

	/// <summary>
	/// Blink loop: eyes closed for 0.3 to 0.5 seconds, then open for 8 or 9 seconds, because
	/// Random.Range with int arguments returns 8 or 9. It runs until stopped by name, so it has to
	/// be started by its string name.
	/// </summary>
	IEnumerator Idle_Normal()
	{
		isIdleNormal = true;

		while (isCombineAnim)
		{
			yield return new WaitForEndOfFrame();
		}

		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);

		while (true)
		{
			float randTime = 0;

			randTime = UnityEngine.Random.Range(0.3f, 0.5f);
			EyeSprite.sprite = spriteManager.Get_Eye_Close(m_BlockNum);

			yield return new WaitForSeconds(randTime);

			EyeSprite.sprite = spriteManager.Get_Eye_Normal(m_BlockNum);

			float randTime2 = UnityEngine.Random.Range(8, 10);

			yield return new WaitForSeconds(randTime2);
		}
	}



	/// <summary>
	/// Like Idle_Normal but with a smiling face. It pauses at each step while isAnotherAnimating is
	/// set, so CannotMove can take over the face without the two clashing.
	/// </summary>
	IEnumerator Idle_Leader()
	{
		while (isCombineAnim)
		{
			yield return new WaitForEndOfFrame();
		}

		MouthSprite.sprite = spriteManager.Get_Mouth_Smile(m_BlockNum);
		EyeSprite.sprite = spriteManager.Get_Eye_Smile(m_BlockNum);

		while (true)
		{
			while (isAnotherAnimating)
			{
				yield return new WaitForEndOfFrame();
			}

			float randTime = 0;
			randTime = UnityEngine.Random.Range(0.3f, 0.5f);
			EyeSprite.sprite = spriteManager.Get_Eye_Close(m_BlockNum);



			yield return new WaitForSeconds(randTime);

			while (isAnotherAnimating)
			{
				yield return new WaitForEndOfFrame();
			}

			EyeSprite.sprite = spriteManager.Get_Eye_Smile(m_BlockNum);

			float randTime2 = UnityEngine.Random.Range(8, 10);

			yield return new WaitForSeconds(randTime2);

			while (isAnotherAnimating)
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	public void SetEmotionSmile()
	{
		ChangeEmotionState(EMOTION_STATE.STATIC);
		MouthSprite.sprite = spriteManager.Get_Mouth_Smile(m_BlockNum);
		EyeSprite.sprite = spriteManager.Get_Eye_Smile(m_BlockNum);
	}

	public void SetEmotionSurprise()
	{
		ChangeEmotionState(EMOTION_STATE.STATIC);
		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);
		EyeSprite.sprite = spriteManager.Get_Eye_Surprise(m_BlockNum);
	}

	/// <summary>
	/// isCannotMoveAnim stops CannotMove from starting again while it runs. isCannotMoveVibration
	/// does the same for the shake.
	/// </summary>
	bool isCannotMoveAnim = false;
	Vector3 OriginPosCannotMove;
	bool isCannotMoveVibration = false;

	public bool isAnotherAnimating;
	public bool isHighNum;
	public bool isSecondHighNum;
	public bool isMultipleCombine;
	public bool isCombineAnim;

	/// <summary>
	/// Plays the blocked-move reaction once at a time. It waits for any combine animation to
	/// finish, then shakes the block and toggles the mouth between surprise and normal three times,
	/// each for 0.3 to 0.5 seconds, so about 0.9 to 1.5 seconds in all.
	/// </summary>
	IEnumerator CannotMove()
	{
		if (isCannotMoveAnim)
			yield break;

		while (isCombineAnim)
		{
			yield return new WaitForEndOfFrame();
		}

		if (isHighNum && !isGameOverSequence)
		{
			PlayNotMoveSFX();
		}

		isCannotMoveAnim = true;

		StartCoroutine("CannotMoveAnimation");

		// Passes CANNOT_MOVE so StopAnim leaves the idle and CannotMove coroutines running. The
		// default would stop this very coroutine. StopAnim also clears isAnotherAnimating, so that
		// flag is set after the call.
		StopAnim(BLOCK_ANIMATION.CANNOT_MOVE);

		isAnotherAnimating = true;

		ChangeEmotionState(EMOTION_STATE.STATIC);

		float randTime;
		EyeSprite.sprite = spriteManager.Get_Eye_Normal(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);

		randTime = UnityEngine.Random.Range(0.3f, 0.5f);

		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);

		yield return new WaitForSeconds(randTime);

		randTime = UnityEngine.Random.Range(0.3f, 0.5f);
		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);

		yield return new WaitForSeconds(randTime);

		randTime = UnityEngine.Random.Range(0.3f, 0.5f);

		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);

		yield return new WaitForSeconds(randTime);

		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);

		isAnotherAnimating = false;

		ChangeEmotionState(EMOTION_STATE.ANIMATION);
		idleAnim();


		isCannotMoveAnim = false;
	}

	Vector3 TempVector = Vector3.zero;

	/// <summary>
	/// Shakes the block around the local position saved at the start: -0.1, +0.1, -0.1, +0.1, 0.02
	/// seconds apart, then back to the saved position. The guard keeps a second shake from saving a
	/// position already moved by the first.
	/// </summary>
	IEnumerator CannotMoveAnimation()
	{
		if (isCannotMoveVibration)
			yield break;

		isCannotMoveVibration = true;
		OriginPosCannotMove = thisTransform.localPosition;

		float moveDistance = 0.1f;

		if (thisTransform == null)
			thisTransform = transform;

		TempVector.x = thisTransform.localPosition.x - moveDistance;
		TempVector.y = thisTransform.localPosition.y;
		TempVector.z = thisTransform.localPosition.z;

		thisTransform.localPosition = TempVector;

		yield return new WaitForSeconds(0.02f);

		TempVector.x = thisTransform.localPosition.x + moveDistance * 2;
		TempVector.y = thisTransform.localPosition.y;
		TempVector.z = thisTransform.localPosition.z;

		thisTransform.localPosition = TempVector;

		yield return new WaitForSeconds(0.02f);

		TempVector.x = thisTransform.localPosition.x - moveDistance * 2;
		TempVector.y = thisTransform.localPosition.y;
		TempVector.z = thisTransform.localPosition.z;

		thisTransform.localPosition = TempVector;

		yield return new WaitForSeconds(0.02f);

		TempVector.x = thisTransform.localPosition.x + moveDistance * 2;
		TempVector.y = thisTransform.localPosition.y;
		TempVector.z = thisTransform.localPosition.z;

		thisTransform.localPosition = TempVector;



		yield return new WaitForSeconds(0.02f);

		thisTransform.localPosition = OriginPosCannotMove;
		isCannotMoveVibration = false;

		yield break;
	}

	/// <summary>
	/// A block above the board's lastHighNumber gets the leader reaction, the highnum trigger and
	/// the high-number effect. The leader SFX plays only when asked for. Any other block gets the
	/// merge reaction. isCombineAnim stays set until the reaction coroutine finishes, and the idle
	/// and CannotMove coroutines wait on it.
	/// </summary>
	void combineAnim(bool sfxEffect = false)
	{
		isCombineAnim = true;

		if (blockCreat_Manager.lastHighNumber < m_BlockNum)
		{
			StartCoroutine("Combine_Leader");


			Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.HIGHNUMBG, thisTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);

			rootAnimator.SetTrigger("highnum");

			if(sfxEffect)
			{
				PlayLeaderSFX();
			}
		}
		else
		{
			Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.MERGE, thisTransform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);

			rootAnimator.SetTrigger("merge");
			StartCoroutine("Combine_Normal");
		}
	}

	void idleAnim()
	{
	}

	/// <summary>
	/// Surprised face for 0.5 to 0.8 seconds, then normal.
	/// </summary>
	IEnumerator Combine_Normal()
	{
		float randTIme1 = UnityEngine.Random.Range(0.5f, 0.8f);

		EyeSprite.sprite = spriteManager.Get_Eye_Surprise(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);

		yield return new WaitForSeconds(randTIme1);

		EyeSprite.sprite = spriteManager.Get_Eye_Normal(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);

		idleAnim();
		isCombineAnim = false;
	}

	/// <summary>
	/// Smile with the mouth going surprised, normal, surprised, each step 0.3 to 0.5 seconds, then
	/// a normal face.
	/// </summary>
	IEnumerator Combine_Leader()
	{
		float randTIme1 = UnityEngine.Random.Range(0.3f, 0.5f);
		EyeSprite.sprite = spriteManager.Get_Eye_Smile(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);

		yield return new WaitForSeconds(randTIme1);

		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);


		float randTIme2 = UnityEngine.Random.Range(0.3f, 0.5f);

		yield return new WaitForSeconds(randTIme2);

		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);


		float randTIme3 = UnityEngine.Random.Range(0.3f, 0.5f);

		yield return new WaitForSeconds(randTIme3);

		EyeSprite.sprite = spriteManager.Get_Eye_Normal(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);

		idleAnim();
		isCombineAnim = false;
	}

	/// <summary>
	/// Surprised, then five timed steps of 0.3 to 0.5 seconds that alternate the mouth, ending on a
	/// normal face.
	/// </summary>
	IEnumerator Combine_SecondLeader()
	{

		float randTIme1 = UnityEngine.Random.Range(0.3f, 0.5f);
		EyeSprite.sprite = spriteManager.Get_Eye_Surprise(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);

		yield return new WaitForSeconds(randTIme1);

		EyeSprite.sprite = spriteManager.Get_Eye_Normal(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);


		float randTIme2 = UnityEngine.Random.Range(0.3f, 0.5f);
		yield return new WaitForSeconds(randTIme2);


		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);

		float randTIme3 = UnityEngine.Random.Range(0.3f, 0.5f);
		yield return new WaitForSeconds(randTIme3);

		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);


		float randTIme4 = UnityEngine.Random.Range(0.3f, 0.5f);

		yield return new WaitForSeconds(randTIme4);

		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);



		float randTIme5 = UnityEngine.Random.Range(0.3f, 0.5f);

		yield return new WaitForSeconds(randTIme5);

		EyeSprite.sprite = spriteManager.Get_Eye_Normal(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);

		idleAnim();
		isCombineAnim = false;
	}

	/// <summary>
	/// Heart eyes and surprised mouth for 0.5 to 0.8 seconds, then normal.
	/// </summary>
	IEnumerator Combine_Multiple()
	{

		float randTIme1 = UnityEngine.Random.Range(0.5f, 0.8f);


		EyeSprite.sprite = spriteManager.Get_Eye_Heart(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);

		yield return new WaitForSeconds(randTIme1);

		EyeSprite.sprite = spriteManager.Get_Eye_Normal(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);

		idleAnim();
		isCombineAnim = false;
	}

	/// <summary>
	/// Resets the face to normal and stops reaction coroutines by name. StopCoroutine with a string
	/// affects only coroutines started with a string. With CANNOT_MOVE the idle loops and
	/// CannotMove are spared. Both flags are cleared at the end, which releases any coroutine
	/// waiting on isCombineAnim.
	/// </summary>
	void StopAnim(BLOCK_ANIMATION except = BLOCK_ANIMATION.NONE)
	{
		EyeSprite.sprite = spriteManager.Get_Eye_Normal(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Normal(m_BlockNum);

		if (except == BLOCK_ANIMATION.CANNOT_MOVE)
		{
			StopCoroutine("Move");
			StopCoroutine("Combine_Normal");
			StopCoroutine("Combine_Leader");
			StopCoroutine("Combine_SecondLeader");
			StopCoroutine("Combine_Multiple");
		}
		else
		{
			StopCoroutine("Idle_Normal");
			StopCoroutine("Idle_Leader");
			StopCoroutine("Move");
			StopCoroutine("CannotMove");
			StopCoroutine("Combine_Normal");
			StopCoroutine("Combine_Leader");
			StopCoroutine("Combine_SecondLeader");
			StopCoroutine("Combine_Multiple");
		}

		isAnotherAnimating = false;
		isCombineAnim = false;
	}

	/// <summary>
	/// Maps numbers to indices 0 to 13, for example 512 to 8, 10000 to 12 and 10002 to 13. Any
	/// other value returns 0, the same as 2. Beat sound, super-cell and layout lookups index their
	/// arrays with this result.
	/// </summary>
	int returnArrayNum(int blockNum)
	{
		int arrayNum = 0;
		switch (blockNum)
		{
			case 2:
				arrayNum = 0;
				break;
			case 4:
				arrayNum = 1;
				break;
			case 8:
				arrayNum = 2;
				break;
			case 16:
				arrayNum = 3;
				break;
			case 32:
				arrayNum = 4;
				break;
			case 64:
				arrayNum = 5;
				break;
			case 128:
				arrayNum = 6;
				break;
			case 256:
				arrayNum = 7;
				break;
			case 512:
				arrayNum = 8;
				break;
			case 1024:
				arrayNum = 9;
				break;
			case 2048:
				arrayNum = 10;
				break;
			case 4096:
				arrayNum = 11;
				break;
			case 10000:
				arrayNum = 12;
				break;
			case 10002:
				arrayNum = 13;
				break;
		}
		return arrayNum;
	}

	/// <summary>
	/// Same mapping as returnArrayNum for 2 to 4096, but 10000 and 10002 fall through to 0.
	/// </summary>
	int returnBlockNum(int blockNum)
	{
		int arrayNum = 0;
		switch (blockNum)
		{
			case 2:
				arrayNum = 0;
				break;
			case 4:
				arrayNum = 1;
				break;
			case 8:
				arrayNum = 2;
				break;
			case 16:
				arrayNum = 3;
				break;
			case 32:
				arrayNum = 4;
				break;
			case 64:
				arrayNum = 5;
				break;
			case 128:
				arrayNum = 6;
				break;
			case 256:
				arrayNum = 7;
				break;
			case 512:
				arrayNum = 8;
				break;
			case 1024:
				arrayNum = 9;
				break;
			case 2048:
				arrayNum = 10;
				break;
			case 4096:
				arrayNum = 11;
				break;
		}
		return arrayNum;
	}

	/// <summary>
	/// Plays the leader sound for this number with fixed option flags. Numbers outside 2 to 4096
	/// play nothing.
	/// </summary>
	private void PlayLeaderSFX()
	{
		bool[] sfxOptions = new bool[] { true, false, false };

		switch (m_BlockNum)
		{
			case 2:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_2, sfxOptions);
				break;
			case 4:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_4, sfxOptions);
				break;
			case 8:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_8, sfxOptions);
				break;
			case 16:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_16, sfxOptions);
				break;
			case 32:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_32, sfxOptions);
				break;
			case 64:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_64, sfxOptions);
				break;
			case 128:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_128, sfxOptions);
				break;
			case 256:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_256, sfxOptions);
				break;
			case 512:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_512, sfxOptions);
				break;
			case 1024:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_1024, sfxOptions);
				break;
			case 2048:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_2048, sfxOptions);
				break;
			case 4096:
				Data_Manager.Instance.Play_SFX(SFX.LEADER_4096, sfxOptions);
				break;
		}
	}

	/// <summary>
	/// Plays the blocked-move sound for this number. Numbers outside 2 to 4096 play nothing.
	/// </summary>
	public void PlayNotMoveSFX()
	{
		switch (m_BlockNum)
		{
			case 2:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_2);
				break;
			case 4:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_4);
				break;
			case 8:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_8);
				break;
			case 16:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_16);
				break;
			case 32:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_32);
				break;
			case 64:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_64);
				break;
			case 128:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_128);
				break;
			case 256:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_256);
				break;
			case 512:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_512);
				break;
			case 1024:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_1024);
				break;
			case 2048:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_2048);
				break;
			case 4096:
				Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_4096);
				break;
		}
	}


	/// <summary>
	/// The beat flag is set for every block type, but only Normal blocks switch to animated sprites
	/// and start their animators.
	/// </summary>
	public void StartAnimation(SOUND_SET soundSet)
	{
		isBeatAnimation = true;

		if (cellType == BlockType.Normal)
		{
			ChangeEmotionState(EMOTION_STATE.ANIMATION);
			AnimScript.AnimationStart(m_BlockNum, isSuperCell, soundSet);
		}

	}


	public void StopAnimation()
	{
		StopAnim();
		StopCoroutine("IdleFaceAnimCoroutine");
		isBeatAnimation = false;
		ChangeEmotionState(EMOTION_STATE.STATIC);
		AnimScript.AnimationStop();
	}

	/// <summary>
	/// Chooses which pair is drawn on top, the animated eyes and mouth or the static ones, by
	/// giving one pair sort order 15 and the other -9. ANIMATION also lines the animators' parents
	/// up with the static eye and mouth, using the same 256 offset as OnSpawn and the one-higher
	/// mouth order for 32.
	/// </summary>
	public void ChangeEmotionState(EMOTION_STATE state)
	{
		if (state == EMOTION_STATE.ANIMATION)
		{
            if (m_BlockNum != 256)
            {
                AnimScript.m_EyeAnimator.transform.parent.transform.localPosition = EyeSprite.transform.localPosition;
                AnimScript.m_MouthAnimator.transform.parent.transform.localPosition = MouthSprite.transform.localPosition;
            }
            else
            {
                AnimScript.m_EyeAnimator.transform.parent.transform.localPosition = EyeSprite.transform.localPosition;
                AnimScript.m_MouthAnimator.transform.parent.transform.localPosition = new Vector3(-0.016f, 0.003f, 0);
            }
            
			EyeSprite_Animation.sortingOrder = 15;
			MouthSprite_Animation.sortingOrder = 15;

			EyeSprite.sortingOrder = -9;
			MouthSprite.sortingOrder = -9;

            if (m_BlockNum == 32)
            {
                MouthSprite_Animation.sortingOrder = 16;
            }
		}
		else if (state == EMOTION_STATE.STATIC)
		{
			EyeSprite_Animation.sortingOrder = -9;
			MouthSprite_Animation.sortingOrder = -9;

			EyeSprite.sortingOrder = 15;
			MouthSprite.sortingOrder = 15;
		}
	}

	/// <summary>
	/// A count of 0 hides the bomb. A count up to 5 shows it with the warnning trigger, and any
	/// higher count uses the normal trigger. Negative counts fall into the warning branch. Only the
	/// first renderer is checked to decide whether the group is already visible.
	/// </summary>
	public void UpdateTimeBomb()
	{
		timeBombCountTxt.text = timeBombCount.ToString();
		if (timeBombCount == 0)
		{
			SetRendererObject(attr1TypeRenderer[3], false);
		}
		else if (timeBombCount <= 5)
		{
			if(!attr1TypeRenderer[3][0].enabled)
				SetRendererObject(attr1TypeRenderer[3], true);
			attr1TypeObject[3].GetComponent<Animator>().SetTrigger("warnning");
		}
		else
		{
			if (!attr1TypeRenderer[3][0].enabled)
				SetRendererObject(attr1TypeRenderer[3], true);
			attr1TypeObject[3].GetComponent<Animator>().SetTrigger("normal");
		}
	}


	/// <summary>
	/// Also runs when the object is destroyed. CheckDeleteMusic returns early when
	/// Data_Manager.Instance is null.
	/// </summary>
	private void OnDestroy()
	{
		CheckDeleteMusic();
	}

	private void _Update()
	{
		Debug.Log(yOffset);
	}

	/// <summary>
	/// Stops the beat sound for this number when Data_Manager's count for its index is 0 or less,
	/// or when no panel in the game manager's list with the same number has isBeatAnimation set.
	/// For example, with three panels and no matching animating one, the sound is stopped at the
	/// last index. An empty list stops nothing in that second check. Indices above 11 (10000 and
	/// 10002) are skipped.
	/// </summary>
	private void CheckDeleteMusic()
	{
		if (Data_Manager.Instance == null)
			return;

		int cellIndex = returnArrayNum(m_BlockNum);

		if (cellIndex > 11)
		{
			return;
		}

		if (Data_Manager.Instance.Cell_Count != null)
		{
			if (Data_Manager.Instance.Cell_Count[cellIndex] <= 0)
			{

				Data_Manager.Instance.m_Sound_Manager.StopBeatSound(cellIndex);


			}
		}
		


		List<Panel_Script> panelList = Data_Manager.Instance.m_Game_Manager.panelList;

		for (int i = 0; i < panelList.Count; ++i)
		{
			if(panelList[i].m_BlockNum == m_BlockNum)
			{
				if (panelList[i].isBeatAnimation)
				{
					break;
				}
			}

			if (i == panelList.Count - 1)
			{


				Data_Manager.Instance.m_Sound_Manager.StopBeatSound(cellIndex);

			}
		}
	}


	/// <summary>
	/// Set by each merge and bomb path, and read and cleared by CombineAnimation, so each merge
	/// plays its animation once.
	/// </summary>
	public bool JustCombine = false;


	/// <summary>
	/// Does nothing unless a merge just happened. Both branches reset m_Image and call combineAnim
	/// in the same way.
	/// </summary>
	public void CombineAnimation(bool sfxEffect = false)
	{
		if (!JustCombine) return;

		JustCombine = false;

		if (isHighNum || isSecondHighNum)
		{
			m_Image.localPosition = Vector3.zero;
			m_Image.localScale = new Vector3(1f, 1f, 1f);
			combineAnim(sfxEffect);
		}
		else
		{
			m_Image.localPosition = Vector3.zero;
			m_Image.localScale = new Vector3(1f, 1f, 1f);
			combineAnim(sfxEffect);
		}
	}

	/// <summary>
	/// Moves m_Image up 0.05 per frame until it passes the start plus yOffset, then down until it
	/// is back at the start, then snaps to the exact start. With 0.15 that is only a few frames
	/// each way.
	/// </summary>
	IEnumerator JumpAnimation()
	{
		float speed = 0.05f;

		float OriginPosY = m_Image.localPosition.y;

		while (m_Image.localPosition.y <= OriginPosY + yOffset)
		{
			m_Image.localPosition = new Vector3(m_Image.localPosition.x, m_Image.localPosition.y + speed, m_Image.localPosition.z);
			yield return new WaitForEndOfFrame();
		}

		while (m_Image.localPosition.y > OriginPosY)
		{
			m_Image.localPosition = new Vector3(m_Image.localPosition.x, m_Image.localPosition.y - speed, m_Image.localPosition.z);
			yield return new WaitForEndOfFrame();
		}

		m_Image.localPosition = new Vector3(m_Image.localPosition.x, OriginPosY, m_Image.localPosition.z);
	}

	/// <summary>
	/// Grows x and y by 0.1 per frame until past 1.3 times the start, then shrinks back. The final
	/// snap sets all three axes to the starting x, so a different starting z is replaced.
	/// </summary>
	IEnumerator ZoomAnimation()
	{
		float speed = 0.1f;

		float OriginScaleX = m_Image.localScale.x;

		while (m_Image.localScale.x <= OriginScaleX * 1.3f)
		{
			m_Image.localScale = new Vector3(m_Image.localScale.x + speed, m_Image.localScale.y + speed, m_Image.localScale.z);
			yield return new WaitForEndOfFrame();
		}

		while (m_Image.localScale.x > OriginScaleX)
		{
			m_Image.localScale = new Vector3(m_Image.localScale.x - speed, m_Image.localScale.y - speed, m_Image.localScale.z);
			yield return new WaitForEndOfFrame();
		}

		m_Image.localScale = new Vector3(OriginScaleX, OriginScaleX, OriginScaleX);
	}


	/// <summary>
	/// Face position saved when IdleFaceAnimCoroutine starts, and restored by SetAnimation when
	/// isIdleAnim is set.
	/// </summary>
	public bool isIdleAnim = false;
	Vector3 OriginFacePos;

	/// <summary>
	/// Restarts the face idle, so calling it twice never leaves two copies running.
	/// </summary>
	public void IdleFaceAnim()
	{
		StopCoroutine("IdleFaceAnimCoroutine");
		StartCoroutine("IdleFaceAnimCoroutine");
	}

	/// <summary>
	/// Uses a range check, so it depends on Bush1 to Bush4 being next to each other in BlockType.
	/// isLeaf relies on the same for Leave1 to Leave4.
	/// </summary>
	public bool isBush
	{
		get
		{
			return cellType >= BlockType.Bush1 && cellType <= BlockType.Bush4;
		}
	}
	public bool isLeaf
	{
		get
		{
			return attrType3 >= CellType3.Leave1 && attrType3 <= CellType3.Leave4;
		}
	}

	public bool isVine
	{
		get
		{
			return attrType2 == CellType2.Vine;
		}
	}

	/// <summary>
	/// Copies one shared transform's local position onto the face every frame, so every block
	/// running this moves its face in step with that single driver. It runs until stopped by name.
	/// </summary>
	IEnumerator IdleFaceAnimCoroutine()
	{
		Transform faceTransform = m_Face_SpriteRenderer.transform;
		OriginFacePos = faceTransform.localPosition;

		while (true)
		{
			m_Face_SpriteRenderer.transform.localPosition = Data_Manager.Instance.m_IdleAnim_Transform.localPosition;
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// The starting time-bomb count. UpdateCellType copies it into timeBombCount whenever attrType1
	/// is TimeBomb.
	/// </summary>
	public int attrValue1 = 0;

	public int timeBombCount = 0;

	public bool bonusEffect = false;


	/// <summary>
	/// Stops every face animator and reaction, removes this number's beat entry and sets the global
	/// pause. CreateBlackSmoke clears the pause again before it despawns the block.
	/// </summary>
	public void ItemDeleteBlock()
	{

		StopAnim();
		AnimScript.m_FaceAnimator.enabled = false;
		AnimScript.m_EyeAnimator.enabled = false;
		AnimScript.m_NoseAnimator.enabled = false;
		AnimScript.m_MouthAnimator.enabled = false;
		AnimScript.m_ETCAnimator.enabled = false;
		StopCoroutine("IdleFaceAnimCoroutine");

		Data_Manager.Instance.BeatSoundRemove(m_BlockNum);

		Data_Manager.Instance.isPause = true;
		StartCoroutine("CreateBlackSmoke");
	}
	IEnumerator CreateBlackSmoke()
	{
		// Saves the local position, then shakes 0.025 units back and forth 16 times, 0.04 seconds
		// per step, snaps back and waits 0.1 seconds, about 0.74 seconds in all. Only then is the
		// pause lifted and the smoke played.
		OriginPosCannotMove = thisTransform.localPosition;

		EyeSprite.sprite = spriteManager.Get_Eye_Surprise(m_BlockNum);
		MouthSprite.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);

		EyeSprite_Animation.sprite = spriteManager.Get_Eye_Surprise(m_BlockNum);
		MouthSprite_Animation.sprite = spriteManager.Get_Mouth_Surprise(m_BlockNum);

		float moveDistance = 0.025f;
		float moveTime = 0.04f;

		if (thisTransform == null)
			thisTransform = transform;

		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x - moveDistance, thisTransform.localPosition.y, thisTransform.localPosition.z);

		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x + moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x - moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x + moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x - moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x + moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x - moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x + moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x - moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x + moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x - moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x + moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x - moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x + moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x - moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x + moveDistance * 2, thisTransform.localPosition.y, thisTransform.localPosition.z);
		yield return new WaitForSeconds(moveTime);
		thisTransform.localPosition = OriginPosCannotMove;

		yield return new WaitForSeconds(0.1f);

		Data_Manager.Instance.isPause = false;
		CreateSmokeEffect(true);
		// Returns the object to the pool. This path does not remove it from the board list or
		// array.
		ObjectPooler.Get(OBJECTPOOL.CHARACTER).Despawn(gameObject, 0);
	}
}
