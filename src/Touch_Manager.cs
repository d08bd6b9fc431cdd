/*
 * Turns mouse drags and single-finger swipes on the board into at most one board move per press,
 * and handles the back key. Update skips loading, game over, stage select and blocked states. It
 * records where a press starts inside the board, and on each later drag frame CheckDirection
 * classifies the offset. MoveBlock then sends any non-NONE direction to the game manager and
 * clears MoveOn, so another move needs a new press. During a tutorial, CheckTutorialFilter lets
 * only the expected direction through.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Touch_Manager : MonoBehaviour
{
    public DRAG_DIRECTION drag_Direction;
    
    /// <summary>
    /// Both are zeroed whenever input is blocked; CheckDirection ignores a zero end point.
    /// </summary>
    Vector3 touchDownPos;
    Vector3 touchUpPos;

    public BlockCreate_Manager m_BlockCreate_Manager;

    bool moveCheckOn = false;

	public bool isBlockMoving = false;

	public GameObject m_ExitPopup;

    void Start()
    {
        drag_Direction = DRAG_DIRECTION.NONE;
        // Stops touches from also raising mouse events, so a finger is not handled by both the
        // mouse branch and the touch branch.
        Input.simulateMouseWithTouches = false;
    }

    /// <summary>
    /// When this is not None, only the matching swipe goes through and tutorialComplete is invoked,
    /// so the callback must be set.
    /// </summary>
    public TutorialEnum tutorialFilter;
    public Action tutorialComplete;
    /// <summary>
    /// True from a press that began on the board until its first move, a mouse release or a touch
    /// cancel.
    /// </summary>
    [SerializeField] bool MoveOn;
    
	// Update is called once per frame
	void Update()
    {
		if (Data_Manager.isSceneLoading)
		{
			return;
		}

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // 결과 출력중일때는 문을 안닫음.
            if (Data_Manager.Instance.state == MENU_STATE.CONTINUE ||
                Data_Manager.Instance.state == MENU_STATE.FAILED)
            {
                PopupHelper.Close();
            }

            // While results are still showing, nothing past this point runs.
            if (Data_Manager.Instance.isGameOver && !Data_Manager.Instance.isResultEnd)
                return;

            if (UITutorial.currentTutorial != null)
            {
                UITutorial.currentTutorial.CloseForce();
                return;
            }
            else if (PopupHelper.popupStack.Count > 0)
            {
                if (PopupHelper.Close())
                {
                }
            }
			// 스테이지 셀렉트에서 뒤로가기 버튼 눌렀을 때는 무조껀 나가지게 하자...
			else if (MainSceneScript.mode == GameMode.StageSelect)
			{
				m_ExitPopup.SetActive(true);
			}
            else
            {
                Data_Manager.Instance.m_Button_Manager.PopupOpen(Data_Manager.Instance.m_Button_Manager.m_PausePopup);
            }
        }

        if (Data_Manager.Instance.isGameOver)
        {
            return;
        }

		if (MainSceneScript.mode == GameMode.StageSelect)
		{
			// Positions are zeroed on every blocked frame; the next press on the board sets a new
			// start point.
			touchDownPos = touchUpPos = Vector2.zero;
			return;
		}

		if (Data_Manager.Instance.cannotMove)
		{
			touchDownPos = touchUpPos = Vector2.zero;
			return;
		}

		if (Data_Manager.Instance.isBlokingAction)
		{
			touchDownPos = touchUpPos = Vector2.zero;
			return;
		}
		
		//오브젝트들이 이동중이면 다른 이동을 누르지 못하게 만듬.
        
		if (MoveOn)
        {
            if (Input.GetMouseButton(0))
            {
                touchUpPos = Input.mousePosition;
                CheckDirection(touchDownPos, touchUpPos);
                MoveBlock();
            }
        }

     

		if (Input.GetMouseButtonDown(0))
        {
			// A press outside the board rect is ignored and ends Update for this frame.
			if (!CheckScreenRect())
			{
				return;
			}
			MoveOn = true;
            touchDownPos = Input.mousePosition;
        }
        else if(Input.GetMouseButtonUp(0))
        {
            MoveOn = false;
        }


		// Only the first touch counts; in this branch only a Canceled phase clears MoveOn, and the
		// first move of a press also clears it.
		if (Input.touchCount > 0)
		{
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
				if (!CheckScreenRect())
				{
					return;
				}
				MoveOn = true;
                touchDownPos = Input.GetTouch(0).position;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                touchUpPos = Input.GetTouch(0).position;
                CheckDirection(touchDownPos, touchUpPos);
                MoveBlock();
            }
          	if(Input.GetTouch(0).phase == TouchPhase.Canceled)
			{
				MoveOn = false;
			}
		}
    }

    

    void MoveBlock()
    {
        // With no direction and no active press nothing happens; otherwise the direction is used
        // at most once and then reset to NONE.
        if (drag_Direction == DRAG_DIRECTION.NONE && !MoveOn)
        {
            return;
        }

        switch (drag_Direction)
        {
            case (DRAG_DIRECTION.UP):
                break;
            case (DRAG_DIRECTION.DOWN):
                break;
            case (DRAG_DIRECTION.LEFT):
                break;
            case (DRAG_DIRECTION.RIGHT):
                break;
        }

        if(drag_Direction != DRAG_DIRECTION.NONE)
        {
            Data_Manager.Instance.m_Game_Manager.MovePanel(drag_Direction);
            // One move per press: clearing MoveOn means further dragging does nothing until the
            // next press.
            MoveOn = false;
        }
        drag_Direction = DRAG_DIRECTION.NONE;
    }

    void CheckDirection(Vector3 touchDown, Vector3 touchUp)
    {
        if (touchUp == Vector3.zero)
            return;

        if (MoveOn == false)
            return;

		// 디자인 기본 높이 대비 현재 화면 높이 비율을 계산함.
		float ratio = (float)Screen.height / (float)MainSceneScript.originScreenHeight;

		// 드래그 길이 계산
		Vector3 touchResult;

        // Start minus end, so a finger moving up or to the right gives a negative y or x.
        touchResult = touchDown - touchUp; //움직인 거리
		float mag = touchResult.magnitude;

		// The minimum swipe scales with dpi and screen height: at 320 dpi on a screen 1.5 times
		// the design height, the minimum is 20 × 2 × 1.5 = 60 px.
		float dragMinLen = 20f * (MainSceneScript.dpi / 160f) * ratio;

		float touchResultX = touchResult.x;
        float touchResultY = touchResult.y;

        float touchResultAbsX = Mathf.Abs(touchResultX);
        float touchResultAbsY = Mathf.Abs(touchResultY);

		// Shorter drags give NONE; when |x| and |y| are equal, the swipe counts as horizontal.
		if (mag < dragMinLen)
		{ // 최소 거리도 못 미침.
			drag_Direction = DRAG_DIRECTION.NONE;
		}
        else if (touchResultAbsY > touchResultAbsX)
        { // 세로로 그은 경우
            if (touchResultY < 0)
            {// touch up
                // A negative y means the finger moved up the screen; for example, start y 100 and
                // end y 300 give -200, so the direction is UP.
                drag_Direction = DRAG_DIRECTION.UP;
            }
            else
            {// touch down
                drag_Direction = DRAG_DIRECTION.DOWN;
            }
        }
        else
        { // 가로로 그은 경우
            if (touchResultX > 0)
            {//touch right
                // A positive x means the finger moved to the left.
                drag_Direction = DRAG_DIRECTION.LEFT;
            }
            else
            {// touch left
                drag_Direction = DRAG_DIRECTION.RIGHT;
            }
        }

        CheckTutorialFilter();
    }

    void CheckTutorialFilter()
    {
        // Any direction other than the awaited one, NONE included, is turned into NONE, so
        // MoveBlock makes no move.
        if (tutorialFilter != TutorialEnum.None)
        {
            if (drag_Direction == DRAG_DIRECTION.LEFT && 
                tutorialFilter == TutorialEnum.TOUCH_LEFT)
            {
                tutorialComplete();
            }
            else if(drag_Direction == DRAG_DIRECTION.RIGHT &&
                tutorialFilter == TutorialEnum.TOUCH_RIGHT)
            {
                tutorialComplete();
            }
            else if (drag_Direction == DRAG_DIRECTION.UP &&
                tutorialFilter == TutorialEnum.TOUCH_UP)
            {
                tutorialComplete();
            }
            else if (drag_Direction == DRAG_DIRECTION.DOWN &&
                tutorialFilter == TutorialEnum.TOUCH_DOWN)
            {
                tutorialComplete();
            }
            else
            {
                drag_Direction = DRAG_DIRECTION.NONE;
            }
        }
    }
    
	/// <summary>
	/// 입력 값이 게임판 내에 존재하는지 안 하는지 check해 bool값으로 출력함.
	/// </summary>
	/// <returns></returns>
    public bool CheckScreenRect()
    {
        // A touch tests the first finger's position; otherwise the mouse position is tested.
        return RectTransformUtility.RectangleContainsScreenPoint(
            Data_Manager.Instance.m_BGPanel_Manager.m_BoardCenter,
            Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition,
            MainSceneScript.Instance.camUI
        );
    }

    public void Test()
    {
        // Ends the game at once through Data_Manager.
        Data_Manager.Instance.GameOver();
    }
}
