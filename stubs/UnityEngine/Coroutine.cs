// Stand-in for the engine's coroutines: an iterator run a step at a time by the player loop, waiting on
// null (next frame), WaitForSeconds (scaled time), WaitForEndOfFrame, another coroutine, a nested iterator or a download.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly string methodName;
        internal bool done;
        internal bool atEndOfFrame;
        Func<bool> ready;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine)
        {
            return stack.Contains(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready
        {
            get { return !done && !atEndOfFrame && ready(); }
        }

        /// <summary>Runs the iterator up to its next yield and decides what it waits for.</summary>
        internal void Step()
        {
            atEndOfFrame = false;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                int frame = Time.frameCount;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    float until = Time.time + wait.seconds;
                    ready = () => Time.frameCount > frame && Time.time >= until - 1e-5f;
                }
                else if (current is WaitForEndOfFrame)
                {
                    atEndOfFrame = true;
                    ready = () => true;
                }
                else if (current is Coroutine other)
                {
                    ready = () => other.done;
                }
                else if (current is WWW www)
                {
                    ready = () => www.isDone && Time.frameCount > frame;
                }
                else
                {
                    ready = () => Time.frameCount > frame;
                }
                return;
            }
        }
    }
}
