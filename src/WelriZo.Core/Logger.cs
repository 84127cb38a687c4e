/*
 * Debug-only console logging: each overload prints "label: value", so Log("id", 5) prints "id: 5".
 * Because of Conditional("DEBUG"), calls and the evaluation of their arguments are dropped from
 * builds without DEBUG.
 */
using System;
using System.Diagnostics;

namespace WelriZo.Core
{
    public static class Logger
    {
        [Conditional("DEBUG")]
        public static void Log(string label, object value)
        {
            Console.WriteLine("{0}: {1}", label, value);
        }

        [Conditional("DEBUG")]
        public static void Log(string label, string message)
        {
            Console.WriteLine("{0}: {1}", label, message);
        }

        [Conditional("DEBUG")]
        public static void Log(string label, Exception exc)
        {
            Console.WriteLine("{0}: {1}", label, exc);
        }
    }
}
