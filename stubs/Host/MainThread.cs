// Part of the stand-in for the phone platform: the app's main thread. Work posted to it runs in
// order on one thread, and it counts the async handlers still running, so a caller can wait until
// the app has finished what a tap started.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace ESAnywhere.Host
{
    public class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int queued, running;

        public MainThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "Main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref queued);
            queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => { d(state); return 0; });
        }

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted() => Interlocked.Decrement(ref running);

        /// <summary>
        /// Runs the function on the main thread and returns its result.
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null)
                throw error;
            return result;
        }

        /// <summary>
        /// Waits until nothing is queued and no async handler is still running.
        /// </summary>
        public bool WaitIdle(int msTimeout = 30000)
        {
            var watch = Stopwatch.StartNew();
            int quiet = 0;
            while (watch.ElapsedMilliseconds < msTimeout)
            {
                quiet = Volatile.Read(ref queued) == 0 && Volatile.Read(ref running) == 0 ? quiet + 1 : 0;
                if (quiet >= 3)
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (d, state) in queue.GetConsumingEnumerable())
            {
                try { d(state); }
                catch (Exception ex) { Console.Error.WriteLine("UNHANDLED " + ex); }
                finally { Interlocked.Decrement(ref queued); }
            }
        }
    }
}
