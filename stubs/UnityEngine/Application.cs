// Stand-in for the Unity engine: Application, Debug (console output plus logMessageReceived),
// Time and Screen.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        // Always false: the stand-in plays the part of a device build.
        public static bool isEditor => false;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("A logMessageReceived handler threw " + e.GetType().Name + ": " + e.Message);
            }
        }
    }

    public sealed class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    // While unityLogger.logEnabled is false, nothing is written or raised.
    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        public static void Log(object message) => Send(message, LogType.Log);

        public static void LogWarning(object message) => Send(message, LogType.Warning);

        public static void LogError(object message) => Send(message, LogType.Error);

        public static void LogException(Exception exception)
        {
            if (unityLogger.logEnabled)
            {
                Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
            }
        }

        // One line to the console (standard error for errors and exceptions), then
        // logMessageReceived.
        private static void Write(string condition, string stackTrace, LogType type)
        {
            bool error = type == LogType.Error || type == LogType.Exception;
            (error ? Console.Error : Console.Out).WriteLine(condition);
            Application.RaiseLog(condition, stackTrace, type);
        }

        private static void Send(object message, LogType type)
        {
            if (unityLogger.logEnabled)
            {
                Write(message == null ? "Null" : message.ToString(), new System.Diagnostics.StackTrace(2, false).ToString(), type);
            }
        }
    }

    public static class Time
    {
        // Every frame is 1/60 s of game time.
        public static float deltaTime => (float)Engine.FrameTime;
    }

    // The host sets the size; the defaults are a 540 x 960 portrait screen.
    public static class Screen
    {
        public static int width { get; set; } = 540;

        public static int height { get; set; } = 960;
    }
}
