using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The main scene camera.
/// </summary>
[RequireComponent(typeof(Camera))]
public class MainCamera : Singleton<MainCamera>
{
    private Camera mainCamera;
    private Vector3 restPosition;
    private bool shaking;

    public Camera camera
    {
        get
        {
            if (mainCamera == null)
                mainCamera = GetComponent<Camera>();
            return mainCamera;
        }
    }

    /// <summary>
    /// Jolts the camera up to magnitude world units about its place for duration seconds (the jolts
    /// dying away with decay), then puts it back. A new shake replaces one still running.
    /// </summary>
    public void ShakeCamera(float duration, float magnitude, bool decay)
    {
        StopAllCoroutines();
        if (!shaking)
            restPosition = transform.position;
        StartCoroutine(Shake(duration, magnitude, decay));
    }

    IEnumerator Shake(float duration, float magnitude, bool decay)
    {
        shaking = true;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float size = decay ? magnitude * (1 - t / duration) : magnitude;
            transform.position = restPosition + new Vector3(UnityEngine.Random.Range(-size, size), UnityEngine.Random.Range(-size, size), 0);
            yield return null;
        }
        transform.position = restPosition;
        shaking = false;
    }
}
