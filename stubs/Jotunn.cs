// Small working replacement for Jotunn's logger (served by no registry here): writes to the console.
using System;

namespace Jotunn
{
    /// <summary>
    /// Console only; Jotunn logs through BepInEx.
    /// </summary>
    public static class Logger
    {
        public static void LogWarning(object data) => Console.WriteLine($"[Warning] {data}");

        public static void LogError(object data) => Console.WriteLine($"[Error] {data}");
    }
}
