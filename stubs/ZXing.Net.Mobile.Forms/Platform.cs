// Stand-in for the ZXing.Net.Mobile.Forms package, which no registry here serves: the Android
// set-up call MainActivity makes; the stand-in camera needs none.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
