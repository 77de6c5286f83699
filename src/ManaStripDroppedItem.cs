using UnityEngine;
using System.Collections;

/// <summary>
/// A strip of mana flying to the mana bar, carrying its share of the mana: the mana is the
/// player's when it lands, and the bar flashes.
/// </summary>
public class ManaStripDroppedItem : MonoBehaviour
{
    // Seconds the flight takes.
    const float FLY_TIME = 0.6f;

    float amount;

    public void Init(float amount)
    {
        this.amount = amount;
    }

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
        Singleton<PlayerModel>.instance.AddMana(amount);
        Singleton<StatsDisplayScript>.instance.FlashManaBar();
        Destroy(gameObject);
    }
}
