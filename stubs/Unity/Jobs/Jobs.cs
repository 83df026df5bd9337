// Stand-in for Unity.Jobs: a scheduled job runs on the calling thread, at the latest when its
// handle is completed (or when ScheduleBatchedJobs starts the queued jobs). A parallel job runs
// Execute for every index, in order.
using System;
using System.Collections.Generic;

namespace Unity.Jobs
{
    public partial interface IJob
    {
        void Execute();
    }

    public partial interface IJobParallelFor
    {
        void Execute(int index);
    }

    public partial struct JobHandle
    {
        /// <summary>A scheduled job that has not run yet.</summary>
        internal sealed class Pending
        {
            public Action run;
            public JobHandle dependsOn;
            public bool done;

            public void Run()
            {
                if (done) return;
                done = true;
                dependsOn.Complete();
                run();
            }
        }

        private static readonly List<Pending> queued = new List<Pending>();

        private Pending pending;

        internal static JobHandle Schedule(Action run, JobHandle dependsOn)
        {
            var p = new Pending { run = run, dependsOn = dependsOn };
            lock (queued) queued.Add(p);
            return new JobHandle { pending = p };
        }

        /// <summary>Runs the job (and the jobs it depends on) if it has not run yet.</summary>
        public void Complete()
        {
            if (pending == null) return;
            pending.Run();
            lock (queued) queued.Remove(pending);
        }

        /// <summary>Runs every job scheduled so far.</summary>
        public static void ScheduleBatchedJobs()
        {
            Pending[] toRun;
            lock (queued)
            {
                toRun = queued.ToArray();
                queued.Clear();
            }
            foreach (var p in toRun) p.Run();
        }
    }

    public static partial class IJobExtensions
    {
        /// <summary>The job struct is copied, as Unity does; its containers are shared.</summary>
        public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn = default) where T : struct, IJob
            => JobHandle.Schedule(() => jobData.Execute(), dependsOn);
    }

    public static partial class IJobParallelForExtensions
    {
        /// <summary>The job struct is copied, as Unity does; its containers are shared.</summary>
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default)
            where T : struct, IJobParallelFor
            => JobHandle.Schedule(() =>
            {
                for (var i = 0; i < arrayLength; i++) jobData.Execute(i);
            }, dependsOn);
    }
}
