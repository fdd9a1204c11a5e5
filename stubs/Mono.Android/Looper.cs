// Stand-in for Android.OS.Looper and Android.OS.Handler: the main looper is one dedicated thread that runs
// posted work in order (delayed work when due) and is the thread's SynchronizationContext, so awaits on it
// come back to it. Exceptions thrown by posted work are reported (UnhandledException, printed) and the loop
// goes on. WaitUntilIdle lets a host or a test wait until no work is due.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        static readonly Lazy<Looper> main = new Lazy<Looper>(() => new Looper("main"));

        readonly object gate = new object();
        readonly SortedDictionary<(long due, long seq), Action> queue = new SortedDictionary<(long, long), Action>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        long sequence;
        bool running;
        long lastBusy;

        Looper(string name)
        {
            Thread = new Thread(Loop) { Name = name, IsBackground = true };
            Thread.Start();
        }

        public static Looper MainLooper => main.Value;

        public Thread Thread { get; }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        /// <summary>
        /// Called on the looper thread each time it runs out of due work, as Android's MessageQueue.IdleHandler
        /// (the headless Forms platform draws its frame there).
        /// </summary>
        public event Action Idle;

        /// <summary>Raised (on the looper thread) with each exception that escaped posted work.</summary>
        public static event Action<Exception> UnhandledException;

        internal long Now => clock.ElapsedMilliseconds;

        internal void Enqueue(Action action, long delayMillis)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            lock (gate)
            {
                queue.Add((Now + Math.Max(0, delayMillis), sequence++), action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs <paramref name="func"/> on this looper and waits for its result (inline when already on it).</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrentThread)
                return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0);
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke(() =>
        {
            action();
            return true;
        });

        /// <summary>True while nothing runs on the looper and no posted work is due.</summary>
        public bool IsIdle
        {
            get
            {
                lock (gate)
                    return IdleLocked();
            }
        }

        bool NothingDue()
        {
            lock (gate)
            {
                foreach (var key in queue.Keys)
                    return key.due > Now;
                return true;
            }
        }

        bool IdleLocked()
        {
            if (running)
                return false;
            foreach (var key in queue.Keys)
                return key.due > Now;
            return true;
        }

        /// <summary>
        /// Waits until the looper has been idle for <paramref name="settle"/> (so work that comes back from other
        /// threads shortly is waited for too); returns false if <paramref name="timeout"/> passes first.
        /// </summary>
        public bool WaitUntilIdle(TimeSpan settle, TimeSpan timeout)
        {
            if (IsCurrentThread)
                throw new InvalidOperationException("The main looper cannot wait for itself.");
            var end = Now + (long)timeout.TotalMilliseconds;
            lock (gate)
            {
                while (true)
                {
                    var now = Now;
                    if (IdleLocked() && now - lastBusy >= (long)settle.TotalMilliseconds)
                        return true;
                    if (now >= end)
                        return false;
                    Monitor.Wait(gate, (int)Math.Max(1, Math.Min(10, end - now)));
                }
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (true)
                    {
                        if (queue.Count > 0)
                        {
                            KeyValuePair<(long due, long seq), Action> first = default;
                            foreach (var entry in queue)
                            {
                                first = entry;
                                break;
                            }
                            var wait = first.Key.due - Now;
                            if (wait <= 0)
                            {
                                queue.Remove(first.Key);
                                action = first.Value;
                                running = true;
                                break;
                            }
                            Monitor.Wait(gate, (int)Math.Min(wait, int.MaxValue));
                        }
                        else
                        {
                            Monitor.Wait(gate);
                        }
                    }
                }
                try
                {
                    action();
                    if (Idle != null && NothingDue())
                        Idle();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[looper] unhandled exception: " + e);
                    try
                    {
                        UnhandledException?.Invoke(e);
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                        lastBusy = Now;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(() => d(state), 0);

            public override void Send(SendOrPostCallback d, object state) => looper.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public bool Post(Action action)
        {
            looper.Enqueue(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Enqueue(action, delayMillis);
            return true;
        }
    }
}
