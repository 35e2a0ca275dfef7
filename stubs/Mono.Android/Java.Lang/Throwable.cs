// Stand-in for the Android platform (Mono.Android): Java exceptions surface in .NET as
// System.Exception subclasses, as in the bindings.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public class Throwable : System.Exception, IJavaObject, IJavaPeerable
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        /// <summary>
        /// Always IntPtr.Zero in this stub; in Mono.Android it is the handle of the Java exception.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        /// <summary>
        /// Does nothing here, unlike Mono.Android, which releases that reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class RuntimeException : Throwable
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException(string message) : base(message)
        {
        }
    }

    public class ReflectiveOperationException : Throwable
    {
        public ReflectiveOperationException(string message) : base(message)
        {
        }
    }

    public class ClassNotFoundException : ReflectiveOperationException
    {
        public ClassNotFoundException(string message) : base(message)
        {
        }
    }

    public class NoSuchFieldException : ReflectiveOperationException
    {
        public NoSuchFieldException(string message) : base(message)
        {
        }
    }
}
