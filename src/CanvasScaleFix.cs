/*
 * Resizes the canvas rect in Start to 720 wide, with the height scaled by the camera's
 * orthographic size.
 */
using UnityEngine;

public class CanvasScaleFix : MonoBehaviour
{
    public Canvas canvas;
    public RectTransform canvasTransTo;
    public Camera cam;

    private void Start()
    {
        // A size of 5.83 gives a height of 1280, and a size of 6.55875 gives 1440.
        canvasTransTo.sizeDelta = new Vector2(720, 1280 * (cam.orthographicSize / 5.83f));
    }
}
