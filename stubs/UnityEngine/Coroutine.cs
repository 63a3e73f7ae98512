// Stand-in for Unity's coroutines (Unity engine): Coroutine, YieldInstruction, WaitForSeconds,
// CustomYieldInstruction. The PlayerLoop steps each running coroutine once a frame after Update.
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
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly IEnumerator root;
        internal string methodName;
        float waitUntil = -1f;
        Coroutine waitFor;
        int startedFrame;
        public bool finished { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
            startedFrame = Time.frameCount;
        }

        internal bool Is(IEnumerator e) { return root == e || stack.Contains(e); }

        internal void Stop()
        {
            finished = true;
            stack.Clear();
            owner.coroutines.Remove(this);
        }

        /// <summary>Runs the routine until its next yield that waits; called at start and once a frame.</summary>
        internal void Step()
        {
            if (finished) return;
            if (waitUntil >= 0f)
            {
                if (Time.time < waitUntil) return;
                waitUntil = -1f;
            }
            if (waitFor != null)
            {
                if (!waitFor.finished) return;
                waitFor = null;
            }
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                more = top.MoveNext();
                if (finished) return;
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                // WaitForEndOfFrame and WaitForFixedUpdate wait only until the next step, the same
                // as null; Unity resumes the first at the end of the current frame and the second
                // after the next physics step.
                if (y == null || y is WaitForEndOfFrame || y is WaitForFixedUpdate) return;
                if (y is WaitForSeconds w) { waitUntil = Time.time + w.seconds; return; }
                if (y is Coroutine c) { if (!c.finished) { waitFor = c; return; } continue; }
                if (y is CustomYieldInstruction cy) { if (cy.keepWaiting) { stack.Push(cy); return; } continue; }
                if (y is IEnumerator e) { stack.Push(e); continue; }
                return;
            }
            finished = true;
            owner.coroutines.Remove(this);
        }
    }
}
