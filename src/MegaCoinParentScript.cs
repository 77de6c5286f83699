using UnityEngine;
using System;

/// <summary>
/// The big coin of the enhanced Hand of Midas skill: it bursts into coins carrying its gold to the
/// coin counter, then goes.
/// </summary>
public class MegaCoinParentScript : MonoBehaviour
{
    // Coins the big coin bursts into.
    const int COIN_COUNT = 20;

    public void Init(double enhancedAmount, double gold)
    {
        CoinsQueue.FlyInGame(gold, transform.position, COIN_COUNT);
        Destroy(gameObject);
    }
}
