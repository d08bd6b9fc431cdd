/*
 * Plays the ending sequence on the board. Start marks the game over, stops the timer and runs
 * three coroutines side by side: a background fade-in, an endless shine rotation and the main
 * MoveToCenter script. MoveToCenter slides the cell to the origin while growing it, then flips it,
 * shows the face and shrinks it. It then raises the cell and drops the ending popup with a bounce.
 * After six seconds it hides the popup and shine, flies the cell up while fading the background,
 * and opens the result screen. All motion is applied per frame, so its speed follows the frame
 * rate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndingCellScript : MonoBehaviour
{
    Camera NGUI_Camera;
    Camera Main_Camera;
    public GameObject m_Cell;
    public GameObject m_Shine;

    public UnityEngine.UI.Image m_BG;

    public GameObject m_CellSprite;
    public GameObject m_EyeSprite;
    public GameObject m_MouthSprite;
    public GameObject m_EndingPopup;
    void Start()
    {
        Data_Manager.Instance.isGameOver = true;
        Data_Manager.Instance.timer.Stop();

        Main_Camera = Camera.main;
        // Throws if "UI Root" or its "Camera" child is missing from the scene.
        NGUI_Camera = GameObject.Find("UI Root").transform.Find("Camera").GetComponent<Camera>();
        // Started by name, so StopCoroutine with the same string can halt each one.
        StartCoroutine("BGFadeIn");
        StartCoroutine("ShineRotate");
        StartCoroutine("MoveToCenter");
    }
    IEnumerator MoveToCenter()
    {
        float growSpeed = 0.01f;

        yield return new WaitForSeconds(1f);
        // The loop ends once both axes are within 0.015 of zero.
        while (Mathf.Abs(m_Cell.transform.position.x) > 0.015f
            || Mathf.Abs(m_Cell.transform.position.y) > 0.015f)
        {
            // Slerp covers 2% of the remaining distance each frame and never lands exactly on
            // zero, which is why the loop uses a tolerance.
            m_Cell.transform.position = Vector3.Slerp(m_Cell.transform.position, Vector3.zero, 0.02f);
            // The scale grows 0.01 per frame and stops once x reaches 2, possibly overshooting by
            // under one step.
            if(m_CellSprite.transform.localScale.x < 2f)
            {
                m_CellSprite.transform.localScale = new Vector3(
                    m_CellSprite.transform.localScale.x + growSpeed,
                    m_CellSprite.transform.localScale.y + growSpeed,
                    m_CellSprite.transform.localScale.z + growSpeed);
            }
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(1f);
        // This is a per-frame step on x scale that shrinks the sprite to flat
        // and widens it again, giving a card-flip look.
        float flipSpeed = 0.1f;
        // The loop exits only after x turns negative, so the sprite passes one step beyond flat.
        // From about 2, that takes roughly 21 frames.
        while (m_CellSprite.transform.localScale.x >= 0f)
        {
            m_CellSprite.transform.localScale = new Vector3(
            m_CellSprite.transform.localScale.x - flipSpeed,
            m_CellSprite.transform.localScale.y,
            m_CellSprite.transform.localScale.z);
            yield return new WaitForEndOfFrame();
        }

        while (m_CellSprite.transform.localScale.x <= 2f)
        {
            m_CellSprite.transform.localScale = new Vector3(
            m_CellSprite.transform.localScale.x + flipSpeed,
            m_CellSprite.transform.localScale.y,
            m_CellSprite.transform.localScale.z);
            yield return new WaitForEndOfFrame();
        }

        m_EyeSprite.SetActive(true);
        m_MouthSprite.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(1f);
        float scaleMinusSpeed = 0.01f;
        // Shrinks x and y by 0.01 per frame until below 1.5 and leaves z as it is.
        while (m_CellSprite.transform.localScale.x >= 1.5f)
        {
            m_CellSprite.transform.localScale = new Vector3(
                m_CellSprite.transform.localScale.x - scaleMinusSpeed,
                m_CellSprite.transform.localScale.y - scaleMinusSpeed,
                m_CellSprite.transform.localScale.z);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(1f);
        float upSpeed = 0.007f;
        // Rises 0.007 per frame until y reaches 0.7, about 100 frames from the centre.
        while (m_Cell.transform.position.y < 0.7f)
        {
            m_Cell.transform.position = new Vector3(m_Cell.transform.position.x, m_Cell.transform.position.y + upSpeed, m_Cell.transform.position.z);        
            yield return new WaitForEndOfFrame();
        }
        ShowEndingPopup();
        // EndingPopupMove runs its drop and bounce during this wait.
        yield return new WaitForSeconds(6f);
        m_Shine.SetActive(false);
        Data_Manager.Instance.m_EndingPopUp.SetActive(false);

        float cellUpSpeed = 0.1f;
        // The cell climbs 0.1 per frame from about 0.7 to 2, roughly 13 frames, while the
        // background alpha drops 0.1 each frame.
        while (m_Cell.transform.position.y <= 2f)
        {
            m_Cell.transform.position = new Vector3(m_Cell.transform.position.x, m_Cell.transform.position.y + cellUpSpeed, m_Cell.transform.position.z);
            Color color = m_BG.color;
            color = new Color(color.r, color.g, color.b, color.a - 0.1f);
            m_BG.color = color;
            yield return new WaitForEndOfFrame();
        }




        // These closing steps are the same ones EndingPopup._Close performs.
        Data_Manager.Instance.m_Continue_Count = 10;
        Data_Manager.Instance.GameOverScoreAnim();


        Data_Manager.Instance.OpenResult();
    }
    IEnumerator BGFadeIn()
    {
        float speed = 0.03f;
        // Alpha rises 0.03 per frame until it passes 1, about 34 frames starting from 0.
        while (m_BG.color.a <= 1f)
        {
            Color color = m_BG.color;
            color = new Color(color.r, color.g, color.b, color.a + speed);
            m_BG.color = color;
            yield return new WaitForEndOfFrame();
        }

    }

    /// <summary>
    /// Turns 1° per frame and ends only when the object is disabled or destroyed.
    /// </summary>
    IEnumerator ShineRotate()
    {
        while (true)
        {
            m_Shine.transform.rotation *= Quaternion.Euler(0, 0, 1f);
            yield return new WaitForEndOfFrame();
        }
    }

    void ShowEndingPopup()
    {
        Data_Manager.Instance.ShowEndingPopup();
        StartCoroutine("EndingPopupMove");
    }
    /// <summary>
    /// Drops the popup with gravity: speed starts at 0.01 and gains 0.002 per frame until y falls
    /// below −0.8. It then moves back up while losing 0.004 per frame until speed reaches 0, and
    /// falls again from 0.01 until below −0.3. If the bounce peaks under −0.3, the last loop exits
    /// at once.
    /// </summary>
    IEnumerator EndingPopupMove()
    {
        Transform endingObj = Data_Manager.Instance.m_EndingPopUp.transform;
        float speed = 0.01f;
        float gravity = 0.002f;
        while (endingObj.position.y > -0.8f)
        {
            speed += gravity;
            endingObj.position = new Vector3(endingObj.position.x, endingObj.position.y - speed, endingObj.position.z);
            yield return new WaitForEndOfFrame();
        }
        while (speed > 0)
        {
            speed -= gravity * 2;
            endingObj.position = new Vector3(endingObj.position.x, endingObj.position.y + speed, endingObj.position.z);
            yield return new WaitForEndOfFrame();
        }
        speed = 0.01f;
        while (endingObj.position.y >= -0.3f)
        {
            speed += gravity;
            endingObj.position = new Vector3(endingObj.position.x, endingObj.position.y - speed, endingObj.position.z);
            yield return new WaitForEndOfFrame();
        }

    }
}
