// Stand-in for the engine's Debug, logger and LogType (UnityEngine): each line goes to standard output with its type.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);

        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }

        bool logEnabled { get; set; }

        void Log(LogType logType, object message);

        void LogFormat(LogType logType, string format, params object[] args);
    }

    // Writes "[Log] text", "[Warning] text", "[Error] text" to Console.Out (asserts and exceptions as errors).
    internal sealed class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string text = args == null || args.Length == 0 ? string.Format(format, new object[0]) : string.Format(format, args);
            Write(logType, text);
        }

        public void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, Describe(exception));
        }

        // "Type: message" and the stack frames, without the reflection frames of the loop's calls.
        internal static string Describe(Exception exception)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(exception.GetType().Name).Append(": ").Append(exception.Message);
            foreach (string line in (exception.StackTrace ?? "").Split('\n'))
            {
                if (line.Trim().Length > 0 && !line.Contains("System.Reflection.") && !line.Contains("InvokeStub_"))
                {
                    sb.Append('\n').Append(line.TrimEnd('\r'));
                }
            }
            if (exception.InnerException != null)
            {
                sb.Append("\n---> ").Append(Describe(exception.InnerException));
            }
            return sb.ToString();
        }

        internal static void Write(LogType type, string text)
        {
            string tag = type == LogType.Log ? "Log" : (type == LogType.Warning ? "Warning" : "Error");
            Console.Out.WriteLine("[" + tag + "] " + text);
            // The stack trace handed to logMessageReceived is always empty here, whereas Unity
            // passes the call's stack trace; for exceptions the frames are in the text instead.
            Application.RaiseLog(text, "", type);
        }
    }

    internal sealed class Logger : ILogger
    {
        public Logger(ILogHandler handler)
        {
            logHandler = handler;
        }

        public ILogHandler logHandler { get; set; }

        public bool logEnabled { get; set; } = true;

        public void Log(LogType logType, object message)
        {
            if (logEnabled)
            {
                logHandler.LogFormat(logType, null, "{0}", Debug.Text(message));
            }
        }

        public void LogFormat(LogType logType, string format, params object[] args)
        {
            if (logEnabled)
            {
                logHandler.LogFormat(logType, null, format, args);
            }
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (logEnabled)
            {
                logHandler.LogFormat(logType, context, format, args);
            }
        }

        public void LogException(Exception exception, Object context)
        {
            if (logEnabled)
            {
                logHandler.LogException(exception, context);
            }
        }
    }

    /// <summary>
    /// Unity's Debug also has LogWarning and LogAssertion, and its LogType has Assert; none of
    /// these exist here.
    /// </summary>
    public static class Debug
    {
        private static readonly ILogger logger = new Logger(new ConsoleLogHandler());

        public static ILogger unityLogger
        {
            get { return logger; }
        }

        internal static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            logger.Log(LogType.Log, message);
        }

        public static void LogError(object message)
        {
            logger.Log(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            logger.LogException(exception, null);
        }

        public static void LogFormat(string format, params object[] args)
        {
            logger.LogFormat(LogType.Log, format, args);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            logger.LogFormat(LogType.Error, format, args);
        }

        /// <summary>
        /// Draws nothing; in Unity the line appears in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
}
