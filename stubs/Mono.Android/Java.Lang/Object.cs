// Stand-in for the Android platform (Mono.Android): the root of every Java peer, with the boxing
// conversions and the disposal pattern the bindings use.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Java.Interop
{
    /// <summary>A managed peer of a Java object.</summary>
    public interface IJavaPeerable : IDisposable
    {
    }
}

namespace Java.Lang
{
    public partial class Object : IJavaObject, IDisposable, IJavaPeerable
    {
        /// <summary>
        /// Handle stays IntPtr.Zero in this stub, unlike Mono.Android, where this constructor
        /// creates the Java instance and sets a non-zero handle.
        /// </summary>
        public Object()
        {
        }

        /// <summary>Used when the runtime wraps an existing Java instance.</summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            // The transfer argument is ignored here; in Mono.Android it decides who owns the JNI
            // reference.
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        public Class Class => Class.FromType(GetType());

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only clears Handle, whereas Mono.Android also releases the JNI reference.
            Handle = IntPtr.Zero;
        }

        public static implicit operator Object(bool value) => new Boolean(value);

        public static implicit operator Object(int value) => new Integer(value);
    }

    public sealed class Boolean : Object
    {
        readonly bool _value;

        public Boolean(bool value)
        {
            _value = value;
        }

        public static explicit operator bool(Boolean value) => value._value;

        public override string ToString() => _value ? "true" : "false";

        public override bool Equals(object obj) => obj is Boolean other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }

    public sealed class Integer : Object
    {
        readonly int _value;

        public Integer(int value)
        {
            _value = value;
        }

        public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is Integer other && other._value == _value;

        public override int GetHashCode() => _value;
    }

    /// <summary>A readable sequence of chars (java.lang.CharSequence).</summary>
    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string value)
        {
            _value = value ?? string.Empty;
        }

        public char CharAt(int index) => _value[index];

        public int Length() => _value.Length;

        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();

        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
