/*
 * Lets a list be walked while callbacks change it: when locked, Add and Remove only queue their
 * changes and IsValid hides queued removals, then Unlock applies removals before additions.
 * Process wraps one walk in Lock and Unlock, and both throw when called in the wrong state, so one
 * list cannot be locked twice at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRIVE.Metagame.Core
{
    public class ListenerList<T>
    {
        private readonly List<T> list = new List<T>();
        private bool locked;

        public int Count => list.Count;

        public T[] ToArray()
        {
            return list.ToArray();
        }

        /// <summary>
        /// These queues belong to this list, so changes made while it is locked are applied only by
        /// its own Unlock.
        /// </summary>
        private readonly List<T> RemovedListeners = new List<T>();
        private readonly List<T> AddedListeners = new List<T>();

        public void Add(T l)
        {
            if (locked)
            {
                AddedListeners.Add(l);
                return;
            }

            list.Add(l);
        }

        public void Remove(Predicate<T> pred)
        {
            if (locked)
            {
                // Items added during this lock are dropped straight from the queue; items already
                // listed are queued and still count in Count until Unlock.
                AddedListeners.RemoveAll(pred);
                RemovedListeners.AddRange(list.FindAll(pred));
                return;
            }

            list.RemoveAll(pred);
        }

        public bool IsValid(T l)
        {
            // Example: with A and B listed, A's callback removes B, so IsValid(B) is false and the
            // walk skips B.
            if (locked && RemovedListeners.Contains(l))
            {
                return false;
            }

            return true;
        }

        public void Lock()
        {
            if (!locked)
            {
                locked = true;
                return;
            }

            throw new Exception("Cannot lock list while locked");
        }

        public void Unlock()
        {
            if (locked)
            {
                locked = false;
                foreach (var rl in RemovedListeners)
                {
                    // Removes one matching item per queued entry; a locked Remove queues every
                    // match, so duplicates all go.
                    list.Remove(rl);
                }

                foreach (var al in AddedListeners)
                {
                    list.Add(al);
                }

                RemovedListeners.Clear();
                AddedListeners.Clear();
                return;
            }


            throw new Exception("Cannot unlock list while unlocked");
        }

        public void Process(Action<T> cb)
        {
            // If cb throws, Unlock still runs, so the list does not stay locked.
            Lock();
            try
            {
                // Where is lazy, so IsValid is checked as each item is reached, after earlier
                // callbacks ran, and the list itself stays unchanged during the walk.
                foreach (var l in list.Where(IsValid))
                {
                    cb(l);
                }
            }
            finally
            {
                Unlock();
            }
        }

        public void Clear()
        {
            if (locked)
            {
                // Items queued by Add during this lock are kept and appended by Unlock.
                RemovedListeners.AddRange(list);
                return;
            }

            list.Clear();
        }

        public T Get(int idx)
        {
            return list[idx];
        }
    }
}
