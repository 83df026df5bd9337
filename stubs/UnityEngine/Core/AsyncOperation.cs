// Stand-in for Unity's UnityEngine.AsyncOperation: done on a later frame of the frame loop.
using System;

namespace UnityEngine
{
    public partial class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;

        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : 0f;
        public int priority { get; set; }

        /// <summary>Runs at once when the operation is already done.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else completedHandlers += value;
            }
            remove => completedHandlers -= value;
        }

        /// <summary>For the stand-ins that finish an operation.</summary>
        public void Complete()
        {
            if (isDone) return;
            isDone = true;
            var handlers = completedHandlers;
            completedHandlers = null;
            handlers?.Invoke(this);
        }
    }
}
