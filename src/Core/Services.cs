namespace SolmeTix
{
    public enum LogMessageType
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
    }

    public interface ILogService
    {
        void Message(string message);
        void Message(string message, LogMessageType messageType);
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Assert(string message);
    }

    /// <summary>
    /// Writes through the registered ILogService.
    /// </summary>
    public static class Log
    {
        public static void Message(string message)
        {
            Service<ILogService>.GetInstance().Message(message);
        }
    }

    public interface IMainThreadDispatcher
    {
        bool IsMainThread { get; }
        void BeginInvoke(Action action);
    }

    public interface ITimerFactory
    {
        /// <summary>
        /// Runs the action once, after the delay, on the main thread.
        /// </summary>
        void SheduleAction(Action action, int delayMs);
    }

    /// <summary>
    /// Application settings by key; a null value removes the key.
    /// </summary>
    public interface IAppKeyValueStore
    {
        string? this[string key] { get; set; }
        event Action<string>? ValueChanged;
    }

    /// <summary>
    /// Creates the application's views by style and kind, such as ("default", "header").
    /// </summary>
    public interface IViewFactory
    {
        object CreateView(string style, string kind);
    }

    /// <summary>
    /// Something that releases its own bindings.
    /// </summary>
    public interface IUnbindable
    {
        void Unbind();
    }
}
