using UnityEngine;

/// <summary>
/// Particle trail circling a HUD button while it is rotating.
/// </summary>
public class ButtonTrailPS : MonoBehaviour
{
    public ParticleSystem trailPS;
    public float rotationSpeed; // degrees per second, set on the prefab
    bool isRotating;

    void Update()
    {
        if (isRotating)
            transform.localEulerAngles += new Vector3(0, 0, rotationSpeed * Time.deltaTime);
    }

    public void SetTrailIsRotating(bool rotating)
    {
        isRotating = rotating;
        if (rotating)
            trailPS.Play();
        else
            trailPS.Stop();
    }
}
