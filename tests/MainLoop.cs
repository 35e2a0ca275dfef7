using System.Runtime.ExceptionServices;
using Android.OS;
using SolmeTix;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolmeTix.Tests;

/// <summary>
/// Runs the app's main looper on its own thread, as Android does, with the platform services
/// registered; tests act on views through Run.
/// </summary>
static class MainLoop
{
    static readonly Handler _handler;

    static MainLoop()
    {
        var ready = new ManualResetEventSlim();
        var thread = new Thread(() =>
        {
            Looper.PrepareMainLooper();
            ready.Set();
            Looper.Loop();
        }) { IsBackground = true };
        thread.Start();
        ready.Wait();
        _handler = new Handler(Looper.MainLooper);
        Run(() => Bootstrapper.Run());
    }

    /// <summary>
    /// Runs the action on the main thread after everything queued before it, and waits for it.
    /// </summary>
    public static void Run(Action action)
    {
        using var done = new ManualResetEventSlim();
        ExceptionDispatchInfo error = null;
        _handler.Post(() =>
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                error = ExceptionDispatchInfo.Capture(e);
            }
            done.Set();
        });
        if (!done.Wait(TimeSpan.FromSeconds(10)))
        {
            throw new TimeoutException("The main looper did not run the action.");
        }
        error?.Throw();
    }

    public static T Run<T>(Func<T> function)
    {
        T result = default;
        Run(() => { result = function(); });
        return result;
    }

    /// <summary>
    /// Waits until the condition, checked on the main thread, holds.
    /// </summary>
    public static void WaitFor(Func<bool> condition, int timeoutMs = 5000)
    {
        var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!Run(condition))
        {
            if (DateTime.UtcNow > deadline)
            {
                throw new TimeoutException("The condition did not hold in time.");
            }
            Thread.Sleep(10);
        }
    }
}
