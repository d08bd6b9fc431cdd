/*
 * Sets the camera's orthographic size once in Awake to 3.279375 divided by the aspect ratio, but
 * never below 5.83.
 */
using UnityEngine;

public class CameraFix : MonoBehaviour
{
    public Camera cam;
    private float camOrthographicSize;
    public float cameraZoomScale;

    private void Awake()
    {
        float _targetOrthographicSize = 3.279375F;
        float _newOrthographicSize = _targetOrthographicSize / cam.aspect;
        // For example, aspect 0.5 gives 6.55875, which is kept, while aspect 1 gives 3.279375,
        // which is raised to 5.83.
        float _finalOrthographicSize = Mathf.Max(5.83F, _newOrthographicSize);
        
        cam.orthographicSize = _finalOrthographicSize;
        camOrthographicSize = _finalOrthographicSize;
    }
}
