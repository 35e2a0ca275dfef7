// Stand-in for the Android platform (Mono.Android): java.util.Date, milliseconds since 1970 UTC.
namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date(long date)
        {
            Time = date;
        }

        public long Time { get; set; }
    }
}
