/*
 * Writes log messages to the Android system log, using the app's display label as the tag for
 * every entry. Each method maps to one Android log priority, and the typed Message overload picks
 * the priority from a LogMessageType value.
 */
using Android.App;
using Android.Content.PM;
using Android.Util;

namespace SolmeTix
{
public class AndroidLogService : ILogService
{
    /// <summary>
    /// The label is read once, when the instance is created, so Application.Context must already be
    /// available at that point.
    /// </summary>
    private string _appName = Application.Context.ApplicationInfo.LoadLabel(Application.Context.PackageManager);

    public void Message(string message)
    {
        // The untyped overload always logs at Verbose priority.
        Android.Util.Log.Verbose(_appName, message);
    }

    public void Message(string message, LogMessageType messageType)
    {
        switch (messageType)
        {
            case LogMessageType.Verbose:
                Android.Util.Log.WriteLine(LogPriority.Verbose, _appName, message);
                break;
            case LogMessageType.Debug:
                Android.Util.Log.WriteLine(LogPriority.Debug, _appName, message);
                break;
            case LogMessageType.Info:
                Android.Util.Log.WriteLine(LogPriority.Info, _appName, message);
                break;
            case LogMessageType.Warn:
                Android.Util.Log.WriteLine(LogPriority.Warn, _appName, message);
                break;
            case LogMessageType.Error:
                Android.Util.Log.WriteLine(LogPriority.Error, _appName, message);
                break;
            case LogMessageType.Assert:
                Android.Util.Log.WriteLine(LogPriority.Assert, _appName, message);
                break;
            // An unlisted LogMessageType value logs a fixed text at Assert priority in place of
            // the caller's message.
            default:
                Android.Util.Log.WriteLine(LogPriority.Assert, _appName, "Unexpected message type");
                break;
        }
    }

    public void Debug(string message)
    {
        Android.Util.Log.WriteLine(LogPriority.Debug, _appName, message);
    }

    public void Info(string message)
    {
        Android.Util.Log.WriteLine(LogPriority.Info, _appName, message);
    }

    public void Warn(string message)
    {
        Android.Util.Log.WriteLine(LogPriority.Warn, _appName, message);
    }

    public void Error(string message)
    {
        Android.Util.Log.WriteLine(LogPriority.Error, _appName, message);
    }

    public void Assert(string message)
    {
        Android.Util.Log.WriteLine(LogPriority.Assert, _appName, message);
    }
}
}
