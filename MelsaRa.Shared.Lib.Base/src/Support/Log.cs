using MelsaRa.Shared.Lib.Base.Logging;

using System;
using System.IO;

namespace MelsaRa.Shared.Lib.Base.Support
{
    /// <summary>
    /// Text log with one line per message: time, level, log name and text. Messages below the
    /// level given to Initialize are dropped; nothing is written before Initialize or after
    /// DeInitialize. Messages are formatted only when arguments are given, so a plain text may
    /// contain braces.
    /// </summary>
    public class Log
    {
        private readonly object Lock = new object();
        private StreamWriter? File;
        private string Name = string.Empty;
        private LogLevel Level;
        private bool ToConsole;
        private bool ToDebugOutput;
        private bool IsInitialized;

        /// <summary>
        /// With logToFile, lines are appended to the file at filePath. Console and debug output
        /// are further targets.
        /// </summary>
        public void Initialize(string filePath, string name, LogLevel level, bool logToConsole, bool logToDebugOutput, bool logToFile)
        {
            lock (Lock)
            {
                DeInitialize();
                Name = name;
                Level = level;
                ToConsole = logToConsole;
                ToDebugOutput = logToDebugOutput;
                if (logToFile)
                {
                    File = new StreamWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
                }
                IsInitialized = true;
            }
        }

        public void DeInitialize()
        {
            lock (Lock)
            {
                File?.Dispose();
                File = null;
                IsInitialized = false;
            }
        }

        public void Debug(string format, params object[] args) => Write(LogLevel.Debug, format, args);

        public void Debug(Exception ex) => Write(LogLevel.Debug, ex.ToString());

        public void Info(string format, params object[] args) => Write(LogLevel.Info, format, args);

        public void Warning(string format, params object[] args) => Write(LogLevel.Warning, format, args);

        public void Error(string format, params object[] args) => Write(LogLevel.Error, format, args);

        public void Error(string message, Exception ex) => Write(LogLevel.Error, message + Environment.NewLine + ex);

        private void Write(LogLevel level, string format, params object[] args)
        {
            lock (Lock)
            {
                if (!IsInitialized || level < Level) return;
                var text = args.Length > 0 ? string.Format(format, args) : format;
                var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level,-7} {Name}: {text}";
                File?.WriteLine(line);
                if (ToConsole) Console.WriteLine(line);
                if (ToDebugOutput) System.Diagnostics.Debug.WriteLine(line);
            }
        }
    }
}
