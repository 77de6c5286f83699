using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Announces when a quick-time event (such as the fairy) is ready to appear. Each row of the
/// QTEInfo doc is a timer that, once the game has loaded, fires again and again after a random
/// wait between its MinTime and MaxTime seconds. The fairy's listeners decide whether one comes;
/// the globin's own handler is empty, so its timer sends the globin in itself.
/// </summary>
public class QTEController : Singleton<QTEController>
{
    public Action<QTEType> OnQTEReady;

    private class QTETimer
    {
        public QTEType type;
        public float minTime;
        public float maxTime;
        public float timeLeft;
    }

    private List<QTETimer> timers = new List<QTETimer>();

    void Awake()
    {
        InfoDoc doc = InfoDocs.GetInfoDoc("QTEInfo");
        if (doc == null)
            return;
        for (int i = 0; i < doc.GetRowCount(); i++)
        {
            QTETimer timer = new QTETimer();
            if (doc.TryGetCell<QTEType>(i, "QTEType", out timer.type, false) && doc.TryGetCell<float>(i, "MinTime", out timer.minTime, false) && doc.TryGetCell<float>(i, "MaxTime", out timer.maxTime, false))
            {
                timer.timeLeft = UnityEngine.Random.Range(timer.minTime, timer.maxTime);
                timers.Add(timer);
            }
        }
    }

    void Update()
    {
        if (!GameController.isGameLoaded)
            return;
        foreach (QTETimer timer in timers)
        {
            timer.timeLeft -= Time.deltaTime;
            if (timer.timeLeft > 0)
                continue;
            timer.timeLeft = UnityEngine.Random.Range(timer.minTime, timer.maxTime);
            GHDebug.Log("QTE ready: " + timer.type, null);
            if (OnQTEReady != null)
                OnQTEReady(timer.type);
            if (timer.type == QTEType.Globin)
                Singleton<GlobinController>.instance.SpawnGlobin();
        }
    }
}
