// Stand-in for UnityEngine: coroutines and the yield instructions, stepped by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1;
                return false;
            }
        }
        public override void Reset() => until = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    internal static class Coroutines
    {
        sealed class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Source;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public Coroutine Handle = new Coroutine();
            public float ResumeAt;
            public bool EndOfFrame;
            public object WaitFor;
            public int LastFrame;
        }

        static readonly List<Routine> routines = new List<Routine>();

        internal static void Clear() => routines.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject != null && !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var r = new Routine { Owner = owner, Source = routine, LastFrame = Time.frameCount };
            r.Stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.Handle;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine handle) => Finish(routines.Where(r => r.Owner == owner && r.Handle == handle));
        internal static void Stop(MonoBehaviour owner, IEnumerator source) => Finish(routines.Where(r => r.Owner == owner && (r.Source == source || r.Stack.Contains(source))));
        /// <summary>
        /// Stopping by name here matches any routine of the owner whose iterator type name contains
        /// "&lt;name&gt;", so it also stops routines started from an IEnumerator; Unity's string
        /// overload stops only routines that were started with the string overload.
        /// </summary>
        internal static void StopByName(MonoBehaviour owner, string name) => Finish(routines.Where(r => r.Owner == owner && r.Source.GetType().Name.Contains("<" + name + ">")));
        internal static void StopAll(MonoBehaviour owner) => Finish(routines.Where(r => r.Owner == owner));

        static void Finish(IEnumerable<Routine> list)
        {
            foreach (var r in list.ToList())
            {
                r.Handle.done = true;
                routines.Remove(r);
            }
        }

        internal static void StepAll(bool endOfFrame)
        {
            foreach (var r in routines.ToList())
            {
                if (r.Handle.done) continue;
                if (ReferenceEquals(r.Owner, null) || r.Owner == null || !r.Owner.gameObject.activeInHierarchy) { Finish(new[] { r }); continue; }
                if (r.EndOfFrame != endOfFrame) continue;
                if (!endOfFrame && r.LastFrame == Time.frameCount) continue;
                if (r.ResumeAt > Time.time) continue;
                if (r.WaitFor is Coroutine c && !c.done) continue;
                if (r.WaitFor is AsyncOperation op && !op.isDone) continue;
                r.LastFrame = Time.frameCount;
                Step(r);
            }
        }

        static void Step(Routine r)
        {
            r.EndOfFrame = false;
            r.ResumeAt = 0;
            r.WaitFor = null;
            while (true)
            {
                var top = r.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(new[] { r });
                    return;
                }
                if (!moved)
                {
                    r.Stack.Pop();
                    if (r.Stack.Count == 0) { Finish(new[] { r }); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: r.ResumeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: r.EndOfFrame = true; return;
                    case Coroutine c: if (c.done) continue; r.WaitFor = c; return;
                    case AsyncOperation op: if (op.isDone) continue; r.WaitFor = op; return;
                    case IEnumerator nested: r.Stack.Push(nested); continue;
                    // WaitForFixedUpdate has no case of its own, so it lands here like yield null
                    // and the routine resumes in the next frame's update-phase step, not right
                    // after FixedUpdate as in Unity.
                    default: return;
                }
            }
        }
    }
}
