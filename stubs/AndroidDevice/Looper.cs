// The device's main thread (Android's UI thread and its looper): one thread running a queue, installed
// as its SynchronizationContext, that tells when the app is idle (queue empty, no async void handler
// still running, or the app waiting for the user to answer a dialog).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace AndroidDevice
{
    sealed class Looper : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly object gate = new object();
        readonly ManualResetEventSlim idle = new ManualResetEventSlim();
        int operations;
        bool stopped;

        public readonly Thread Thread;
        public Func<bool> OnIdle;
        public Func<bool> WaitingForUser;
        public Action<Exception> Crashed;

        public Looper()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// After Stop, a post is dropped silently. Android's Handler.post on a looper that has quit
        /// also discards the message, but it returns false.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate)
            {
                if (stopped)
                    return;
                queue.Enqueue((d, state));
                idle.Reset();
                Monitor.Pulse(gate);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                while (!done.Wait(100))
                    lock (gate)
                        if (stopped)
                            throw new ObjectDisposedException("device");
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public override void OperationStarted()
        {
            lock (gate)
                operations++;
        }

        public override void OperationCompleted()
        {
            lock (gate)
            {
                operations--;
                Monitor.Pulse(gate);
            }
        }

        public bool WaitIdle(TimeSpan timeout) => idle.Wait(timeout);

        public void Stop()
        {
            lock (gate)
            {
                stopped = true;
                queue.Clear();
                Monitor.Pulse(gate);
            }
            if (Thread.CurrentThread != Thread)
                Thread.Join(5000);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback d, object state) item = default;
                lock (gate)
                {
                    if (stopped)
                        return;
                    if (queue.Count > 0)
                        item = queue.Dequeue();
                }
                if (item.d != null)
                {
                    Run(() => item.d(item.state));
                    continue;
                }
                var acted = false;
                Run(() => acted = OnIdle?.Invoke() == true);
                var waiting = false;
                Run(() => waiting = WaitingForUser?.Invoke() == true);
                lock (gate)
                {
                    if (acted || queue.Count > 0 || stopped)
                        continue;
                    if (operations <= 0 || waiting)
                        idle.Set();
                    Monitor.Wait(gate);
                }
            }
        }

        void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Crashed?.Invoke(e); }
        }
    }
}
