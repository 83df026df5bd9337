// Stand-in for Unity's UnityEngine.Pool object pool: a real pool. Get reuses a released object or
// makes a new one; Release keeps up to maxSize objects and destroys the rest.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public partial interface IObjectPool<T> where T : class
    {
        /// <summary>
        /// Only Get and Release are declared in this stub, while Unity's IObjectPool also has
        /// CountInactive, Clear and a Get that hands out a PooledObject.
        /// </summary>
        T Get();
        void Release(T element);
    }

    public partial class ObjectPool<T> : IObjectPool<T> where T : class
    {
        private readonly Stack<T> inactive;
        private readonly Func<T> createFunc;
        private readonly Action<T> actionOnGet;
        private readonly Action<T> actionOnRelease;
        private readonly Action<T> actionOnDestroy;
        private readonly bool collectionCheck;
        private readonly int maxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
            Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            if (createFunc == null) throw new ArgumentNullException(nameof(createFunc));
            if (maxSize <= 0) throw new ArgumentException("Max Size must be greater than 0", nameof(maxSize));
            inactive = new Stack<T>(defaultCapacity);
            this.createFunc = createFunc;
            this.actionOnGet = actionOnGet;
            this.actionOnRelease = actionOnRelease;
            this.actionOnDestroy = actionOnDestroy;
            this.collectionCheck = collectionCheck;
            this.maxSize = maxSize;
        }

        public T Get()
        {
            var element = inactive.Count == 0 ? createFunc() : inactive.Pop();
            actionOnGet?.Invoke(element);
            return element;
        }

        /// <summary>With collectionCheck, releasing an object that is already in the pool throws.</summary>
        public void Release(T element)
        {
            if (collectionCheck && inactive.Contains(element))
            {
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            }
            actionOnRelease?.Invoke(element);
            if (inactive.Count < maxSize) inactive.Push(element);
            else actionOnDestroy?.Invoke(element);
        }
    }
}
