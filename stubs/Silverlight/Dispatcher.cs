// Stand-in for Silverlight 5's System.Windows.Threading: one dispatcher queue, run on whichever
// thread pumps it (the host's main thread, or a test), with its SynchronizationContext set so
// that awaits come back to it. DispatcherTimer ticks are queued on it.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class DispatcherOperation
    {
        internal DispatcherOperation(Delegate method, object[] args)
        {
            Method = method;
            Arguments = args;
        }

        internal Delegate Method { get; private set; }
        internal object[] Arguments { get; private set; }
    }

    public sealed class Dispatcher
    {
        private sealed class Entry
        {
            internal DateTime Due;
            internal long Order;
            internal Action Work;
        }

        private readonly object gate = new object();
        private readonly List<Entry> queue = new List<Entry>();
        private long order;
        private Thread thread;
        private bool shutdown;

        internal Dispatcher() { }

        public bool CheckAccess() => thread == null || thread == Thread.CurrentThread;

        public DispatcherOperation BeginInvoke(Action a) => BeginInvoke((Delegate)a);

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            var operation = new DispatcherOperation(d, args);
            Post(TimeSpan.Zero, () => d.DynamicInvoke(args));
            return operation;
        }

        internal void Post(TimeSpan delay, Action work)
        {
            lock (gate)
            {
                queue.Add(new Entry { Due = DateTime.UtcNow + delay, Order = order++, Work = work });
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Stand-in only: pumps the queue on this thread until Shutdown.</summary>
        public void Run() => RunUntil(() => false, Timeout.InfiniteTimeSpan);

        /// <summary>Stand-in only: ends Run.</summary>
        public void Shutdown()
        {
            lock (gate)
            {
                shutdown = true;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Stand-in only: pumps the queue on this thread until done() holds, Shutdown is
        /// called or the timeout passes; returns done().</summary>
        public bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            var previousThread = thread;
            var previousContext = SynchronizationContext.Current;
            thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            DateTime end = timeout == Timeout.InfiniteTimeSpan ? DateTime.MaxValue : DateTime.UtcNow + timeout;
            try
            {
                while (!done())
                {
                    Action work = null;
                    lock (gate)
                    {
                        if (shutdown)
                        {
                            shutdown = false;
                            break;
                        }
                        DateTime now = DateTime.UtcNow;
                        if (now >= end)
                            break;
                        Entry next = null;
                        foreach (var entry in queue)
                            if (next == null || entry.Due < next.Due || (entry.Due == next.Due && entry.Order < next.Order))
                                next = entry;
                        if (next != null && next.Due <= now)
                        {
                            queue.Remove(next);
                            work = next.Work;
                        }
                        else
                        {
                            DateTime wake = next == null ? end : (next.Due < end ? next.Due : end);
                            TimeSpan wait = wake == DateTime.MaxValue ? TimeSpan.FromMilliseconds(50) : wake - now;
                            if (wait > TimeSpan.FromMilliseconds(50))
                                wait = TimeSpan.FromMilliseconds(50);
                            Monitor.Wait(gate, wait);
                        }
                    }
                    if (work != null)
                        Invoke(work);
                }
                return done();
            }
            finally
            {
                lock (gate)
                    shutdown = false;
                thread = previousThread;
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        private static void Invoke(Action work)
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                if (ex is System.Reflection.TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;
                if (!Application.RaiseUnhandledException(ex))
                    throw;
            }
        }
    }

    public sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback d, object state) => dispatcher.Post(TimeSpan.Zero, () => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (dispatcher.CheckAccess())
                d(state);
            else
                Post(d, state);
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    public class DispatcherTimer
    {
        private long generation;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            Schedule(++generation);
        }

        public void Stop()
        {
            IsEnabled = false;
            generation++;
        }

        private void Schedule(long current)
        {
            Deployment.Current.Dispatcher.Post(Interval, () =>
            {
                if (!IsEnabled || current != generation)
                    return;
                Tick?.Invoke(this, EventArgs.Empty);
                if (IsEnabled && current == generation)
                    Schedule(current);
            });
        }
    }
}
