// Stand-in for Unity's coroutine types: YieldInstruction, WaitForSeconds, WaitForEndOfFrame, Coroutine, AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation() { }
        /// <summary>
        /// Done from the start in this stub, so a coroutine that yields it resumes on the next
        /// frame; in Unity it turns true only when the operation has finished.
        /// </summary>
        public bool isDone { get; internal set; } = true;
    }

    // A running coroutine: stepped by the player loop, waiting on what it last yielded.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done, endOfFrame;
        internal float resumeAt;
        internal int steppedFrame = -1;
        internal Func<bool> until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.routine = routine; this.methodName = methodName;
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            Engine.coroutines.Remove(this);
        }

        internal bool Ready(bool atEndOfFrame) =>
            !done && steppedFrame != Time.frameCount && endOfFrame == atEndOfFrame && Time.time + 1e-4f >= resumeAt && (until == null || until());

        internal void Step()
        {
            steppedFrame = Engine.inFrame ? Time.frameCount : Time.frameCount - 1;
            endOfFrame = false; resumeAt = 0f; until = null;
            try
            {
                if (!routine.MoveNext()) { Stop(); return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Stop();
                return;
            }
            switch (routine.Current)
            {
                case WaitForSeconds w: resumeAt = Time.time + w.seconds; break;
                case WaitForEndOfFrame _: endOfFrame = true; break;
                case Coroutine c: until = () => c.done; break;
                case IEnumerator e:
                    Coroutine nested = owner.StartCoroutine(e);
                    until = () => nested == null || nested.done;
                    break;
                case WWW www: until = () => www.isDone; break;
                case AsyncOperation a: until = () => a.isDone; break;
            }
        }
    }
}
