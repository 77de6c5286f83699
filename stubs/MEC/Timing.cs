// Stand-in for More Effective Coroutines' Timing (MEC plug-in): RunCoroutine runs an
// IEnumerator<float> on one hidden runner object (made on first use, kept across scene loads).
// It steps at once up to its first yield; a yielded float is the Time.time to wait until
// (WaitForSeconds gives now + seconds), and the runner's Update steps it again once that time is
// reached. KillCoroutines stops a running coroutine given by the same enumerator object.
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        class Routine { public IEnumerator<float> e; public float until; public bool done; }

        static Timing instance;
        readonly List<Routine> routines = new List<Routine>();

        static Timing Instance
        {
            get
            {
                if (instance == null)
                {
                    var g = new GameObject("~Timing");
                    DontDestroyOnLoad(g);
                    instance = g.AddComponent<Timing>();
                }
                return instance;
            }
        }

        public static float WaitForSeconds(float seconds) { return Time.time + seconds; }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
        {
            var r = new Routine { e = coroutine };
            Instance.routines.Add(r);
            Instance.Step(r);
            return coroutine;
        }

        public static void KillCoroutines(IEnumerator<float> coroutine)
        {
            foreach (var r in Instance.routines) if (r.e == coroutine) r.done = true;
        }

        void Step(Routine r)
        {
            bool more = false;
            try { more = r.e.MoveNext(); }
            finally { if (!more) r.done = true; }
            if (more) r.until = r.e.Current;
        }

        void Update()
        {
            routines.RemoveAll(r => r.done);
            foreach (var r in routines.ToArray()) if (!r.done && Time.time >= r.until) Step(r);
            routines.RemoveAll(r => r.done);
        }
    }
}
