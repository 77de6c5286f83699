using System;
using UnityEngine;

/// <summary>
/// Announces when a quick-time event (such as the fairy) is ready to appear.
/// </summary>
public class QTEController : Singleton<QTEController>
{
    public Action<QTEType> OnQTEReady;
}
