using System;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// 一个线程安全、可复用的 Lazy 异步任务封装。
    /// 核心特性：
    /// 1. 只会在第一次调用时启动工厂方法；
    /// 2. 并发安全，即使在多线程环境下，也不会重复执行；
    /// 3. 缓存 Task，首次调用后直接返回同一个结果。
    /// </summary>
    public sealed class LazyTask
    {
        private readonly Func<Task> _factory;   // 外部传入的异步工厂
        private Task? _task;                    // 缓存的任务实例
        private readonly object _lock = new();  // 保证并发安全

        public LazyTask(Func<Task> factory)
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        public Task GetTask()
        {
            // 1) 快速路径：不加锁读取 _task
            var t = _task;
            // A faulted task stays cached as well, so a failure is replayed until Invalidate is
            // called.
            if (t != null)
                return t;

            // 2) 进入临界区：保证只有一个线程会创建任务
            lock (_lock)
            {
                // 3) 获取锁后的“再次检查”非常关键：
                //    - 可能有两个线程同时通过了第 1) 的快速路径，
                //      但只有一个能进入第 2) 的 lock。
                //    - 另一个线程在进入 lock 之前，第一个线程可能已经完成了创建。
                //    - 因此进入 lock 之后，必须确保任务没有被别的线程创建。
                //    - 不覆盖已经发布的 Task 实例，确保所有线程拿到的都是同一个。
                t = _task; // 再次检查
                if (t != null) return t;

                // 3) 真正创建异步任务
                _task = Task.Run(_factory);
                return _task;
            }
        }

        /// <summary>
        /// 获取任务并 await（等价于 GetTask()，保留便于可读性）
        /// </summary>
        public Task Await() => GetTask();

        /// <summary>
        /// 重置缓存
        /// </summary>
        public void Invalidate()
        {
            // An in-flight task is not cancelled; callers already holding it still observe its
            // result.
            lock (_lock)
            {
                _task = null;
            }
        }

        /// <summary>
        /// 是否已经创建任务
        /// </summary>
        public bool IsValueCreated => _task != null;

        /// <summary>
        /// 该任务是否已经完成
        /// </summary>
        public bool IsCompleted => _task?.IsCompleted ?? false;
    }

    
}
