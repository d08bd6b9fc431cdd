/*
 * Runs the canvas version of the ending. Start hides cellEli, marks the game over, stops the timer
 * and launches GameClear. GameClear places cellEli over the board cell at targetPosition by
 * mapping its world position through the game camera's viewport into the UI camera. After a second
 * it eases the cell toward Destination while growing it to 1.5×. Close plays the close animation,
 * then sets the continue count, runs the score animation and opens the result screen.
 */
using UnityEngine;
using System.Collections;

using TMPro;

public class EndingPopup : MonoBehaviour
{


    public RectTransform canvasRoot;
    public RectTransform cellEli;
    public RectTransform Destination;

    public Simulator.IntVector targetPosition;

    public Animator animator;

    void Start()
    {
        cellEli.gameObject.SetActive(false);

        Data_Manager.Instance.isGameOver = true;
        Data_Manager.Instance.timer.Stop();

        StartCoroutine(MoveEli());
    }

    public void Close()
    {
        StartCoroutine(_Close());
    }

    IEnumerator _Close()
    {
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        animator.SetTrigger("close");

        yield return 0;
        // The one-frame wait lets the trigger take effect; the coroutine then waits while the
        // animator is in "ending_close". If that state has not been entered yet, WaitWhile ends
        // immediately.
        yield return new WaitWhile(() => animator.GetCurrentAnimatorStateInfo(0).IsName("ending_close"));

        cellEli.gameObject.SetActive(false);

        Data_Manager.Instance.m_Continue_Count = 10;
        Data_Manager.Instance.GameOverScoreAnim();

        Data_Manager.Instance.OpenResult();
    }



    IEnumerator MoveEli()
    {
        yield return StartCoroutine(GameClear(targetPosition));
    }

    IEnumerator GameClear(Simulator.IntVector position)
    {
        int blockNum = (int)BLOCK.MALE4096;

        RectTransform goRect = cellEli;
        UICharacter character = cellEli.GetComponent<UICharacter>();        
        character.defaultNum = blockNum;
        // Index x,y into the background grid gives the board cell's world position.
        Vector3 pos = (Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[position.x, position.y]).transform.position;
        pos = MainSceneScript.Instance.camGame.WorldToViewportPoint(pos);
        goRect.position = MainSceneScript.Instance.camUI.ViewportToWorldPoint(pos);
        goRect.localScale = Vector3.one;
        Vector3 DesPosition = Destination.position;        
        goRect.localScale = Vector3.one;
        Vector3 targetScale = Vector3.one;
        cellEli.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);

        // The starting value of 99 only guarantees the loop body runs at least once.
        float distance = 99f;
        while (distance > 0.01f)
        {            
            // Position and scale each move by whatever ExpEase.Out returns per frame, and the loop
            // ends within 0.01 of the target.
            goRect.position = ExpEase.Out(goRect.position, DesPosition);
            goRect.localScale = ExpEase.Out(goRect.localScale, targetScale * 1.5f);

            distance = Vector3.Distance(goRect.position, DesPosition);

            // Inside one unit of the target, "action" fires only while the animator is in
            // "ending_waiting", so it is not re-triggered once the animator has left that state.
            if(distance < 1)
            {                
                if(animator.GetCurrentAnimatorStateInfo(0).IsName("ending_waiting"))
                    animator.SetTrigger("action");
            }
            yield return new WaitForEndOfFrame();
        }
        

        // Snaps onto the exact destination to remove the leftover distance under 0.01.
        goRect.position = DesPosition;
        
    }
}
