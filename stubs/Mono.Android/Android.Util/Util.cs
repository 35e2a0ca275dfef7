// Stand-in for the Android platform (Mono.Android): the log (written to standard error as
// "priority/tag: message"), Base64, attribute sets and the sparse arrays.
using System;
using System.Collections.Generic;

namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
    }

    public sealed class Log : Java.Lang.Object
    {
        static readonly object s_lock = new();

        public static int Verbose(string tag, string msg) => WriteLine(LogPriority.Verbose, tag, msg);

        /// <returns>the number of chars written</returns>
        public static int WriteLine(LogPriority priority, string tag, string msg)
        {
            var letter = priority switch
            {
                LogPriority.Verbose => "V",
                LogPriority.Debug => "D",
                LogPriority.Info => "I",
                LogPriority.Warn => "W",
                LogPriority.Error => "E",
                LogPriority.Assert => "A",
                _ => ((int)priority).ToString(),
            };
            // A null msg is written as empty text in this stub, while Android's Log throws a
            // NullPointerException when the message is null.
            var line = letter + "/" + tag + ": " + msg;
            lock (s_lock)
                Console.Error.WriteLine(line);
            return line.Length + 1;
        }
    }

    [Flags]
    public enum Base64Flags
    {
        Default = 0,
        UrlSafe = 8,
    }

    public class Base64 : Java.Lang.Object
    {
        /// <exception cref="Java.Lang.IllegalArgumentException">when the input is not valid base64</exception>
        public static byte[] Decode(string str, Base64Flags flags)
        {
            var text = str.Replace("\r", "").Replace("\n", "").Replace(" ", "");
            if ((flags & Base64Flags.UrlSafe) != 0)
                text = text.Replace('-', '+').Replace('_', '/');
            text = text.TrimEnd('=');
            text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
            try
            {
                return Convert.FromBase64String(text);
            }
            catch (FormatException e)
            {
                throw new Java.Lang.IllegalArgumentException("bad base-64: " + e.Message);
            }
        }
    }

    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
        string GetAttributeValue(string namespaceURI, string name);
    }

    /// <summary>Maps int keys to objects, kept in key order.</summary>
    public class SparseArray : Java.Lang.Object
    {
        readonly SortedList<int, Java.Lang.Object> _values = new();

        public Java.Lang.Object Get(int key) => _values.TryGetValue(key, out var value) ? value : null;

        public void Put(int key, Java.Lang.Object value) => _values[key] = value;
    }

    /// <summary>Maps int keys to booleans, kept in key order.</summary>
    public class SparseBooleanArray : Java.Lang.Object
    {
        readonly SortedList<int, bool> _values = new();

        public bool Get(int key) => _values.TryGetValue(key, out var value) && value;

        public void Put(int key, bool value) => _values[key] = value;

        public void Delete(int key) => _values.Remove(key);

        public void Clear() => _values.Clear();

        public int Size() => _values.Count;

        public int KeyAt(int index) => _values.Keys[index];

        public bool ValueAt(int index) => _values.Values[index];
    }
}
