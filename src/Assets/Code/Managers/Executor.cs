/*
 * Runs work on Unity's main thread that may be queued from other threads. QueueExecution adds
 * delegates, with or without a parameter, to two static queues that are guarded by locks on the
 * queues themselves. Each Update takes at most one entry from each queue, the parameterised one
 * first. A second pair of queues, filled by ExecuteOnLevelLoad, is drained completely when a level
 * finishes loading. Pause and Resume toggle a shared static flag that makes Update skip, so
 * entries pile up until Resume; the level-load drain ignores that flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Managers
{
    [DisallowMultipleComponent]
    public class Executor : MonoBehaviour
    {
        /// <summary>
        /// QueueExecution, Clear and ExecuteParams all lock this object before touching it, so
        /// producer threads and the main thread take turns on it.
        /// </summary>
        public static readonly Execution_Queue ExecutionQueueParam = new Execution_Queue();
        public static readonly Queue<Action> ExecutionQueueEmpty = new Queue<Action>();

        /// <summary>
        /// Unlike the per-frame queues, the level-load queues are read and written without any
        /// lock.
        /// </summary>
        private static readonly Execution_Queue LoadLevelQueueParam = new Execution_Queue();
        private static readonly Queue<Action> LoadLevelQueueEmpty = new Queue<Action>();

        private static bool _isPaused;

        /// <summary>
        /// Queues an execution to be run in the main thread with a parameter.
        /// </summary>
        /// <param name="action">Function to run.</param>
        /// <param name="parameter">Parameter for function to run. Add null if none is necessary</param>
        public static void QueueExecution(Action<object> action, object parameter)
        {
            lock (ExecutionQueueParam)
            {
                ExecutionQueueParam.Push(action, parameter);
            }
        }

        /// <summary>
        /// Queues an execution to be run in the main thread without parameters.
        /// </summary>
        /// <param name="action">Function.</param>
        public static void QueueExecution(Action action)
        {
            lock (ExecutionQueueEmpty)
            {
                ExecutionQueueEmpty.Enqueue(action);
            }
        }

        public static void ExecuteOnLevelLoad(Action<object> action, object parameter)
        {
            LoadLevelQueueParam.Push(action, parameter);
        }

        public static void ExecuteOnLevelLoad(Action action)
        {
            LoadLevelQueueEmpty.Enqueue(action);
        }

        /// <summary>
        /// Unity calls this after a scene has loaded. Parameterised entries run before
        /// parameterless ones, and both level-load queues are emptied in full rather than one entry
        /// per frame.
        /// </summary>
        private void OnLevelWasLoaded(int level)
        {
            ExecuteAllParams();
            ExecuteAllEmpty();
        }

        private static void ExecuteAllEmpty()
        {
            while (LoadLevelQueueEmpty.Count > 0)
            {
                var action = LoadLevelQueueEmpty.Dequeue();
                action?.Invoke();
            }
        }

        /// <summary>
        /// Draining stops at the first pop that returns null or an entry whose Action is null.
        /// </summary>
        private static void ExecuteAllParams()
        {
            var execution = LoadLevelQueueParam.Pop();
            while (execution != null && execution.Action != null)
            {
                execution.Action(execution.Parameter);
                execution = LoadLevelQueueParam.Pop();
            }
        }

        /// <summary>
        /// Only one entry per queue runs each frame, so ten queued parameterless actions take ten
        /// frames. While paused, nothing from these queues runs.
        /// </summary>
        private void Update()
        {
            if (_isPaused)
            {
                return;
            }
            ExecuteParams();
            ExecuteEmpty();
        }


        /// <summary>
        /// Only the per-frame queues are emptied; work registered through ExecuteOnLevelLoad is
        /// kept.
        /// </summary>
        public static void Clear()
        {
            lock (ExecutionQueueParam)
            {
                ExecutionQueueParam.Clear();
            }
            lock (ExecutionQueueEmpty)
            {
                ExecutionQueueEmpty.Clear();
            }
        }

        /// <summary>
        /// Executes the next queued function.
        /// </summary>
        private void ExecuteParams()
        {
            // The entry is popped under the lock but invoked after the lock is released, so other
            // threads can keep queueing while the action runs.
            Execution_Queue.Execution_Action queue;
            lock (ExecutionQueueParam)
            {
                queue = ExecutionQueueParam.Pop();
            }

            if (queue != null)
            {
                if (queue.Action != null)
                {
                    queue.Action(queue.Parameter);
                }
            }
        }

        private void ExecuteEmpty()
        {
            Action action = null;
            lock (ExecutionQueueEmpty)
            {
                if (ExecutionQueueEmpty.Count > 0)
                {
                    action = ExecutionQueueEmpty.Dequeue();
                }
            }
            action?.Invoke();
        }
        /// <summary>
        /// Only Update honours this flag; the level-load drain still runs while paused.
        /// </summary>
        public static void Pause()
        {
            _isPaused = true;
        }

        public static void Resume()
        {
            _isPaused = false;
        }
    }
}
