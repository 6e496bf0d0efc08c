/*
 * Runs per-frame activity callbacks, keeping those that return Continue and dropping the rest. Two
 * lists are held by the FrameSwap: Act reads Now, copies the survivors into Next, then swaps them.
 * Add, Remove and Clear called outside Act change Now at once. Called during Act, for example from
 * inside an activity, they are queued and applied after the swap, so the list being looped over
 * never changes mid-loop. TimeoutActivityProxy wraps a callback so it only runs once its timeout
 * elapses, and restarts the timeout whenever the callback asks to continue.
 */
using System.Collections.Generic;
using System;

namespace Selvedex.ModLib
{
    // memory allocation for the listing and iteration is unavoidable due to activites being able to add/remove other activities (or themselves).
    // enumerators do not allow changing the enumeration that's being iterated on due to the risk of corruption.
    // iteration using while loop could be devised, but would introduce new complexity despite already having to have a Queue object anyway.

    public sealed class ScriptActivityGroup : IScriptActivitySite
    {
        /// <summary>
        /// Now is the live list and Next is the scratch list that Act fills; Act relies on Swap
        /// making the filled list the new Now.
        /// </summary>
        private readonly Core.FrameSwap<List<ScriptActivity>> ActivityFrame;

        /// <summary>
        /// Changes are drained first-in first-out at the end of Act, so an Add followed by a Remove
        /// of the same name in one frame ends with that activity removed.
        /// </summary>
        private readonly Queue<Action>                        QueuedActivityChanges;

        private const int Initial_List_Capacity = 25;
        private const int Initial_Queue_Capacity = 25;

        public ScriptActivityGroup()
        {
            ActivityFrame = new Core.FrameSwap<List<ScriptActivity>>(
                new List<ScriptActivity>(Initial_List_Capacity),
                new List<ScriptActivity>(Initial_List_Capacity)
                );

            QueuedActivityChanges = new Queue<Action>(Initial_Queue_Capacity);
        }

        public IReadOnlyList<ScriptActivity> List => ActivityFrame.Now;
        public int Count => ActivityFrame.Now.Count;

        public bool TryGet(int index, out ScriptActivity found)
        {
            var activities = ActivityFrame.Now;

            if (index >= 0 && index < activities.Count)
            {
                found = activities[index];
                return true;
            }

            found = null;
            return false;
        }

        /// <summary>
        /// Add never checks names, so several activities can share one; this returns the first, and
        /// Remove(name) removes only that one.
        /// </summary>
        public bool TryGet(string name, out ScriptActivity found, out int index)
        {
            var current = ActivityFrame.Now;

            for (int i = 0; i < current.Count; i++)
            {
                var activity = current[i];
                if(activity.Name == name)
                {
                    found = activity;
                    index = i;
                    return true;
                }
            }

            found = null;
            index = -1;
            return false;
        }

        public bool TryGet(ScriptActivityFunc func, out ScriptActivity found, out int index)
        {
            var current = ActivityFrame.Now;

            for (int i = 0; i < current.Count; i++)
            {
                var activity = current[i];
                // Delegates are compared by equality, so an activity added with a timeout is not
                // found by its original func, because the stored delegate is the proxy's.
                if (activity.Func == func)
                {
                    found = activity;
                    index = i;
                    return true;
                }
            }

            found = null;
            index = -1;
            return false;
        }

        public ScriptActivity this[int index] => TryGet(index, out var found) ? found : null;
        public ScriptActivity this[string name] => TryGet(name, out var found, out _) ? found : null;
        public ScriptActivity this[ScriptActivityFunc func] => TryGet(func, out var found, out _) ? found : null;

        public bool Has(string name) => TryGet(name, out _, out _);
        public bool Has(ScriptActivityFunc func) => TryGet(func, out _, out _);

        /// <summary>
        /// The activity is returned at once, but when this is called during Act it is not in List
        /// until Act finishes, and it first runs on the next Act.
        /// </summary>
        public ScriptActivity Add(ScriptActivityFunc func)
        {
            var activity = new ScriptActivity(func);

            QueueActivityListChange(
                () => ActivityFrame.Now.Add(activity)
                );

            return activity;
        }
        public ScriptActivity Add(string name, ScriptActivityFunc func)
        {
            var activity = new ScriptActivity(name, func);

            QueueActivityListChange(
                () => ActivityFrame.Now.Add(activity)
                );

            return activity;
        }

        /// <summary>
        /// A timeout of 1.5 gives the name "Timeout(1.5)". Formatting with the invariant culture
        /// keeps the name the same under any locale.
        /// </summary>
        public ScriptActivity Add(float timeout, ScriptActivityFunc func)
        {
            var proxy = new TimeoutActivityProxy(timeout, func);

            return Add(
                $@"Timeout({timeout.ToString(DataCultures.Invariant)})",
                proxy.ActivityProxy
                );
        }
        public ScriptActivity Add(string name, float timeout, ScriptActivityFunc func)
        {
            var proxy = new TimeoutActivityProxy(timeout, func);

            return Add(
                $@"Timeout-{name}-({timeout.ToString(DataCultures.Invariant)})",
                proxy.ActivityProxy
                );
        }

        /// <summary>
        /// The wrapper always returns Done, so the action runs on exactly one Act. Its delegate is
        /// not the action, so Remove(action) cannot find it.
        /// </summary>
        public ScriptActivity DoOnce(ScriptActivityAction action)
        {
            return Add(
                delegate (float frame, IScriptActivitySite site)
                {
                    action(frame, site);
                    return ScriptActivityStatus.Done;
                }
                );
        }
        public ScriptActivity DoOnce(float timeout, ScriptActivityAction action)
        {
            return Add(
                timeout,
                delegate (float frame, IScriptActivitySite site)
                {
                    action(frame, site);
                    return ScriptActivityStatus.Done;
                }
                );
        }

        public void Remove(ScriptActivityFunc func)
        {
            // The index is looked up when the work runs, not when Remove is called, so it matches
            // the list after the swap and after any earlier queued Adds.
            void DoWork()
            {
                //will not be remapped if it does not exist
                if (TryGet(func, out _, out int index))
                {
                    ActivityFrame.Now.RemoveAt(index);
                }
            }

            QueueActivityListChange( DoWork );
        }
        public void Remove(string name)
        {
            void DoWork()
            {
                //will not be remapped if it does not exist
                if (TryGet(name, out _, out int index))
                {
                    ActivityFrame.Now.RemoveAt(index);
                }
            }

            QueueActivityListChange(DoWork);
        }

        public void Clear()
        {
            // When queued during Act, this also discards the activities that just survived the
            // frame, while Adds queued after it still apply.
            void DoWork()
            {
                ActivityFrame.Now.Clear();
            }

            QueueActivityListChange(DoWork);
        }

        /// <summary>
        /// True only while Act runs its loop and drains the queue. A change queued by a queued
        /// change is therefore enqueued again and drained by the same loop.
        /// </summary>
        private bool IsActing = false;

        private void QueueActivityListChange(Action action)
        {
            if (IsActing)
            {
                QueuedActivityChanges.Enqueue(action);
                return;
            }

            action();
        }

        public void Act(float frameTime)
        {
            var activities = ActivityFrame.Now;
            // An empty list returns before IsActing is set, so nothing can be queued and no swap
            // takes place.
            if (activities.Count == 0)
            {
                return;
            }

            IsActing = true;

            var nextList = ActivityFrame.Next;
            nextList.Clear();

            int listCount = activities.Count;

            for (int i = 0; i < listCount; i++)
            {
                var activity = activities[i];

                // Any status other than Continue drops the activity.
                if (activity.Func(frameTime, this) == ScriptActivityStatus.Continue)
                    nextList.Add(activity);
            }

            ActivityFrame.Swap();
            // After the swap, the old list is cleared so the activities it held, including the
            // finished ones, are no longer referenced.
            ActivityFrame.Next.Clear();

            //apply changes queued while acting
            while (QueuedActivityChanges.Count > 0)
            {
                // Changes run after the swap, so they edit the list that the next Act will read.
                var changeAction = QueuedActivityChanges.Dequeue();
                changeAction();
            }

            IsActing = false;
        }
    }

    public sealed class TimeoutActivityProxy
    {
        private readonly Core.LocalTimeout timeout;
        private readonly ScriptActivityFunc activityFunc;
        public TimeoutActivityProxy(float delay, ScriptActivityFunc func)
        {
            timeout = new Core.LocalTimeout(delay);
            activityFunc = func;
        }

        internal ScriptActivityStatus ActivityProxy(float frameTime, IScriptActivitySite site)
        {
            // The wrapped func is not called until the timeout elapses. After that, returning
            // Continue resets the timeout, so the func runs again only after another full delay;
            // any other status ends the activity.
            if (!timeout.CheckForElapse(frameTime))
            {
                return ScriptActivityStatus.Continue;
            }

            var status = activityFunc(frameTime, site);
            if (status == ScriptActivityStatus.Continue)
            {
                timeout.Reset();
            }

            return status;
        }
    }//timeout function wrapper done
}//end namespace
