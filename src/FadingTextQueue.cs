using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Floating damage numbers that rise from a world position and go; a pool of text meshes.
/// </summary>
public class FadingTextQueue : RecycleQueue<Recyclable>
{
    // Seconds a number shows, and how far it rises in that time.
    const float SHOW_TIME = 0.8f;
    const float RISE = 1.5f;

    static FadingTextQueue _instance;
    static FadingTextQueue instance
    {
        get
        {
            if (_instance == null)
                _instance = InstanceController.GetInstance(typeof(FadingTextQueue)) as FadingTextQueue;
            return _instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    public static void ShowText(double amount, Vector3 position, GHtk2dFont font)
    {
        Recyclable item = instance.GetRecycled();
        tk2dTextMesh textMesh = item.GetComponent<tk2dTextMesh>();
        textMesh.font = Singleton<LocalizationModel>.instance.GetTk2dFontData(font);
        textMesh.text = GHTool.ShowDoubleInShortString(amount);
        textMesh.Commit();
        position.z = GHConst.MONSTER_DAMAGE_TEXT_Z;
        item.transform.position = position;
        item.StartCoroutine(Rise(item));
    }

    static IEnumerator Rise(Recyclable item)
    {
        Vector3 from = item.transform.position;
        for (float t = 0; t < SHOW_TIME; t += Time.deltaTime)
        {
            item.transform.position = from + Vector3.up * (RISE * t / SHOW_TIME);
            yield return null;
        }
        item.Recycle();
    }
}
