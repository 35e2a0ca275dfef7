// Stand-in for the Android platform (Mono.Android): marks code meant for a given API level.
using System;

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}
