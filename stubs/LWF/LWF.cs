// Stand-in for the LWF Flash-animation player (LWF plug-in): the .lwf files are not here, so a
// loaded movie is a plain timeline of DefaultTotalFrames frames at 30 fps. While playing, its
// playhead moves on one frame per tick of time given to Exec (LWFObject.UpdateLWF), and it is not
// bounded by totalFrames: any frame a clip names exists, so every clip reaches its end.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LWF
{
    public class Movie
    {
        float elapsed;

        public int currentFrame { get; private set; } = 1;
        public int totalFrames { get; private set; }
        public bool playing { get; private set; } = true;

        public Movie(int totalFrames) { this.totalFrames = totalFrames; }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void GotoAndPlay(int frame) { GotoFrame(frame); playing = true; }
        public void GotoAndStop(int frame) { GotoFrame(frame); playing = false; }
        void GotoFrame(int frame) { currentFrame = Math.Max(1, frame); elapsed = 0; }

        internal void Advance(float seconds, float tick)
        {
            if (!playing) return;
            elapsed += seconds;
            // The small margin lets a time of exactly n ticks (as summed in floats) reach n frames.
            int frames = (int)Math.Floor(elapsed / tick + 1e-3);
            currentFrame += frames;
            elapsed = Math.Max(0, elapsed - frames * tick);
        }
    }

    public class LWF
    {
        public const int DefaultTotalFrames = 30;
        public const float FrameRate = 30;

        public Movie rootMovie { get; } = new Movie(DefaultTotalFrames);
        public float tick { get { return 1f / FrameRate; } }

        public void Exec(float seconds) { rootMovie.Advance(seconds, tick); }
        // Scaling only changes how the movie would be drawn.
        public void FitForHeight(float stageHeight) { }
    }
}

namespace LWF.UnityRenderer
{
    // Which .lwf paths are loaded.
    public class ResourceCache
    {
        static readonly ResourceCache instance = new ResourceCache();
        readonly HashSet<string> loaded = new HashSet<string>();

        public static ResourceCache SharedInstance() { return instance; }
        internal void Add(string path) { loaded.Add(path); }
        public void UnloadLWFData(string path) { loaded.Remove(path); }
    }
}

namespace LWF.CombinedMeshRenderer
{
    // The renderer LWF puts on a child of the LWFObject; it draws the movie as one mesh.
    [RequireComponent(typeof(MeshRenderer))]
    public class CombinedMeshComponent : MonoBehaviour { }
}
