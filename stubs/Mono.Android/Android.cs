// Stand-in for the parts of Mono.Android (the Android and Java API, which only the Android
// workload has) that the app's shared code calls.
namespace Android.Util
{
    public static class Log
    {
        /// <summary>Writes "I/tag: msg" to stderr, as logcat shows it.</summary>
        public static int Info(string tag, string msg)
        {
            System.Console.Error.WriteLine("I/" + tag + ": " + msg);
            return 0;
        }

        public static int Debug(string tag, string msg)
        {
            System.Console.Error.WriteLine("D/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.OS
{
    public static class Process
    {
        public static int MyPid()
        {
            return System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        public static void KillProcess(int pid)
        {
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }
}

namespace Java.Lang
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }
}
