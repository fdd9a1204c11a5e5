// The resource ids as the Android build generates them from Resources/ (aapt assigns the numbers; these
// follow its package 0x7f, type, entry layout). Written by hand here, as no Android build runs.
namespace SelroVik.Droid
{
    [System.CodeDom.Compiler.GeneratedCode("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource
    {
        public partial class Id
        {
            public const int sliding_tabs = 0x7f080000;
            public const int toolbar = 0x7f080001;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f0b0000;
            public const int Toolbar = 0x7f0b0001;
        }

        public partial class Mipmap
        {
            public const int icon = 0x7f0d0000;
        }

        public partial class Style
        {
            public const int MainTheme = 0x7f100000;
            public const int MainTheme_Base = 0x7f100001;
        }
    }
}
