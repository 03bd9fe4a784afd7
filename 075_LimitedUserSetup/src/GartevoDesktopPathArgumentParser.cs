/*
 * Validates the single command-line argument that can override the desktop executable path, and
 * extracts that path. CommandLineParser.Parse accepts only a one-element array and one argument
 * name, and wraps args[0] in the parser class below. That class's constructor rejects any other
 * prefix, and TryParsePath splits the text at '=' and returns either a rooted .exe path or null.
 */
using System;
using System.IO;
using System.Reflection;

namespace LimitedUserSetup
{
    public class GartevoDesktopPathArgumentParser
    {
        private readonly string _argument;

        public GartevoDesktopPathArgumentParser(string argument)
        {
            // The prefix match ignores case, so any casing of the argument name is accepted; a
            // null argument fails at this call with a NullReferenceException.
            if (!argument.StartsWith(Constants.CommadLineArgument.BVMSDESKTOPPATH, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new NotSupportedException("The provided command line argument " + argument + " is not supported.");
            }
            _argument = argument;
        }

        public string TryParsePath()
        {
            var pathArgs = _argument.Split('=');
            // Exactly one '=' is allowed: "name=C:\a=b.exe" splits into three parts and throws,
            // while "name=" gives two parts with an empty value, which is not rooted and so yields
            // null.
            if (pathArgs.Length != 2)
            {
                throw new NotSupportedException("The command line argument " + _argument + " has bad format.");
            }

            var path = pathArgs[1];

            if (Path.IsPathRooted(path))
            {
                if (!Path.HasExtension(path))
                {
                    throw new NotSupportedException("The value of the argument " + pathArgs[0] + " has no extension or is not a file path.");
                }
                // string.Equals compares ordinally and case-sensitively, so only a lowercase
                // ".exe" passes.
                if (!Path.GetExtension(path).Equals(".exe"))
                {
                    throw new NotSupportedException("The provided file " + pathArgs[0] + " has not supported extension.");
                }

                if (Path.IsPathRooted(path))
                {
                    return path;
                }
                // build path relative to the executing location
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), path);
            }

            return null;
        }
    }

    public class CommandLineParser
    {
        /// <summary>
        /// Parsing commands currently only support a single argument and an option to parse full installation path for GartevoDesktop.
        /// </summary>
        public static T Parse<T>(string[] args, string argumentName) where T : class
        {
            // Zero or several arguments return null, which Main treats as "keep the default path".
            if (args.Length != 1)
            {
                return null;
            }
            if (Constants.CommadLineArgument.BVMSDESKTOPPATH.Equals(argumentName) && typeof(T) == typeof(string))
            {
                var parser = new GartevoDesktopPathArgumentParser(args[0]);
                return parser.TryParsePath() as T;
            }
            throw new ArgumentOutOfRangeException($"The argument name {argumentName} or type {typeof(T)} is not supported.");
        }
    }
}
