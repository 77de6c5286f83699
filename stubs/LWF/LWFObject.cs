// Stand-in for LWF's LWFObject component (LWF plug-in): Load makes a plain movie (see LWF.cs;
// the data and texture loaders are not called, the data being absent) and its renderer child,
// then calls the load callbacks; OnDestroy calls the destroy callbacks. Update gives the movie
// the frame's time.
using System;
using System.Collections.Generic;
using UnityEngine;
using LWF.CombinedMeshRenderer;
using LWF.UnityRenderer;

public class LWFObject : MonoBehaviour
{
    public bool callUpdate = true;
    public LWF.LWF lwf { get; set; }
    public List<Action<LWFObject>> lwfLoadCallbacks { get; set; } = new List<Action<LWFObject>>();
    public List<Action<LWFObject>> lwfDestroyCallbacks { get; set; } = new List<Action<LWFObject>>();
    Action<LWF.LWF> lwfDestroyCallback;

    public void Load(string path, string texturePrefix, string fontPrefix, float zOffset, float zRate, int renderQueueOffset,
        Camera renderCamera, Camera inputCamera, bool autoUpdate, bool useAdditionalColor,
        Action<LWF.LWF> lwfLoadCallback, Action<LWF.LWF> lwfDestroyCallback, object handler,
        Func<string, byte[]> lwfDataLoader, Func<string, Texture2D> textureLoader, Action<Texture2D> textureUnloader, string shaderName)
    {
        lwf = new LWF.LWF();
        callUpdate = autoUpdate;
        ResourceCache.SharedInstance().Add(path);
        if (GetComponentInChildren<CombinedMeshComponent>(true) == null)
        {
            var child = new GameObject("LWF");
            child.transform.SetParent(transform, false);
            child.AddComponent<CombinedMeshComponent>();
        }
        this.lwfDestroyCallback = lwfDestroyCallback;
        if (lwfLoadCallback != null) lwfLoadCallback(lwf);
        foreach (var callback in lwfLoadCallbacks.ToArray()) callback(this);
    }

    void OnDestroy()
    {
        if (lwf == null) return;
        if (lwfDestroyCallback != null) lwfDestroyCallback(lwf);
        foreach (var callback in lwfDestroyCallbacks.ToArray()) callback(this);
        lwf = null;
    }

    // The stand-in's renderer already is the combined-mesh one.
    public void UseCombinedMeshRenderer() { }

    public void UpdateLWF(float tick = 0) { if (lwf != null) lwf.Exec(tick); }

    public virtual void Update() { if (callUpdate && lwf != null) UpdateLWF(Time.deltaTime); }

    public virtual void Pause() { if (lwf != null) lwf.rootMovie.Stop(); }
}
