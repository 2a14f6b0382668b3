/*
 * Checks how Executor runs queued work on the engine loop. In each frame, one action with a
 * parameter and one without run, each in queue order. Pause holds the queue until Resume. Work
 * queued for a level load runs only when a scene loads, and a null action stops that run. Each
 * test goes through Run, which resets the loop and the queues before it queues anything.
 */
using System.Collections.Generic;
using Assets.Code.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class Executor_Tests
    {
        private static List<string> Run(System.Action queue, int frames)
        {
            // Resetting the loop, clearing the queues and resuming first keeps work, or a pause,
            // left over from an earlier test out of this one.
            Engine_Loop.Reset();
            Executor.Clear();
            Executor.Resume();
            // The Executor component lives on an object kept across scene loads, so it is still
            // there to run the load-time work in the last test.
            Object.DontDestroyOnLoad(new GameObject("Managers").AddComponent<Executor>());
            queue();
            var seen = new List<string>();
            for (int i = 0; i < frames; i++) Engine_Loop.Frame();
            return seen;
        }

        [Fact]
        public void Each_frame_runs_one_parameterised_and_one_parameterless_item_in_order()
        {
            var seen = new List<string>();
            Run(() =>
            {
                Executor.QueueExecution(p => seen.Add("p" + p), 1);
                Executor.QueueExecution(p => seen.Add("p" + p), 2);
                Executor.QueueExecution(() => seen.Add("e1"));
                Executor.QueueExecution(() => seen.Add("e2"));
            }, 1);
            // The first frame takes one item from each queue: p1 and then e1. The second frame
            // takes p2 and e2.
            Assert.Equal(new[] { "p1", "e1" }, seen);
            Engine_Loop.Frame();
            Assert.Equal(new[] { "p1", "e1", "p2", "e2" }, seen);
        }

        [Fact]
        public void Paused_work_waits_and_resumes_in_order()
        {
            var seen = new List<string>();
            Run(() =>
            {
                Executor.Pause();
                Executor.QueueExecution(p => seen.Add("p" + p), 1);
            }, 3);
            // Three frames pass while paused and nothing runs. After Resume, a single frame runs
            // p1.
            Assert.Empty(seen);
            Executor.Resume();
            Engine_Loop.Frame();
            Assert.Equal(new[] { "p1" }, seen);
        }

        /// <summary>
        /// Load-time work runs in full when a scene loads, parameterised before parameterless, and
        /// a null action holds back what was queued after it until the next load.
        /// </summary>
        [Fact]
        public void Level_load_work_runs_params_first_and_stops_at_a_null_action()
        {
            var seen = new List<string>();
            Run(() =>
            {
                Executor.ExecuteOnLevelLoad(() => seen.Add("e"));
                Executor.ExecuteOnLevelLoad(p => seen.Add("p" + p), 1);
                Executor.ExecuteOnLevelLoad(null, 2);
                Executor.ExecuteOnLevelLoad(p => seen.Add("p" + p), 3);
            }, 2);
            Assert.Empty(seen);
            UnityEngine.SceneManagement.SceneManager.LoadScene("next");
            // The first load runs p1 and then e, parameterised work first. It stops at the null
            // action queued with 2, so p3 waits for the second load.
            Assert.Equal(new[] { "p1", "e" }, seen);
            UnityEngine.SceneManagement.SceneManager.LoadScene("again");
            Assert.Equal(new[] { "p1", "e", "p3" }, seen);
        }
    }
}
