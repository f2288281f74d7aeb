// Stand-in for UnityEngine.Coroutine, YieldInstruction and WaitForSeconds: a coroutine runs to its
// first yield when started, then resumes each frame: after one frame for null, after the scaled time
// for WaitForSeconds, when a nested coroutine or IEnumerator has finished.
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

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        float waitUntil = -1;
        Coroutine waitFor;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            EngineHost.coroutines.Remove(this);
        }

        /// <summary>Runs until the next yield that has to wait.</summary>
        internal void Step()
        {
            while (!done)
            {
                if (waitUntil >= 0)
                {
                    // Frames add time in float steps: a wait of whole frames ends on its frame.
                    if (Time.time < waitUntil - 1e-4f) return;
                    waitUntil = -1;
                }
                if (waitFor != null)
                {
                    if (!waitFor.done) return;
                    waitFor = null;
                }
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) Stop();
                    continue;
                }
                var current = top.Current;
                if (current is WaitForSeconds) { waitUntil = Time.time + ((WaitForSeconds)current).seconds; return; }
                if (current is IEnumerator) { stack.Push((IEnumerator)current); continue; }
                if (current is Coroutine) { waitFor = (Coroutine)current; continue; }
                return;
            }
        }
    }
}
