// Stand-in for the Android platform (Mono.Android): a real message loop. Each Looper owns one
// thread's queue (ordered by due time, then by posting order); Loop() runs it on that thread until
// Quit()/QuitSafely(). As on Android, an exception thrown by a posted action leaves Loop(), and
// awaits on the main thread resume there.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic]
        static Looper t_looper;

        static readonly object s_mainLock = new();
        static Looper s_mainLooper;

        readonly System.Threading.Thread _thread;

        Looper()
        {
            _thread = System.Threading.Thread.CurrentThread;
            Queue = new MessageQueue();
        }

        internal MessageQueue Queue { get; }

        public static Looper MainLooper
        {
            get
            {
                lock (s_mainLock)
                    return s_mainLooper;
            }
        }

        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == _thread;

        public static void Prepare()
        {
            if (t_looper != null)
                throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
            t_looper = new Looper();
        }

        /// <summary>Makes the calling thread's looper the application's main looper.</summary>
        public static void PrepareMainLooper()
        {
            Prepare();
            lock (s_mainLock)
            {
                if (s_mainLooper != null)
                    throw new Java.Lang.IllegalStateException("The main Looper has already been prepared.");
                s_mainLooper = t_looper;
            }
            // As on Android, awaits on the main thread resume on the main thread.
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(s_mainLooper));
        }

        public static Looper MyLooper() => t_looper;

        /// <summary>Runs the calling thread's queue until the looper quits.</summary>
        public static void Loop()
        {
            var me = t_looper ?? throw new Java.Lang.RuntimeException("No Looper; Looper.prepare() wasn't called on this thread.");
            Action action;
            while ((action = me.Queue.Next()) != null)
                action();
        }

        /// <summary>Stops the loop at once; pending messages are dropped.</summary>
        public void Quit() => Queue.Quit(false);

        /// <summary>Stops the loop once the messages already due have run; later ones are dropped.</summary>
        public void QuitSafely() => Queue.Quit(true);
    }

    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper)
        {
            _looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => _looper.Queue.Enqueue(() => d(state), MessageQueue.UptimeMillis);

        public override SynchronizationContext CreateCopy() => this;
    }

    internal sealed class MessageQueue
    {
        static readonly Stopwatch s_clock = Stopwatch.StartNew();

        readonly object _lock = new();
        readonly PriorityQueue<Action, (long Due, long Seq)> _messages = new();
        long _seq;
        bool _quitting;
        bool _quitSafely;


        public static long UptimeMillis => s_clock.ElapsedMilliseconds;

        public bool Enqueue(Action action, long due)
        {
            lock (_lock)
            {
                if (_quitting)
                    return false;
                _messages.Enqueue(action, (due, _seq++));
                Monitor.PulseAll(_lock);
                return true;
            }
        }

        public void Quit(bool safely)
        {
            lock (_lock)
            {
                if (_quitting)
                    return;
                _quitting = true;
                _quitSafely = safely;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Blocks until a message is due; null once the queue quits.</summary>
        public Action Next()
        {
            lock (_lock)
            {
                while (true)
                {
                    var now = UptimeMillis;
                    if (_quitting && !_quitSafely)
                        return null;
                    if (_messages.TryPeek(out var action, out var key))
                    {
                        if (key.Due <= now)
                        {
                            _messages.Dequeue();
                            return action;
                        }
                        if (_quitting)
                            return null;
                        Monitor.Wait(_lock, TimeSpan.FromMilliseconds(Math.Min(key.Due - now, int.MaxValue)));
                    }
                    else
                    {
                        if (_quitting)
                            return null;
                        Monitor.Wait(_lock);
                    }
                }
            }
        }
    }

    /// <summary>Posts work to a looper's queue, to run on the looper's thread.</summary>
    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;

        /// <summary>For platform subclasses that never post (SslErrorHandler).</summary>
        internal Handler()
        {
        }

        public Handler(Looper looper)
        {
            _looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        /// <returns>false when the looper has quit.</returns>
        public bool Post(Action action) => PostDelayed(action, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            if (delayMillis < 0)
                delayMillis = 0;
            return _looper.Queue.Enqueue(action, MessageQueue.UptimeMillis + delayMillis);
        }
    }
}
