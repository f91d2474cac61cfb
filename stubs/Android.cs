// Stands in for Xamarin.Android's runtime (Mono.Android), which can't be had off Android:
// only the members that the library uses.
namespace Android.Runtime
{
    /// <summary>
    /// Tells the Android linker to keep members; it has no effect here.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class PreserveAttribute : System.Attribute
    {
        public bool AllMembers;
    }
}

namespace Android.Util
{
}

namespace Java.Lang
{
    public static class Thread
    {
        /// <summary>
        /// The calling thread.
        /// </summary>
        public static System.Threading.Thread CurrentThread()
        {
            return System.Threading.Thread.CurrentThread;
        }
    }
}
