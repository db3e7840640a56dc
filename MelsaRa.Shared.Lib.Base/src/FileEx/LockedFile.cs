using System;
using System.IO;
using System.Threading;

namespace MelsaRa.Shared.Lib.Base.FileEx
{
    /// <summary>
    /// Opens files that another process may hold for a moment, such as a second instance writing
    /// the same config file: an IOException is retried every 100 ms for about two seconds.
    /// </summary>
    public static class LockedFile
    {
        private const int Attempts = 20;
        private const int DelayMilliseconds = 100;

        /// <summary>
        /// Creates or empties the file, making its folder first, and holds it exclusively until the
        /// caller closes the writer. Throws the last error if the file stays locked.
        /// </summary>
        public static StreamWriter CreateTextFile(string path)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            return Retry(() => new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None)));
        }

        /// <summary>
        /// True once the file can be opened for reading with no writer on it; false when it does
        /// not exist or stays locked.
        /// </summary>
        public static bool WaitForFileToRead(string path)
        {
            if (!File.Exists(path)) return false;
            try
            {
                Retry(() => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)).Dispose();
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private static T Retry<T>(Func<T> open)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return open();
                }
                catch (IOException) when (attempt < Attempts)
                {
                    Thread.Sleep(DelayMilliseconds);
                }
            }
        }
    }
}
