/*
 * Keeps a first-in, first-out list of deferred calls, each an Action<object> paired with the
 * argument it should get. Push wraps the pair in an Execution_Action and appends it. Pop returns
 * the oldest entry, or null when nothing is waiting, and the caller invokes Action with Parameter.
 * Clear drops all pending entries without running them.
 */
using System;
using System.Collections.Generic;

namespace Assets.Code.Managers
{
    public class Execution_Queue
    {
        private readonly Queue<Execution_Action> _actionQueue = new Queue<Execution_Action>();

        public void Push(Action<object> action, object parameter) => _actionQueue.Enqueue(new Execution_Action(action, parameter));

        public Execution_Action Pop()
        {
            if (_actionQueue != null && _actionQueue.Count > 0)
            {
                return _actionQueue.Dequeue();
            }

            return null;
        }

        public void Clear()
        {
            if (_actionQueue != null && _actionQueue.Count > 0)
            {
                _actionQueue.Clear();
            }
        }

        public class Execution_Action
        {
            public readonly Action<object> Action;
            public readonly object Parameter;

            public Execution_Action(Action<object> action, object parameter)
            {
                Action = action;
                Parameter = parameter;
            }
        }
    }
}
