using System;

namespace Common
{
    /// <summary>
    /// Writes log lines to the console and raises MessageLogged for each: a logged exception with
    /// severity 6, a plain line with 0.
    /// </summary>
    public static class MyDebug
    {
        public static event Action<int, string, Exception> MessageLogged;

        public static void WriteLine(string message)
        {
            Console.WriteLine(message);
            MessageLogged?.Invoke(0, message, null);
        }

        public static void WriteLine(Exception e)
        {
            Console.WriteLine(e);
            MessageLogged?.Invoke(6, null, e);
        }
    }

    public enum LoginProviderType { None }
}
