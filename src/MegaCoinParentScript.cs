using UnityEngine;
using System;

/// <summary>
/// The big coin of the enhanced Hand of Midas skill.
/// </summary>
public class MegaCoinParentScript : MonoBehaviour
{
    public void Init(double enhancedAmount, double gold)
    {
        throw new NotImplementedException();
    }
}
