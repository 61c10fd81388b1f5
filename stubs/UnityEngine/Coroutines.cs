// Stand-in for the Unity engine (plain replacement written from the callers' use): coroutines. A routine runs
// to its first yield when started; the engine resumes it after Update once what it yielded is over: null (next
// frame), WaitForSeconds (scaled time), WWW or AsyncOperation (done), another Coroutine (finished); a yielded
// IEnumerator runs nested. Deactivating or destroying the owner stops its routines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps one Coroutine per started routine, holding a stack of nested enumerators and what the
    /// top one last yielded. Start runs it to its first wait, and Step resumes it at most once a
    /// frame when Ready finds that wait over.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            if (routine == null || !owner.gameObject.activeInHierarchy)
            {
                // Unity reports starting on an inactive object as an error rather than a warning.
                Debug.LogWarning(string.Format("Coroutine not started: {0} is inactive", owner.name));
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            Advance(co);
            if (!co.done)
            {
                running.Add(co);
            }
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running)
            {
                if (co.owner == (object)owner)
                {
                    co.done = true;
                }
            }
        }

        /// <summary>Resumes every routine whose wait is over.</summary>
        internal static void Step()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (!co.done && co.owner.m_Destroyed)
                {
                    co.done = true;
                }
                if (!co.done && Ready(co))
                {
                    Advance(co);
                }
            }
            running.RemoveAll(co => co.done);
        }

        private static bool Ready(Coroutine co)
        {
            if (co.steppedFrame >= Time.frameCount)
            {
                return false;
            }
            switch (co.waitFor)
            {
                case WaitForSeconds _:
                    return Time.time >= co.resumeAt;
                case WWW www:
                    return www.isDone;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine other:
                    return other.done;
                default:
                    return true;
            }
        }

        private static void Advance(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("Coroutine of {0}: {1}", co.owner.GetType().Name, e));
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = yielded;
                if (yielded is WaitForSeconds wait)
                {
                    co.resumeAt = Time.time + wait.seconds;
                }
                return;
            }
        }
    }
}
