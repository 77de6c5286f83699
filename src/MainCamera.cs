using System;
using UnityEngine;

/// <summary>
/// The main scene camera.
/// </summary>
[RequireComponent(typeof(Camera))]
public class MainCamera : Singleton<MainCamera>
{
    private Camera mainCamera;

    public Camera camera
    {
        get
        {
            if (mainCamera == null)
                mainCamera = GetComponent<Camera>();
            return mainCamera;
        }
    }

    public void ShakeCamera(float duration, float magnitude, bool flag)
    {
        throw new NotImplementedException();
    }
}
