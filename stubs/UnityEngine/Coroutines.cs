// Stand-in for UnityEngine's coroutine types and scheduler (Unity engine): YieldInstruction, Coroutine,
// WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation; MonoBehaviour.Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return done; } }
        /// <summary>
        /// Progress here is only 0 or 1 and jumps when the operation finishes, whereas Unity
        /// reports intermediate values while an operation is still loading.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal int waitFrame;
        internal double waitUntil;
        internal object waitOn;
    }

    public static partial class Engine
    {
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Warn("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner && which(c)) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        // Runs the coroutine until its next yield and records what it waits for.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; break; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); c.done = true; break; }
                if (c.done) break;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitOn = y is Coroutine || y is AsyncOperation ? y : null;
                c.endOfFrame = y is WaitForEndOfFrame;
                c.waitFrame = c.endOfFrame && inFrame && !inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                c.waitUntil = y is WaitForSeconds w ? Time.timeD + w.seconds : 0;
                return;
            }
            coroutines.Remove(c);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in new List<Coroutine>(coroutines))
            {
                if (c.done || c.endOfFrame != endOfFrame || Time.frameCount < c.waitFrame || Time.timeD < c.waitUntil - 1e-6) continue;
                if (c.waitOn is Coroutine k && !k.done || c.waitOn is AsyncOperation a && !a.done) continue;
                Advance(c);
            }
        }

        // ---- Invoke / InvokeRepeating ----
        class Invocation { public MonoBehaviour owner; public string name; public double at; public float rate; public int frame; }
        static readonly List<Invocation> invokes = new List<Invocation>();

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            if (FindMethod(owner.GetType(), name, 0) == null) { Warn("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new Invocation { owner = owner, name = name, at = Time.timeD + Math.Max(0f, time), rate = rate, frame = Time.frameCount });
        }
        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
        }

        static void RunInvokes()
        {
            foreach (var i in new List<Invocation>(invokes))
            {
                if (!invokes.Contains(i) || Time.frameCount <= i.frame || Time.timeD < i.at - 1e-6) continue;
                if (Object.Dead(i.owner)) { invokes.Remove(i); continue; }
                if (i.rate > 0f) i.at += i.rate; else invokes.Remove(i);
                Send(i.owner, i.name, null);
            }
        }
    }
}
