// Stand-in for the ExpEase easing functions: frame-rate independent exponential approach toward a target.
using UnityEngine;

public static class ExpEase
{
    /// <summary>One frame's step from `current` toward `target`; a more negative coefficient approaches faster.</summary>
    public static Vector3 Out(Vector3 current, Vector3 target, float coefficient = -6f)
    {
        return Vector3.Lerp(current, target, 1f - Mathf.Exp(coefficient * Time.deltaTime));
    }
}
