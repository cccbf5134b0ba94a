/*
 * Runs queued async delegates one at a time, in enqueue order, on a single background loop started
 * by Start. Each EnqueueTask adds one semaphore count to wake the loop. Stop clears the running
 * flag, wakes the loop once more, waits until the queue drains and the loop ends, then calls the
 * callback.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Sdk;

/// <summary>
/// 异步执行任务的任务队列，这个队列是非线程安全的，不要在多线程环境下使用
/// </summary>
public class TaskQueue
{
    private readonly ConcurrentQueue<Func<Task>> _tasks = new ConcurrentQueue<Func<Task>>();
    private readonly SemaphoreSlim _signal = new SemaphoreSlim(0);
    private Task? _processingTask;
    private bool _running;

    public void Start()
    {
        _running = true;
        _processingTask = Task.Run(ProcessQueueAsync);
    }

    public void EnqueueTask(Func<Task> task)
    {
        _tasks.Enqueue(task);
        _signal.Release();
    }

    public async Task Stop(Action? onCompletionCallback)
    {
        _running = false;
        _signal.Release();
        // Start must have been called first; otherwise _processingTask is null and this await
        // throws.
        await _processingTask!;
        onCompletionCallback?.Invoke();
    }

    private async Task ProcessQueueAsync()
    {
        while (_running || !_tasks.IsEmpty)
        {
            await _signal.WaitAsync();

            while (_tasks.TryDequeue(out var task))
            {
                try
                {
                    await task();
                }
                catch (Exception ex)
                {
                    // A failing task is only written to the console, and the loop goes on with the
                    // next one.
                    Console.WriteLine("任务执行失败: " + ex.Message);
                }

                if (_tasks.IsEmpty && _running)
                {
                    // An extra count can leave the semaphore ahead of the queue; that only causes
                    // one pass that finds nothing and waits again.
                    _signal.Release();
                }
            }
        }
    }
}
