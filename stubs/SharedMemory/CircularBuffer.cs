// Stand-in for the SharedMemory library's CircularBuffer (no registry serves the library): only
// the members 017's SharedMemoryIPCChannel calls.
using System;
using System.Collections.Concurrent;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace SharedMemory
{
    /// <summary>
    /// A circular buffer of nodeCount nodes of nodeBufferSize bytes each, shared under a name: the
    /// creator (name, nodeCount, nodeBufferSize) makes it, an opener (name) finds it by that name in
    /// this process or, where the system has named maps, in another one. One writer and one reader:
    /// Write fills the next free node and Read empties the oldest one, each waiting up to a timeout
    /// in milliseconds (int.MaxValue or -1: no limit) and answering 0 when it ran out.
    /// </summary>
    public unsafe class CircularBuffer : IDisposable
    {
        // Header: node count, node size, then the counts of nodes written and read so far.
        const int HeaderSize = 24;
        static readonly ConcurrentDictionary<string, MemoryMappedFile> Local = new ConcurrentDictionary<string, MemoryMappedFile>();

        readonly string name;
        readonly bool owner;
        readonly MemoryMappedFile file;
        readonly MemoryMappedViewAccessor view;
        byte* start;
        readonly object gate = new object();
        bool disposed;

        public CircularBuffer(string name, int nodeCount, int nodeBufferSize)
        {
            if (nodeCount < 1 || nodeBufferSize < 1)
                throw new ArgumentOutOfRangeException(nameof(nodeCount));
            this.name = name;
            owner = true;
            long capacity = HeaderSize + (long)nodeCount * (4 + nodeBufferSize);
            try
            {
                file = MemoryMappedFile.CreateNew(name, capacity);
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is PlatformNotSupportedException)
            {
                file = MemoryMappedFile.CreateNew(null, capacity);
            }
            Local[name] = file;
            view = Attach();
            *(int*)start = nodeCount;
            *(int*)(start + 4) = nodeBufferSize;
        }

        public CircularBuffer(string name)
        {
            this.name = name;
            file = Local.TryGetValue(name, out var local) ? local : MemoryMappedFile.OpenExisting(name);
            view = Attach();
        }

        int NodeCount => *(int*)start;

        int NodeBufferSize => *(int*)(start + 4);

        long* Written => (long*)(start + 8);

        long* ReadCount => (long*)(start + 16);

        MemoryMappedViewAccessor Attach()
        {
            var accessor = file.CreateViewAccessor();
            byte* pointer = null;
            accessor.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);
            start = pointer + accessor.PointerOffset;
            return accessor;
        }

        byte* Node(long sequence) => start + HeaderSize + (sequence % NodeCount) * (4 + NodeBufferSize);

        /// <summary>Writes up to one node of source from startIndex; the bytes written, or 0.</summary>
        public int Write(byte[] source, int startIndex, int timeout)
        {
            return Wait(timeout, () =>
            {
                long sequence = *Written;
                if (sequence - Interlocked.Read(ref *ReadCount) >= NodeCount)
                    return -1;
                int count = Math.Min(NodeBufferSize, source.Length - startIndex);
                byte* node = Node(sequence);
                *(int*)node = count;
                for (int i = 0; i < count; i++)
                    node[4 + i] = source[startIndex + i];
                Interlocked.Exchange(ref *Written, sequence + 1);
                return count;
            });
        }

        /// <summary>Reads the oldest node into destination from startIndex; its length, or 0.</summary>
        public int Read(byte[] destination, int startIndex, int timeout)
        {
            return Wait(timeout, () =>
            {
                long sequence = *ReadCount;
                if (sequence >= Interlocked.Read(ref *Written))
                    return -1;
                byte* node = Node(sequence);
                int count = Math.Min(*(int*)node, destination.Length - startIndex);
                for (int i = 0; i < count; i++)
                    destination[startIndex + i] = node[4 + i];
                Interlocked.Exchange(ref *ReadCount, sequence + 1);
                return count;
            });
        }

        /// <summary>
        /// Tries the step (-1: not ready) until it runs or the timeout passes; under the lock that
        /// Dispose takes, so the memory is not unmapped under it.
        /// </summary>
        int Wait(int timeout, Func<int> step)
        {
            var deadline = timeout < 0 || timeout == int.MaxValue ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeout);
            var spin = new SpinWait();
            while (true)
            {
                lock (gate)
                {
                    if (disposed)
                        return 0;
                    int result = step();
                    if (result >= 0)
                        return result;
                }
                if (DateTime.UtcNow >= deadline)
                    return 0;
                if (spin.NextSpinWillYield)
                    Thread.Sleep(1);
                else
                    spin.SpinOnce();
            }
        }

        public void Dispose()
        {
            lock (gate)
            {
                if (disposed)
                    return;
                disposed = true;
                view.SafeMemoryMappedViewHandle.ReleasePointer();
                view.Dispose();
                if (owner)
                {
                    Local.TryRemove(name, out _);
                    file.Dispose();
                }
            }
        }
    }
}
