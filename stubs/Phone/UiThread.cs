// Stands in for the phone's main (UI) thread: one thread working through a queue, with a
// SynchronizationContext so that awaits in app code come back to it. Exceptions that app code
// leaves unhandled (async void) are reported, not fatal. Work posted by an app that has since been
// stopped is dropped (its "generation" flows with the ExecutionContext, like a dead process).
using System;
using System.Collections.Concurrent;
using System.Diagnostics.Metrics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace DrameMex.Phone
{
    public sealed class UiThread : SynchronizationContext
    {
        private sealed record Item(Action Run, bool IsWork, int Generation);

        private static readonly AsyncLocal<int> s_generation = new AsyncLocal<int>();
        private readonly BlockingCollection<Item> _queue = new BlockingCollection<Item>();
        private readonly Thread _thread;
        private int _pending;
        private long _lastWork = Environment.TickCount64;
        private static long s_httpActive, s_httpLastChange;
        private static MeterListener s_http;

        /// <summary>The running app's generation; work tagged with an older one is dropped.</summary>
        public volatile int Generation;
        /// <summary>Where "!! message" lines go.</summary>
        public Action<string> Report = Console.WriteLine;
        /// <summary>Run after each piece of work (the phone checks what is on screen).</summary>
        public Action AfterWork;

        public UiThread()
        {
            StartHttpWatch();
            _thread = new Thread(Loop) { IsBackground = true, Name = "phone-ui" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>The generation of the code that is running now (0 outside app code).</summary>
        public int CallerGeneration => s_generation.Value != 0 ? s_generation.Value : Generation;

        /// <summary>
        /// Generation 0 always runs. Animation frames are not work: a settled screen may still be animating.
        /// </summary>
        public void Enqueue(Action action, bool isWork = true, int? generation = null)
        {
            if (isWork)
                Interlocked.Increment(ref _pending);
            _queue.Add(new Item(action, isWork, generation ?? s_generation.Value));
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) d(state);
            else Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs on the UI thread and waits for it; exceptions go to the caller.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent) return func();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Enqueue(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, true, 0);
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return 0; });

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var item in _queue.GetConsumingEnumerable())
            {
                var stale = item.Generation != 0 && item.Generation != Generation;
                if (!stale)
                {
                    s_generation.Value = item.Generation != 0 ? item.Generation : Generation;
                    Try(item.Run);
                    if (item.IsWork && AfterWork != null) Try(AfterWork);
                    SetSynchronizationContext(this);
                }
                if (item.IsWork)
                {
                    Interlocked.Exchange(ref _lastWork, Environment.TickCount64);
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        private void Try(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is AggregateException { InnerExceptions.Count: 1 } || e is System.Reflection.TargetInvocationException)
                    e = e.InnerException;
                Report?.Invoke("!! " + e.GetType().Name + ": " + e.Message);
                if (Environment.GetEnvironmentVariable("DRAMEMEX_PHONE_TRACE") == "1")
                    Report?.Invoke(e.ToString());
            }
        }

        /// <summary>
        /// Waits until no work is queued or running and no HTTP request is in flight, and both have
        /// been quiet for settleMs; gives up after maxWaitMs. Returns false when it gave up.
        /// </summary>
        public bool Settle(int settleMs, int maxWaitMs)
        {
            var start = Environment.TickCount64;
            while (Environment.TickCount64 - start < maxWaitMs)
            {
                var quietSince = Math.Max(Interlocked.Read(ref _lastWork), Interlocked.Read(ref s_httpLastChange));
                if (Volatile.Read(ref _pending) == 0 && Interlocked.Read(ref s_httpActive) <= 0
                    && Environment.TickCount64 - quietSince >= settleMs)
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Counts the HTTP requests in flight in this process (.NET's own HttpClient metrics).</summary>
        private static void StartHttpWatch()
        {
            if (s_http != null) return;
            s_http = new MeterListener
            {
                InstrumentPublished = (instrument, listener) =>
                {
                    if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                        listener.EnableMeasurementEvents(instrument);
                }
            };
            s_http.SetMeasurementEventCallback<long>((_, value, _, _) =>
            {
                Interlocked.Add(ref s_httpActive, value);
                Interlocked.Exchange(ref s_httpLastChange, Environment.TickCount64);
            });
            s_http.Start();
        }
    }
}
