using MelsaRa.Shared.Lib.Base.Support;

namespace MelsaRa.Shared.Lib.Base.Logging
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
    }

    /// <summary>
    /// Holds the application's log. It stays null until the application sets one, so calls
    /// written as Log?.Info(...) do nothing before that. The Log class lives in the Support
    /// namespace, so files that import this namespace and Internals statically still see one Log.
    /// </summary>
    public static class Internals
    {
        public static Log? Log { get; set; }
    }
}
