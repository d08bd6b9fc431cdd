/*
 * Queues game effects (sounds, particles, score popups, mission and game-state calls) as pooled
 * ActionSet records, then runs them against Data_Manager's managers. AddAction fills a pooled
 * instance and puts it on either the direct queue, drained by RunDirectAction, or the deferred
 * queue, drained all at once by RunAllAction or one item at a time by DequeueAction. The deferred
 * queue's length is tracked separately in queueCount. Action switches on actionType and treats
 * position as an x,y index into the background panel grid. Reset seeds the pool and empties both
 * queues and the OnMergeComplete listeners. PanelMove separately eases one panel toward a target
 * and tells the panel when the move ends.
 */
using Lean.Pool;
using static Simulator;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One queued effect. Which fields matter depends on actionType: SFX reads only sfxData, while most
/// grid effects read position and some also read intValue or blockNum.
/// </summary>
[System.Serializable]
public class ActionSet
{
	public ActionType actionType;
	/// <summary>
	/// Its meaning varies by type: a PARTICLEEFFECT value, a score amount, a combo count, a praise
	/// threshold, or a gate where -1 or less skips a clear effect.
	/// </summary>
	public int intValue;
	/// <summary>
	/// Passed to the mission checks and clear effects.
	/// </summary>
	public int blockNum = 0;
	public float floatValue;
	/// <summary>
	/// Cell index into m_BG_List, as [x, y].
	/// </summary>
	public IntVector position;
	public SFXPlayData sfxData;

    /// <summary>
    /// Run by RunDirectAction, with no counter kept.
    /// </summary>
    public static Queue<ActionSet> actionDirectQueue = new Queue<ActionSet>(100);
    /// <summary>
    /// Run by RunAllAction or DequeueAction, and always paired with queueCount.
    /// </summary>
    public static Queue<ActionSet> actionQueue = new Queue<ActionSet>(100);

    /// <summary>
    /// Scratch world position reused by the Action cases.
    /// </summary>
    private Vector3 tempPos = Vector3.zero;

    /// <summary>
    /// Number of deferred items. DequeueAction and RunAllAction loop on this rather than on
    /// actionQueue.Count, so every enqueue to actionQueue must increment it.
    /// </summary>
    public static int queueCount = 0;

    /// <summary>
    /// CLEAR_BASICMISSION adds listeners here instead of acting at once. They persist until Reset
    /// removes them.
    /// </summary>
    public static UnityEvent OnMergeComplete = new UnityEvent();

    public static void Reset() {
        // Spawns one item to test whether the pool holds anything; a null result means it is
        // empty.
        var item = LeanClassPool<ActionSet>.Spawn();
        if (item == null)
        {
            for (int i = 0; i < 256; i++) // 미리 256개 스폰
            {
                LeanClassPool<ActionSet>.Despawn(new ActionSet());
            }
        }
        else
            LeanClassPool<ActionSet>.Despawn(item);
        // The queues and counter are emptied after the pool check, so the next AddAction starts
        // from a count of 0.
        actionDirectQueue.Clear();
        actionQueue.Clear();
        queueCount = 0;
        OnMergeComplete.RemoveAllListeners();
    }
    public static void AddAction(SFX sfx, bool isDirect = false) // sfx 추가
    {
        AddAction(new SFXPlayData(sfx, true), isDirect);
    }

    public static void AddAction(SFXPlayData sfxdata, bool isDirect = false)
    {
        // Reuses a pooled instance when one is available and allocates a new one otherwise. Only
        // the fields set below are written.
        var item = LeanClassPool<ActionSet>.Spawn() ?? new ActionSet();
        item.actionType = ActionType.SFX;
        item.sfxData = sfxdata;
        // The direct path leaves queueCount unchanged.
        if (isDirect)
            actionDirectQueue.Enqueue(item);
        else
        {
            queueCount++;
            actionQueue.Enqueue(item);
        }
    }

    public static void AddAction(ActionType aType, int intVal, float floatVal, IntVector position, bool isDirect = false)
    {
        var item = LeanClassPool<ActionSet>.Spawn() ?? new ActionSet();
        item.actionType = aType;
        item.intValue = intVal;
        item.floatValue = floatVal;
        // Stores a new IntVector built from the argument, separate from the one the caller passed.
        item.position = new IntVector(position);
        if (isDirect)
            actionDirectQueue.Enqueue(item);
        else
        {
            queueCount++;
            actionQueue.Enqueue(item);
        }
    }

    /// <summary>
    /// Differs from the previous overload only in the third parameter. AddAction(t, 1, 2, p) binds
    /// here, while AddAction(t, 1, 2f, p) sets floatValue instead of blockNum.
    /// </summary>
    public static void AddAction(ActionType aType, int intVal, int blockNum, IntVector position, bool isDirect = false)
    {
        var item = LeanClassPool<ActionSet>.Spawn() ?? new ActionSet();
        item.actionType = aType;
        item.intValue = intVal;
        item.blockNum = blockNum;
        item.position = new IntVector(position);
        if (isDirect)
            actionDirectQueue.Enqueue(item);
        else
        {
            queueCount++;
            actionQueue.Enqueue(item);
        }
    }

    public static ActionSet DequeueAction()
    {
        // Returns null when nothing is deferred. The caller owns the returned item, which is not
        // despawned here.
        if (queueCount > 0)
        {
            queueCount--;
            return actionQueue.Dequeue();
        }
        return null;
    }

    public static void RunDirectAction()
    {
        // The count is captured first, so items enqueued while the loop runs are left for the next
        // call.
        int count = actionDirectQueue.Count;
        for (int i = 0; i < count; i++)
        {
           ActionSet item = actionDirectQueue.Dequeue();
            item.Action();
            // The item goes back to the pool right after it runs, so nothing may keep a reference
            // to it.
            LeanClassPool<ActionSet>.Despawn(item);
        }
    }

    public static void RunAllAction()
    {
        // Runs exactly queueCount items, then zeroes the counter. For example, three deferred adds
        // give three Dequeue/Action/Despawn rounds.
        for (int i = 0; i < queueCount; i++)
        {
            ActionSet item = actionQueue.Dequeue();
            item.Action();
            LeanClassPool<ActionSet>.Despawn(item);
        }
        queueCount = 0;
    }

	public Vector3 GetWorldPosition()
	{
		// Looks up the panel for this cell and returns its transform's world position.
		return Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y].transform.position;
	}

	public void Action()
	{
        switch (actionType)
        {
		    case ActionType.ENDING:
			    var endingPopup = Data_Manager.Instance.m_EndingPopUp.GetComponent<EndingPopup>();
			    // The target is assigned before SetActive(true), so it is already set when the
			    // popup becomes active.
			    endingPopup.targetPosition = position;
			    Data_Manager.Instance.m_EndingPopUp.SetActive(true);
			    break;
            case ActionType.BLOCKCREATE:
                // The block mission check runs only in Classic mode.
                if(MainSceneScript.mode == GameMode.Classic)
                {
                    Data_Manager.Instance.m_Game_Manager.CheckMissionAchivement(blockNum);
                }
                break;
            case ActionType.BLACKSMOKE:
                tempPos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y].transform.position;
                GameObject particle = ObjectPooler.Get(OBJECTPOOL.BLACKSMOKE).Spawn(tempPos, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);
                particle.GetComponent<ParticleSystem>().Play();
                // Schedules the pooled smoke to be returned one second after it starts playing.
                ObjectPooler.Get(OBJECTPOOL.BLACKSMOKE).Despawn(particle, 1f);
                break;
            case ActionType.SFX:
                Data_Manager.Instance.Play_SFX(sfxData);
                break;
            case ActionType.PARTICLE:
                PARTICLEEFFECT effect = (PARTICLEEFFECT)intValue;
                // Dynamite breaks play at the panel's dynamitePosition child. Every other effect
                // plays at the panel's own position.
                if (effect == PARTICLEEFFECT.BREAKDYNAMITE)
                {
                    tempPos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y].dynamitePosition.position;
                }
                else
                {
                    tempPos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y].transform.position;
                }
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(effect, tempPos, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, true);
                break;
            case ActionType.CLEAR_MISSION:
                Data_Manager.Instance.m_Game_Manager.GameClear();
                break;
            case ActionType.CLEAR_BASICMISSION_AFTER:
                // A value of -1 or less means no clear effect is played for this action.
                if (intValue > -1)
                {
                    Data_Manager.Instance.m_Game_Manager.MissionClearEffect(position.x, position.y, blockNum);
                }
                break;
            case ActionType.CLEAR_BASICMISSION:
                if (intValue > -1)
                {
                    // The lambda keeps copies of the fields, because this pooled instance can be
                    // despawned and reused before OnMergeComplete fires.
                    IntVector clearPosition = position;
                    int clearBlockNum = blockNum;
                    // The effect is deferred until OnMergeComplete is invoked. It repeats on every
                    // invocation until Reset clears the listeners.
                    OnMergeComplete.AddListener(() => {
                        Data_Manager.Instance.m_Game_Manager.MissionClearEffect(clearPosition.x, clearPosition.y, clearBlockNum);
                    });
                }
                break;
            case ActionType.CLEAR_TILE:
                if (intValue > -1)
                {
                    Data_Manager.Instance.m_Game_Manager.BasicClearEffect(position.x, position.y, OBJECTPOOL.TILE_MISSION);
                }
                break;
            case ActionType.CLEAR_FRUIT:
                if (intValue > -1)
                {
                    Data_Manager.Instance.m_Game_Manager.BasicClearEffect(position.x, position.y, OBJECTPOOL.FRUIT_MISSION);
                }
                break;
            case ActionType.CLEAR_BUSH:
                if (intValue > -1)
                {
                    Data_Manager.Instance.m_Game_Manager.BasicClearEffect(position.x, position.y, OBJECTPOOL.BUSH_MISSION);
                }
                break;
            case ActionType.CLEAR_FLAG:
                if(intValue > -1)
                {
                    BGPanel_Script flagPanel = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y];
                    // The target's position is read before RemoveTarget runs, so the flag effect
                    // plays where the target stood.
                    tempPos = flagPanel.targetNum.transform.position;
                    flagPanel.RemoveTarget();
                    Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.FLAG, tempPos, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, true);
                    Data_Manager.Instance.m_Game_Manager.MissionClearEffect(position.x, position.y, blockNum);
                }
                break;
            case ActionType.CLEAR_LEAF: //삭제됨
                break;
            case ActionType.BREAK_TILE:
                BGPanel_Script tilePanel = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y];
                // intValue is the floor value given to SetFloor.
                tilePanel.SetFloor(intValue);
                tempPos = tilePanel.transform.position;
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BREAKTILE, tempPos, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, true);
                break;
            case ActionType.BREAK_BUSH:
                tempPos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y].transform.position;
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BREAKBUSH, tempPos, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, true);
                break;
            case ActionType.BREAK_LEAF:
                tempPos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y].transform.position;
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BREAKLEAF, tempPos, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, true);
                break;
            case ActionType.BOMB_REMOVE:
                tempPos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y].transform.position;
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BOMB, tempPos, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, true);
                // The bomb effect plays first, and then the cell's bomb is removed through the
                // game manager.
                Data_Manager.Instance.m_Game_Manager.RemoveCellBomb(position.x, position.y);
                break;
            case ActionType.BOMB:
                tempPos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y].transform.position;
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BOMB, tempPos, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, true);
                break;
            case ActionType.SCORE:
                // The cell's world position is converted into the effect root's local space, and
                // the root's transform is passed as the parent.
                GameObject score = ObjectPooler.Get(OBJECTPOOL.SCORE)
                    .Spawn(BlockCreate_Manager.m_EffectRoot.transform.InverseTransformPoint(GetWorldPosition()), Quaternion.identity, BlockCreate_Manager.m_EffectRoot.transform);
                // SendMessage calls a SetText method on the spawned object's components, with the
                // score as text.
                score.SendMessage("SetText", intValue.ToString());
                break;
            case ActionType.SCORE_TURN:
                Data_Manager.Instance.AddScore(intValue);
                Data_Manager.Instance.m_Game_Manager.CheckScoreAchivement();
                if(MainSceneScript.mode == GameMode.Classic)
                {
                    // Reports mission 0 with the running total score, after AddScore has added
                    // this turn's amount.
                    Data_Manager.Instance.m_Mission_Manager.ReportMission(0, Data_Manager.Instance.m_Score);
                }
                break;
            case ActionType.GAMEOVER:
                // The simulator is flagged as over before Data_Manager.GameOver runs.
                Data_Manager.Instance.m_Game_Manager.currentSimulator.over = true;
                Data_Manager.Instance.GameOver();
                break;
            case ActionType.COMBO:
                Transform combopos = Data_Manager.Instance.m_BlockCreate_Manager.comboPosition;
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.COMBOBG, combopos.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, true);
                GameObject combo = ObjectPooler.Get(OBJECTPOOL.COMBO)
                    .Spawn(combopos.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);
                // The text is the combo count followed by the localized "PLAY_05" string, e.g. 3
                // gives "3" plus that translation.
                combo.SendMessage("SetText", intValue + Lean.Localization.LeanLocalization.GetTranslationText("PLAY_05"));
                break;
            case ActionType.PRASING:
                GameObject prefab = null;
                // Only counts 5, 10 and 15 pick a praise prefab. Any other value leaves prefab
                // null and nothing is created.
                if (intValue == 5)
                {
                    prefab = Data_Manager.Instance.m_BlockCreate_Manager.m_Prasing_Fantastic;
                }
                else if(intValue == 10)
                {
                    prefab = Data_Manager.Instance.m_BlockCreate_Manager.m_Prasing_Perfect;
                }
                else if(intValue == 15)
                {
                    prefab = Data_Manager.Instance.m_BlockCreate_Manager.m_Prasing_Amazing;
                }
                if(prefab)
                {
                    Object.Instantiate(prefab, Data_Manager.Instance.m_BlockCreate_Manager.m_Prasing_Parent.transform);
                }

                break;
        }
    }
}

/// <summary>
/// Moves one panel from one point to another with an ease-out curve. Because PanelMove is a struct,
/// Run and Complete change isComplete only on the instance they are called on, so a copy taken from
/// a list will not record completion.
/// </summary>
public struct PanelMove
{
    public Panel_Script panel;
    public Vector2 from;
    public Vector2 to;
    public bool isComplete;

    /// <summary>
    /// t is progress from 0 to 1. After t-- it runs from -1 to 0, and sqrt(1 - t²) maps it onto a
    /// circular ease-out: t=0 gives 0, t=0.5 gives about 0.866, and t=1 gives 1.
    /// </summary>
    public void Run(float t)
    {
        t--;
        t = Mathf.Sqrt(1f - t * t);
        panel.thisTransform.position = Vector2.Lerp(from, to, t);
        // Completion is reached when the eased value hits 1, and Complete then finalizes the move.
        isComplete = t >= 1f;
        if(isComplete)
        {
            Complete();
        }
    }

    public void Complete()
    {
        // Notifies the panel first, then marks the move done and snaps the panel to its end point.
        panel.ProceeMergeComplete();
        isComplete = true;
        // Assigning a Vector2 to position sets z to 0.
        panel.thisTransform.position = to;
    }
}
