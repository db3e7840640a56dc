/*
 * Parses and builds command-line switches. The base class matches one argument against a switch as
 * a case-insensitive prefix, optionally returning the text after it, and AddParameter appends
 * quoted switches to a space-separated string. AppStartUI applies these to each argument, setting
 * flags and a language code in Param, and builds the argument string for a background start.
 */
using MelsaRa.Shared.Lib.Base.FileEx;

using System;

namespace MelsaRa.DiskStat.LibEngine.Configuration
{
    public class AppStart
    {
        /// <summary>
        /// Matches key as a case-insensitive prefix of argument and hands back the rest in its
        /// original casing. Example: argument "/lang:de" with key "/LANG:" returns true and sets
        /// value to "de", and "/BACKGROUNDX" still matches "/BACKGROUND". value is left unchanged
        /// when there is no match.
        /// </summary>
        protected static bool GetArgument(string argument, string key, ref string value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (argument == null)
            {
                throw new ArgumentNullException(nameof(argument));
            }
            // Stops Substring from throwing when the argument is shorter than the key.
            if (argument.Length < key.Length)
            {
                return false;
            }
            key = key.ToUpperInvariant();
            if (argument.ToUpperInvariant().Substring(0, key.Length) == key.ToUpperInvariant())
            {
                value = argument.Substring(key.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The same prefix test, without extracting a value.
        /// </summary>
        protected static bool GetArgument(string argument, string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (argument == null)
            {
                throw new ArgumentNullException(nameof(argument));
            }
            if (argument.Length < key.Length)
            {
                return false;
            }
            key = key.ToUpperInvariant();
            if (argument.ToUpperInvariant().Substring(0, key.Length) == key.ToUpperInvariant())
            {
                return true;
            }
            return false;
        }


        protected static string AddParameter(string args, string key)
        {
            return AppStart.AddParameter(args, key, "");
        }

        protected static string AddParameter(string args, string key, bool value)
        {
            return AppStart.AddParameter(args, key, value ? "1" : "0");
        }

        /// <summary>
        /// An empty key leaves args unchanged. Key and value are joined with no separator and
        /// wrapped in one pair of quotes; example: AddParameter("", "/X", true) gives "/X1" in
        /// quotes, and a second call adds a leading space first.
        /// </summary>
        protected static string AddParameter(string args, string key, string value)
        {
            if (!String.IsNullOrEmpty(key))
            {
                if (!String.IsNullOrEmpty(args))
                {
                    args += " ";
                }
                args = args + "\"" + key + value + "\"";
            }
            return args;
        }

    }
    public class AppStartUI : AppStart
    {
        public class Parameters
        {
            public bool StartInBackground { get; set; }
            public bool BackupInBackground { get; set; }
            public string LangCode { get; set; } = "";
        }

        public Parameters Param { get; set; } = new Parameters();

        public const string PARAMETER_BACKGROUND = "/BACKGROUND";
        public const string PARAMETER_BACKUP = "/BACKUP";
        private const string PARAMETER_LANGUAGE = "/LANG:";

        /// <summary>
        /// Returns false when any argument is unrecognised or a language switch carries no code,
        /// but still processes the rest; an empty array returns true. Flags are only ever set,
        /// never cleared, so repeated calls on the same instance add up.
        /// </summary>
        public bool ParseParameters(string[] args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            bool ret = true;

            if (args.Length >= 1)
            {
                foreach (var arg in args)
                {
                    var upperArg = arg.ToUpperInvariant();
                    if (AppStart.GetArgument(arg, PARAMETER_BACKGROUND))
                    {
                        Param.StartInBackground = true;
                    }
                    else if (AppStart.GetArgument(arg, PARAMETER_BACKUP))
                    {
                        Param.BackupInBackground = true;
                    }
                    else if (upperArg.IndexOf(PARAMETER_LANGUAGE, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        // Splitting the upper-cased argument makes the stored code upper case, and
                        // only the text between the first and second colon is kept. Example:
                        // "/lang:de" stores "DE".
                        var langCodeFullParam = upperArg.Split(':');
                        Param.LangCode = langCodeFullParam[1];
                        if (String.IsNullOrEmpty(Param.LangCode)) ret = false;
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Produces the background switch wrapped in quotes, with nothing else.
        /// </summary>
        public static string CreateStartArgument()
        {
            string args = "";
            args = AddParameter(args, PARAMETER_BACKGROUND);
            return args;
        }
    }
}
