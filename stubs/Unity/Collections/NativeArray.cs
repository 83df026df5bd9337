// Stand-in for Unity.Collections' native containers: NativeArray and NativeList over managed
// storage. They are structs that share their storage when copied, as the real ones do, so a job
// copy writes into the caller's container.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4,
    }

    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1,
    }

    /// <summary>Marks a job's container as only read by the job.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed partial class ReadOnlyAttribute : Attribute
    {
    }

    public partial struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private T[] buffer;

        /// <summary>Managed memory is always cleared, so both options give zeros.</summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            if (allocator <= Allocator.None) throw new ArgumentException("Allocator must be Temp, TempJob or Persistent", nameof(allocator));
            buffer = new T[length];
        }

        public int Length => Storage.Length;

        public T this[int index]
        {
            get => Storage[index];
            set => Storage[index] = value;
        }

        /// <summary>Frees the storage; using the array afterwards throws.</summary>
        public void Dispose()
        {
            if (buffer == null) throw new ObjectDisposedException("The NativeArray has been deallocated.");
            buffer = null;
        }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Storage).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private T[] Storage => buffer ?? throw new ObjectDisposedException("The NativeArray has been deallocated.");
    }

    public partial struct NativeList<T> : IDisposable, IEnumerable<T> where T : unmanaged
    {
        /// <summary>Shared by every copy of this list.</summary>
        private sealed class Store
        {
            public List<T> items = new List<T>();
        }

        private Store store;

        public NativeList(Allocator allocator)
        {
            if (allocator <= Allocator.None) throw new ArgumentException("Allocator must be Temp, TempJob or Persistent", nameof(allocator));
            store = new Store();
        }

        public void Add(in T value) => Items.Add(value);

        public void Clear() => Items.Clear();

        /// <summary>Frees the storage for every copy; using the list afterwards throws.</summary>
        public void Dispose()
        {
            if (store == null || store.items == null) throw new ObjectDisposedException("The NativeList has been deallocated.");
            store.items = null;
        }

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private List<T> Items => store?.items ?? throw new ObjectDisposedException("The NativeList has been deallocated.");
    }
}
