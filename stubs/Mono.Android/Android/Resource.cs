// Stand-in for the Android platform (Mono.Android): the platform's own resource ids (android.R).
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Attribute
        {
            public const int TimePickerStyle = 0x0101049d;
        }

        public sealed partial class Drawable
        {
            public const int IcDialogAlert = 0x01080027;
        }

        public sealed partial class Id
        {
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
            public const int Content = 0x01020002;
            public const int Message = 0x0102000b;
            public const int Title = 0x01020016;
        }
    }
}
