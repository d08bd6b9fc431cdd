/*
 * Keeps the on-screen tile panels in step with a Simulator grid. Init fills a pool of 64 panels
 * and sets up the simulator, then DrawPanel builds panels from the grid. Each player move goes
 * through MovePanel: the simulator applies it, and one frame later SimulatorDraw either redraws
 * the board or shakes it. DrawPanel finishes all pending slides and merge callbacks, returns every
 * panel to the pool, then spawns fresh panels cell by cell, with AddTileProcess choosing whether
 * each one slides, merges, vanishes or appears. Mission effects fly pooled objects to the UI and
 * share a counter that decides which of them updates the counts or clears the game.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class Game_Manager : MonoBehaviour
{
    /// <summary>
    /// Panels currently shown on the board. GetObject appends to this list and UnUseObject removes
    /// from it.
    /// </summary>
    public List<Panel_Script> panelList = new List<Panel_Script>(64);
    /// <summary>
    /// Parked, inactive panels waiting for reuse. GetObject always takes from the end of this list.
    /// </summary>
    private List<Panel_Script> unusePanelList = new List<Panel_Script>(64);
    public bool alreadyClear = false;
    public Simulator currentSimulator;
    private int unusedCount;
    /// <summary>
    /// Tracks the size of unusePanelList. UnUseObject adds one and GetObject subtracts one, so
    /// after the subtraction it is the index of the last pooled panel.
    /// </summary>
    private int usedCount;
    /// <summary>
    /// Slides queued by AddTileProcess. Update advances them each frame, and DrawPanel snaps them
    /// to their end.
    /// </summary>
    public List<PanelMove> panelMove;
    /// <summary>
    /// Number of entries in panelMove. The loops in Update and DrawPanel go up to this count rather
    /// than to panelMove.Count.
    /// </summary>
    public int panelMoveCount;
    /// <summary>
    /// Seconds elapsed since the current slide queue started. Dividing it by moveDuration gives the
    /// progress passed to PanelMove.Run.
    /// </summary>
    public float panelMoveTime;
    private MEC.CoroutineHandle drawpanelCo;
    private LTDescr actionTween;

    private bool isOnMergeComplete;
    /// <summary>
    /// Number of fly-to-UI effect coroutines now running. Each one adds one when it starts and
    /// subtracts one at its very end, so a coroutine that sees 1 while finishing is the only one
    /// left.
    /// </summary>
    internal int missionClearEffect;
    private bool isMergeComplete;

    private static Action cachedCallback;

    public void Init()
    {
        MEC.Timing timing = MEC.Timing.Instance;
        ActionSet.Reset();
        panelMove = new List<PanelMove>(64);
        panelMoveCount = 0;
        panelMoveTime = 2f;
        // Pre-spawns 64 panels at (100,100) and parks them at once. Afterwards usedCount is 64,
        // and later draws reuse these panels instead of spawning new ones.
        for (int i = 0; i < 64; i++)
        {
            GameObject spawn = ObjectPooler.Get(OBJECTPOOL.CHARACTER).Spawn(Vector2.one * 100, Quaternion.identity, BlockCreate_Manager.m_Root);
            UnUseObject(spawn.GetComponent<Panel_Script>());
        }

        currentSimulator = new Simulator();
        currentSimulator.isReal = true;
        // Stage mode sets up from stageNum + 1. Classic mode restores the saved scene data when
        // continuing a game, and otherwise starts a fresh board.
        if (MainSceneScript.mode == GameMode.Stage)
        {
            currentSimulator.Setup(MainSceneScript.stageNum + 1);
        }
        else if (Data_Manager.Instance.isContinueGame)
        {
            currentSimulator.SetupClassic(Data_Manager.Instance.GameSceneData);
        }
        else
        {
            currentSimulator.SetupClassic();
        }
        // First build of the panels from the grid the simulator has just set up.
        DrawPanel();
    }

    private void Update()
    {
        // Drives every queued slide by hand rather than with tweens. Progress is panelMoveTime /
        // moveDuration, and once it passes 1 each unfinished move is snapped to its end and the queue
        // is emptied.
        if (panelMoveCount > 0)
        {
            if (panelMoveTime / moveDuration > 1f)
            {
                for (int i = 0; i < panelMoveCount; i++)
                {
                    if (!panelMove[i].isComplete)
                    {
                        panelMove[i].Complete();
                    }
                }
                panelMove.Clear();
                panelMoveCount = 0;
                panelMoveTime = 0f;
            }
            else
            {
                for (int j = 0; j < panelMoveCount; j++)
                {
                    if (!panelMove[j].isComplete)
                    {
                        panelMove[j].Run(panelMoveTime / moveDuration);
                    }
                }
                // Time advances after Run, so the first frame of a new queue runs at progress 0.
                // With a moveDuration of 0.4, the first frame on which more than 0.4 s have
                // elapsed snaps every slide to its end instead.
                panelMoveTime += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Hands out a shown panel. If the pool has 3 panels, usedCount drops from 3 to 2 and
    /// unusePanelList[2] is taken. If the pool is empty the counter would fall to -1, so it is set
    /// back to 0 and a new panel is spawned. Either way the panel joins panelList and is activated.
    /// </summary>
    public Panel_Script GetObject()
    {
        usedCount--;
        if (usedCount < 0)
        {
            usedCount = 0;
            GameObject spawn = ObjectPooler.Get(OBJECTPOOL.CHARACTER).Spawn(Vector2.one * 100, Quaternion.identity, BlockCreate_Manager.m_Root);
            Panel_Script panel = spawn.GetComponent<Panel_Script>();
            panelList.Add(panel);
            panel.SetActive(true);
            return panel;
        }
        else
        {
            Panel_Script panel = unusePanelList[usedCount];
            panelList.Add(panel);
            unusePanelList.RemoveAt(usedCount);
            panel.SetActive(true);
            return panel;
        }
    }

    /// <summary>
    /// Parks a panel. It resets the animator to idle, hides the panel, moves it to (100,100) at
    /// zero scale, drops it from panelList and appends it to the pool. When idx is given it must be
    /// the panel's index in panelList. Parking the same panel twice would put it in the pool twice,
    /// so each shown panel must be parked only once.
    /// </summary>
    public void UnUseObject(Panel_Script panel, int idx = -1)
    {
        panel.rootAnimator.SetTrigger("idle");
        panel.SetActive(false);
        usedCount++;
        panel.thisTransform.position = Vector2.one * 100f;
        panel.thisTransform.localScale = Vector3.zero;
        if (idx > -1)
        {
            panelList.RemoveAt(idx);
        }
        else
        {
            panelList.Remove(panel);
        }
        unusePanelList.Add(panel);
    }

    public void MovePanel(DRAG_DIRECTION direction)
    {
        // Moves are ignored once the simulator reports game over or mission clear.
        if (!currentSimulator.over && !currentSimulator.missionClear)
        {
            currentSimulator.MovePanelTest(direction, false);
            if (MainSceneScript.mode == GameMode.Stage)
            {
                Data_Manager dataManager = Data_Manager.Instance;
                // With 5 or fewer moves left, the move box is switched to its warn state, but only
                // when it is not already in that state. The one-off "5 moves" warning fires inside
                // that branch only when exactly 5 remain. Example: 6 left sets the box back to
                // normal, 5 left triggers warn plus the warning, and 4 left triggers nothing if
                // the box is already in warn.
                if (GetLeftMove() <= 5)
                {
                    if (!dataManager.m_TopInfo_Stage.stageMissionInfo.moveBoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("warn"))
                    {
                        dataManager.m_TopInfo_Stage.stageMissionInfo.moveBoxAnimator.SetTrigger("warn");
                        if (GetLeftMove() == 5)
                        {
                            dataManager.m_WarningMove5.SetTrigger("action");
                        }
                    }
                }
                else if (!dataManager.m_TopInfo_Stage.stageMissionInfo.moveBoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("normal"))
                {
                    dataManager.m_TopInfo_Stage.stageMissionInfo.moveBoxAnimator.SetTrigger("normal");
                }
            }
            // moveCountDown and over are read now and passed as values, so the coroutine acts on
            // the state right after this move.
            drawpanelCo = MEC.Timing.RunCoroutine(SimulatorDraw(currentSimulator.moveCountDown, currentSimulator.over));
        }
    }

    /// <summary>
    /// Waits one frame and then reacts to a simulator change. Game over is reported first. A change
    /// that moved tiles rebuilds the board and, in stage mode, shows the moves left. A move that
    /// changed nothing shakes the board instead.
    /// </summary>
    private IEnumerator<float> SimulatorDraw(bool isMove, bool isOver)
    {
        yield return 0f;
        if (isOver)
        {
            Data_Manager.Instance.GameOver();
        }

        if (isMove)
        {
            DrawPanel();
            if (MainSceneScript.mode == GameMode.Stage)
            {
                Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.UpdateMove(currentSimulator.moveLimit - currentSimulator.moveCount);
            }
        }
        else
        {
            DrawCannotMove();
        }
    }

    /// <summary>
    /// Feedback for a move that changed nothing. Only panels whose animator sits in the Base Layer
    /// End state get the shake trigger, so panels still mid-animation are not interrupted. Only
    /// panels holding the simulator's highNumber play the no-move sound.
    /// </summary>
    private void DrawCannotMove()
    {
        int endStateHash = Animator.StringToHash("Base Layer.End");
        foreach (var item in panelList)
        {
            if (item.rootAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == endStateHash)
            {
                item.rootAnimator.SetTrigger("shake");
            }
            if ((currentSimulator.highNumber == item.m_BlockNum))
            {
                item.PlayNotMoveSFX();
            }
        }
    }

    /// <summary>
    /// Rebuilds every panel from the grid. Pending work is finished first: slides are snapped,
    /// tween and merge callbacks are run, and tweens are cancelled. Then all panels are parked and
    /// new ones are spawned per cell. Direct actions run at once, and the remaining actions run
    /// after moveDuration.
    /// </summary>
    private void DrawPanel()
    {
        for (int i = 0; i < panelMoveCount; i++)
        {
            if (!panelMove[i].isComplete)
            {
                panelMove[i].Complete();
            }
        }
        panelMove.Clear();
        panelMoveCount = 0;
        panelMoveTime = 0f;
        // Forces the completion callbacks of a pending action tween before the board is torn down.
        if (actionTween != null)
        {
            actionTween.callOnCompletes();
        }
        // Flushes any merge listeners still registered from the previous draw, then clears them so
        // they cannot fire twice.
        ActionSet.OnMergeComplete.Invoke();
        ActionSet.OnMergeComplete.RemoveAllListeners();
        int cnt = panelList.Count;
        // Passing true to cancel also runs each tween's completion callback, so panels reach their
        // end state before they are parked.
        for (int i = cnt - 1; i > -1; i--)
        {
            LeanTween.cancel(panelList[i].gameObject, true);
        }
        cnt = panelList.Count;
        // Callbacks are copied out first because most of them call UnUseObject, which removes
        // panels from panelList while it is being looped over.
        List<Action> actionList = new List<Action>(cnt);
        for (int i = cnt - 1; i > -1; i--)
        {
            if (panelList[i].OnMergeComplete != null)
            {
                actionList.Add(panelList[i].OnMergeComplete);
            }
        }
        cnt = actionList.Count;
        for (int i = 0; i < cnt; i++)
        {
            if (actionList[i] != null)
            {
                actionList[i].Invoke();
                // Each callback also nulls its panel's OnMergeComplete, and clearing the entry
                // here keeps the list from running it again.
                actionList[i] = null;
            }
        }
        cnt = panelList.Count;
        // Parks the panels left after the callbacks. The loop runs backwards, so removing a panel
        // never shifts an index not yet visited.
        for (int i = cnt - 1; i > -1; i--)
        {
            UnUseObject(panelList[i]);
        }
        // Per-block counts are cleared before cells are re-added. The delayed call below hands
        // Cell_Count to CollectionDataUpdate in classic mode.
        for (int i = 0; i < Data_Manager.Instance.Cell_Count.Length; i++)
        {
            Data_Manager.Instance.Cell_Count[i] = 0;
        }
        panelMoveTime = 0f;
        // Spawns one panel for each non-null grid cell, over mapSizeX * mapSizeY slots.
        for (int i = 0; i < currentSimulator.mapSizeX * currentSimulator.mapSizeY; i++)
        {
            Simulator.SimCell cell = currentSimulator.grid[i];
            if (cell != null)
            {
                AddTile(cell);
            }
        }
        ActionSet.RunDirectAction();
        // The delay equals the slide time, so queued actions and the classic-mode collection check
        // happen once the slides have had time to finish.
        LeanTween.delayedCall(gameObject, moveDuration, delegate
        {
            ActionSet.RunAllAction();
            if (MainSceneScript.mode == GameMode.Classic)
            {
                MusicCollectionData musicCollectionData = PlayerData.instance.CollectionDataUpdate(((int)Data_Manager.Instance.m_Current_Sound_Set + 1), Data_Manager.Instance.Cell_Count);
                if (musicCollectionData != null)
                {
                    Data_Manager.Instance.m_CollectionGetPopup.SetItem(musicCollectionData);
                }
            }
        });
    }

    /// <summary>
    /// Spawns one panel for a cell. A cell that moved starts at its previous background cell, and
    /// any other cell starts at its current one. The panel is lifted by 0.15 * Clamp01(4 /
    /// mapSizeY): a height of 4 gives 0.15, 5 gives 0.12, and 3 clamps to 0.15.
    /// </summary>
    private void AddTile(Simulator.SimCell cell)
    {
        int x = cell.position.x;
        int y = cell.position.y;
        Vector3 spawnPos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[x, y].transform.position;
        if (cell.previousPosition.x > -1)
        {
            spawnPos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[cell.previousPosition.x, cell.previousPosition.y].transform.position;
        }
        spawnPos = new Vector3(spawnPos.x, spawnPos.y + 0.15f * Mathf.Clamp01(4f / currentSimulator.mapSizeY), spawnPos.z);
        Panel_Script panel = GetObject();
        // The world position is converted into m_Root's local space because panels are children of
        // m_Root.
        panel.thisTransform.localPosition = BlockCreate_Manager.m_Root.InverseTransformPoint(spawnPos);
        panel.thisTransform.localScale = Vector3.one * panel.defaultScale;
        panel.SetPos(x, y, DRAG_DIRECTION.NONE);
        // The uid is halved and truncated: uid 8 gives block number 4, and uid 5 gives 2.
        panel.m_BlockNum = (int)(cell.uid * 0.5f);
        panel.cellType = cell.blockType;
        panel.attrType1 = cell.attrType1;
        panel.attrType2 = cell.attrType2;
        panel.attrType3 = cell.attrType3;
        panel.attrValue1 = cell.attrValue1;
        panel.UpgradeBlock(false);
        panel.yOffset = 0.15f * Mathf.Clamp01(4f / currentSimulator.mapSizeY);
        panel.OnSpawn();
        panel.StartAnimation(Data_Manager.Instance.m_Current_Sound_Set);
        // Chooses how the new panel behaves: slide, merge, delayed removal or creation.
        AddTileProcess(cell, panel);
    }
   

    /// <summary>
    /// Slide time grows with board width: moveTime / 4 * mapSizeX. With a moveTime of 0.2, a width
    /// of 4 gives 0.2 s and a width of 6 gives 0.3 s.
    /// </summary>
    private float moveDuration
    {
        get
        {
            return Data_Manager.Instance.m_BlockCreate_Manager.moveTime / 4f * (float)currentSimulator.mapSizeX;
        }
    }

    /// <summary>
    /// Four cases, checked in order: a cell with a previous position slides; a merged cell spawns
    /// its source cells and plays a merge; a cell marked to be destroyed is removed after
    /// moveDuration; any other cell plays its create animation and also spawns removeTile if one is
    /// set.
    /// </summary>
    private void AddTileProcess(Simulator.SimCell cell, Panel_Script script)
    {
        if (cell.previousPosition.x > -1)
        {
            Vector3 targetPos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[cell.position.x, cell.position.y].transform.position;
            targetPos = new Vector3(targetPos.x, targetPos.y + 0.15f * Mathf.Clamp01(4f / (float)currentSimulator.mapSizeY), targetPos.z);
            // A panel that must vanish parks itself and drops its beat sound once its merge
            // completes. The merge target is drawn behind and the other source in front.
            if (cell.willbedestroy)
            {
                script.OnMergeComplete = delegate
                {
                    script.OnMergeComplete = null;
                    UnUseObject(script);
                    Data_Manager.Instance.BeatSoundRemove(script.m_BlockNum);
                };
                if (cell.isTarget)
                {
                    script.SetSpriteOrderBack();
                }
                else
                {
                    script.SetSpriteOrderFront();
                }
            }
            // A slide is queued when the panel has to move, or when it will be destroyed, so a
            // vanishing panel still gets a queue entry even at zero distance.
            if (targetPos != script.thisTransform.position || cell.willbedestroy)
            {
                panelMove.Add(new PanelMove
                {
                    from = (Vector2)script.thisTransform.position,
                    to = (Vector2)targetPos,
                    isComplete = false,
                    panel = script
                });
                panelMoveCount++;
            }
        }
        else if (cell.mergedFrom != null)
        {
            // A non-empty mergedFrom must hold at least two cells, because indices 0 and 1 are
            // read. Both sources are marked to be destroyed and placed on the merged cell, and
            // index 1 becomes the target. They are spawned through AddTile, so each one is handled
            // by the branch that matches its own state.
            if (cell.mergedFrom.Length > 0)
            {
                cell.mergedFrom[0].willbedestroy = true;
                cell.mergedFrom[1].willbedestroy = true;
                cell.mergedFrom[0].position = new Simulator.IntVector(cell.position.x, cell.position.y);
                cell.mergedFrom[1].position = new Simulator.IntVector(cell.position.x, cell.position.y);
                cell.mergedFrom[0].isTarget = false;
                cell.mergedFrom[1].isTarget = true;
                AddTile(cell.mergedFrom[0]);
                AddTile(cell.mergedFrom[1]);
            }
            // Both merge callbacks flush the shared merge listeners. Only the version used for a
            // cell marked to be destroyed also parks the panel and drops its beat sound.
            Action actionMerge = delegate
            {
                ActionSet.OnMergeComplete.Invoke();
                ActionSet.OnMergeComplete.RemoveAllListeners();
                script.OnMergeComplete = null;
                UnUseObject(script);
                Data_Manager.Instance.BeatSoundRemove(script.m_BlockNum);
            };
            Action actionMergeNoRemove = delegate
            {
                ActionSet.OnMergeComplete.Invoke();
                ActionSet.OnMergeComplete.RemoveAllListeners();
                script.OnMergeComplete = null;
            };
           
            if (cell.willbedestroy)
            {
                script.OnMergeComplete = actionMerge;
            }
            else
            {
                script.OnMergeComplete = actionMergeNoRemove;
            }
            script.Merge(currentSimulator.highNumber, moveDuration);
        }
        else if (cell.willbedestroy)
        {
            script.OnMergeComplete = delegate
            {
                script.OnMergeComplete = null;
                UnUseObject(script);
                Data_Manager.Instance.BeatSoundRemove(script.m_BlockNum);
            };
            // No slide is queued here, so a delayed call runs the merge-complete callback after
            // the slide time.
            LeanTween.delayedCall(script.gameObject, moveDuration, delegate
            {
                script.ProceeMergeComplete();
            });
        }
        else
        {
            // The cell replaced by this new tile is spawned too, so it can play its own removal.
            if (cell.removeTile != null)
            {
                AddTile(cell.removeTile);
            }
            script.OnMergeComplete = delegate
            {
                script.OnMergeComplete = null;
                script.rootAnimator.SetTrigger("create");
            };
            // The create callback sets the "create" animator trigger and clears itself.
            script.Create(moveDuration);
        }
    }

    public void MergeComplete()
    {
        isMergeComplete = true;
    }

    public void MissionClearEffect(int x, int y, int blockNumber)
    {
        missionClearEffect++;
        MEC.Timing.RunCoroutine(MissionClearEffectCo(x, y, blockNumber));
    }

    /// <summary>
    /// Flies a pooled block from board cell (x,y) to the mission's UI slot. The block shows
    /// blockNumber / 2, so 16 shows 8, the same halving AddTile applies to uid.
    /// </summary>
    public IEnumerator<float> MissionClearEffectCo(int x, int y, int blockNumber)
    {
        Vector3 pos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[x, y].transform.position;
        Transform effectRoot = BlockCreate_Manager.m_EffectRoot;

        Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BONUSBG, pos, Quaternion.identity, effectRoot, false);
        Data_Manager.Instance.Play_SFX(SFX.MISSION_FLY, null);

        GameObject go = ObjectPooler.Get(OBJECTPOOL.CLEAR_MISSION).Spawn(Vector2.zero, Quaternion.identity, effectRoot);
        Transform goRect = go.GetComponent<Transform>();
        Panel_Script character = go.GetComponent<Panel_Script>();
        character.cellType = BlockType.Normal;
        character.m_BlockNum = blockNumber / 2;
        character.UpgradeBlock(false);
        Data_Manager.Instance.BeatSoundRemove(character.m_BlockNum);
        goRect.position = pos;
        Vector3 DesPositionUI = Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.GetMissionPosition(blockNumber);

        // The UI target is taken through viewport space from the UI camera to the game camera, so
        // the object flies to where the UI slot appears on screen.
        Vector3 DesPosition = MainSceneScript.Instance.camUI.WorldToViewportPoint(DesPositionUI);
        DesPosition = MainSceneScript.Instance.camGame.ViewportToWorldPoint(DesPosition);
        yield return MEC.Timing.WaitForOneFrame;
        // Eases position and scale every frame until the object is within 0.05 below the target's
        // height. If it already starts at or above that height, the loop is skipped. The easing
        // rate is -6 + (n - 1) * 0.2, where n is the number of running effects: 1 effect gives -6,
        // and 3 give -5.6.
        while (goRect.position.y <= DesPosition.y - 0.05f)
        {
       
        goRect.position = ExpEase.Out(goRect.position, DesPosition,-6f + (missionClearEffect-1) * 0.2f); 
        goRect.localScale = ExpEase.Out(goRect.localScale, Vector3.one * 0.3f, -6f + (missionClearEffect - 1) * 0.2f);

            yield return MEC.Timing.WaitForOneFrame;
         
        }
        Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.MISSIONBG, DesPositionUI, Quaternion.identity, effectRoot, false);

        Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.ActionMissionAnimation(blockNumber);
        
        ObjectPooler.Get(OBJECTPOOL.CLEAR_MISSION).Despawn(go, 0);
        Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.UpdateMission(blockNumber);
       // Only the last running effect writes the final mission count. It also clears the game if
       // the mission is complete, so overlapping effects do not clear it more than once.
       if (currentSimulator.missionClear && (missionClearEffect == 1))
        {
            int missionLeftCount = currentSimulator.GetLeftMissionCount(blockNumber);
            Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.UpdateMission(blockNumber, missionLeftCount);
            Debug.Log("GameClear!!!!!!!!!");
            GameClear();
        }
        else if(missionClearEffect == 1)
        {
            int missionLeftCount = currentSimulator.GetLeftMissionCount(blockNumber);
            Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.UpdateMission(blockNumber, missionLeftCount);
        }
        // The counter is lowered only at the end, so the counter checks above still include this
        // effect.
        missionClearEffect--;
    }
        
    public void BasicClearEffect(int x, int y, OBJECTPOOL effectObjType)
    {
        missionClearEffect++;
        MEC.Timing.RunCoroutine(BasicClearEffectCo(x, y, effectObjType));
    }

    /// <summary>
    /// Works like MissionClearEffectCo, but always targets mission index 0. It starts at scale 1.5,
    /// shrinks toward 0.5 at a fixed rate of -6, and does not wait a frame first. It clears the
    /// game only if the game is not already over.
    /// </summary>
    public IEnumerator<float> BasicClearEffectCo(int x, int y, OBJECTPOOL effectObjType)
    {
        Vector3 pos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[x, y].transform.position;
      
        Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BONUSBG, pos, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, false);
        Data_Manager.Instance.Play_SFX(SFX.MISSION_FLY, null);

        GameObject go = ObjectPooler.Get(effectObjType).Spawn(Vector2.zero, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);
        Transform goRect = go.GetComponent<Transform>();
        goRect.position = pos;
        Vector3 DesPositionUI = Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.GetMissionIndexPosition(0);

        Vector3 DesPosition = MainSceneScript.Instance.camUI.WorldToViewportPoint(DesPositionUI);
        DesPosition = MainSceneScript.Instance.camGame.ViewportToWorldPoint(DesPosition);
        goRect.localScale = Vector3.one * 1.5f;
        while (goRect.position.y <= DesPosition.y - 0.05f)
        {
            goRect.position = ExpEase.Out(goRect.position, DesPosition, -6f);
            goRect.localScale = ExpEase.Out(goRect.localScale, Vector3.one * 0.5f, -6f);
          
                yield return MEC.Timing.WaitForOneFrame;
           
        }
        Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.MISSIONBG, DesPositionUI, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, false);

        Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.ActionMissionAnimation(0);
        
        ObjectPooler.Get(effectObjType).Despawn(go, 0);
        Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.UpdateMissionSingle();
        if (currentSimulator.missionClear && (missionClearEffect == 1) && !Data_Manager.Instance.isGameOver)
        {
            int missionLeftCount = currentSimulator.GetLeftMissionCount( 0);
            Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.UpdateMissionSingle(missionLeftCount);
            GameClear();  
        }
        else if (missionClearEffect == 1 )
        {

            int missionLeftCount = currentSimulator.GetLeftMissionCount(0);
            Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.UpdateMissionSingle(missionLeftCount);
        }
        missionClearEffect--;
    }


    public bool IsStageCellFull()
    {
        return !currentSimulator.tileMoveAvailable();
    }

    public bool IsMoveOver()
    {
        // True when fewer than one move remains: a limit of 30 with 30 moves used gives 0, which
        // counts as over.
        return currentSimulator.moveLimit - currentSimulator.moveCount < 1;
    }

    public bool IsTimeBombOver()
    {
        return currentSimulator.timeBombOver;
    }

    public void ContinueAddMove(int moveCount)
    {
        // Lowering moveCount raises the moves left: 0 left plus 5 gives 5. The over flag is reset
        // so moves are accepted again.
        currentSimulator.moveCount -= moveCount;
        currentSimulator.over = false;
    }

    public void ContinueAddTimeBomb(int bombCount)
    {
        // Adds bombCount to the counter of every time-bomb cell, then resets both over flags.
        foreach (var cell in currentSimulator.grid)
        {
            if (cell != null && cell.attrType1 == CellType1.TimeBomb)
            {
                cell.attrValue1 += bombCount;
            }
        }
        currentSimulator.over = false;
        currentSimulator.timeBombOver = false;
    }

    /// <summary>
    /// Resets game over and removes cells through the simulator, then runs the queued direct
    /// actions at once.
    /// </summary>
    public void ContinueRemoveCell(int delNum)
    {
        currentSimulator.over = false;
        currentSimulator.RemoveCellContinue(delNum);
        ActionSet.RunDirectAction();
    }

    public int CountCanDeleteCell()
    {
        return currentSimulator.deleteCountCell();
    }

    /// <summary>
    /// Guarded by alreadyClear, so repeated calls from overlapping effects open the result only
    /// once.
    /// </summary>
    public void GameClear()
    {
        if (alreadyClear)
        {
            return;
        }
        alreadyClear = true;
        Data_Manager.Instance.isGameOver = true;
        Data_Manager.Instance.GameOverMoveScoreAnim();
        Data_Manager.Instance.OpenResult();
    }

    public void RemoveCellBomb(int x, int y)
    {
        // Finds the shown panel at (x,y), with positions truncated to int, and parks it by index.
        // If no panel is there, nothing happens.
        int idx = panelList.FindIndex(p => (int)p.Pos.x == x && (int)p.Pos.y == y);
        if (idx > -1)
        {
            UnUseObject(panelList[idx], idx);
        }
    }

    public int GetLeftMove()
    {
        return currentSimulator.moveLimit - currentSimulator.moveCount;
    }

    /// <summary>
    /// Redraws only if the simulator reports that the bomb did something, and returns that result.
    /// </summary>
    public bool ItemBomb(int x, int y)
    {
        bool result = currentSimulator.ItemBomb(x, y);
        if (result)
        {
            MEC.Timing.RunCoroutine(SimulatorDraw(true, currentSimulator.over));
        }
        return result;
    }

    /// <summary>
    /// Each of these item actions changes the simulator and then schedules a full redraw as if
    /// tiles had moved.
    /// </summary>
    public void ItemBombFloor(int x, int y)
    {
        currentSimulator.ItemBombFloor(x, y);
        MEC.Timing.RunCoroutine(SimulatorDraw(true, currentSimulator.over));
    }

    public void ItemShuffle()
    {
        currentSimulator.ItemShuffle();
        MEC.Timing.RunCoroutine(SimulatorDraw(true, currentSimulator.over));
    }

    public void ItemDeleteBlock(int block)
    {
        // The simulator's move state is reset before the block is deleted.
        currentSimulator.MoveReset();
        currentSimulator.DeleteBlock(block);
        MEC.Timing.RunCoroutine(SimulatorDraw(true, currentSimulator.over));
    }

    public Simulator.SimCell GetCell(int x, int y)
    {
        // Converts (x,y) to a grid index through the simulator's GetArray.
        return currentSimulator.grid[currentSimulator.GetArray(x, y)];
    }

    public Simulator.SimCell GetCell(int i)
    {
        return currentSimulator.grid[i];
    }

    public void PrintDebug()
    {
        currentSimulator.printGrid();
    }

    public void CheckScoreAchivement()
    {
        // Classic mode only, and only with a signed-in user. Thresholds are not exclusive: a score
        // of 7500 reports 7000, 5000, 3000 and 2000.
        if (MainSceneScript.mode == GameMode.Classic && Social.localUser.authenticated)
        {
            int score = Data_Manager.Instance.m_Score;
            if (score >= 20000 )
            {
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_20000);
            }
            if (score >= 10000)
            {
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_10000);
            }
            if (score >= 7000)
            {
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_7000);
            }
            if (score >= 5000)
            {
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_5000);
            }
            if (score >= 3000)
            {
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_3000);
            }
            if (score >= 2000)
            {
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_2000);
            }
        }
    }

    /// <summary>
    /// Classic mode only. Every call counts the block and reports it to the mission manager. An
    /// achievement is reported only for a signed-in user when CheckSuperCellNumber accepts the
    /// block and it is a power of two from 2 to 4096. Any other value reports nothing.
    /// </summary>
    public void CheckMissionAchivement(int blockNum)
    {
        if (MainSceneScript.mode == GameMode.Classic)
        {
            Data_Manager.Instance.PlusCellGetNum(blockNum);
            Data_Manager.Instance.m_Mission_Manager.ReportMission(blockNum, 0);
            if (Social.localUser.authenticated && Data_Manager.Instance.CheckSuperCellNumber(blockNum) == true)
            {
                if (blockNum == 2)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_2);
                }
                else if (blockNum == 4)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_4);
                }
                else if (blockNum == 8)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_8);
                }
                else if (blockNum == 16)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_16);
                }
                else if (blockNum == 32)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_32);
                }
                else if (blockNum == 64)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_64);
                }
                else if (blockNum == 128)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_128);
                }
                else if (blockNum == 256)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_256);
                }
                else if (blockNum == 512)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_512);
                }
                else if (blockNum == 1024)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_1024);
                }
                else if (blockNum == 2048)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_2048);
                }
                else if (blockNum == 4096)
                {
                    Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.SuperCell_4096);
                }
            }
        }
    }
}
