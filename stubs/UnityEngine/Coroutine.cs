// Stand-in for Unity's coroutine types: YieldInstruction, Coroutine, WaitForSeconds (scaled time)
// and WaitForEndOfFrame. A Coroutine runs its enumerator with nested enumerators on a stack;
// EngineLoop steps it each frame once what it waits for is there.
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

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { NextFrame, Seconds, EndOfFrame, Routine, Www }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait wait;
        int resumeFrame;
        double wakeTime;
        Coroutine waitRoutine;
        WWW waitWww;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            this.owner = owner;
            this.root = root;
            this.methodName = methodName;
            stack.Push(root);
        }

        internal void Stop() { done = true; }

        internal bool AwaitedEnded { get { return wait == Wait.Routine && waitRoutine.done; } }

        internal bool Ready(bool endPhase)
        {
            if (wait == Wait.EndOfFrame) return endPhase && Time.frameCount >= resumeFrame;
            if (endPhase) return false;
            switch (wait)
            {
                case Wait.Seconds: return Time.frameCount >= resumeFrame && Time.now >= wakeTime;
                case Wait.Routine: return waitRoutine.done;
                case Wait.Www: return waitWww.isDone;
                default: return Time.frameCount >= resumeFrame;
            }
        }

        // Runs the enumerator up to its next yield (entering nested enumerators at once).
        internal void Step()
        {
            while (stack.Count > 0)
            {
                if (done) return;
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex)
                {
                    EngineLoop.Fail(ex);
                    done = true;
                    return;
                }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = e.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { stack.Push(nested); continue; }
                SetWait(y);
                return;
            }
            done = true;
        }

        void SetWait(object y)
        {
            resumeFrame = Time.frameCount + 1;
            wait = Wait.NextFrame;
            if (y is WaitForSeconds)
            {
                wait = Wait.Seconds;
                wakeTime = Time.now + ((WaitForSeconds)y).seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                wait = Wait.EndOfFrame;
                if (EngineLoop.inFrame && !EngineLoop.inEndPhase) resumeFrame = Time.frameCount;
            }
            else if (y is Coroutine && !((Coroutine)y).done)
            {
                wait = Wait.Routine;
                waitRoutine = (Coroutine)y;
            }
            else if (y is WWW)
            {
                wait = Wait.Www;
                waitWww = (WWW)y;
            }
        }
    }
}
