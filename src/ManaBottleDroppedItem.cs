using UnityEngine;
using System.Collections;

/// <summary>
/// A mana potion flying from where it dropped to its menu tab, where it is gone.
/// </summary>
public class ManaBottleDroppedItem : MonoBehaviour
{
    // Seconds the flight takes.
    const float FLY_TIME = 0.6f;

    public void Fly(Vector3 startPosition, Vector3 endPosition)
    {
        StartCoroutine(FlyTo(startPosition, endPosition));
    }

    IEnumerator FlyTo(Vector3 startPosition, Vector3 endPosition)
    {
        for (float t = 0; t < FLY_TIME; t += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(startPosition, endPosition, t / FLY_TIME);
            yield return null;
        }
        Destroy(gameObject);
    }
}
