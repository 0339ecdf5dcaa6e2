/*
 * Reads program arguments of the form -name value (one or two leading dashes).
 * A name without a value is present with an empty value. Names match ignoring case.
 */
using System;
using System.Collections.Generic;

namespace Bespoke.Common
{
    /// <summary>
    /// Parses command line arguments into named values.
    /// </summary>
    public class CommandLineParser
    {
        #region Private Fields

        private Dictionary<string, string> mArguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Constructor

        /// <summary>
        /// Parses the given arguments.
        /// </summary>
        /// <param name="args">The program's arguments.</param>
        public CommandLineParser(string[] args)
        {
            Assert.ParamIsNotNull("args", args);

            string name = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("-"))
                {
                    name = arg.TrimStart('-');
                    mArguments[name] = string.Empty;
                }
                else if (name != null)
                {
                    mArguments[name] = arg;
                    name = null;
                }
                else
                {
                    throw new ArgumentException("Argument without a name: " + arg);
                }
            }
        }

        #endregion

        #region Arguments

        /// <summary>
        /// Gets the value given for the named argument.
        /// </summary>
        /// <param name="name">The argument name, without its leading dash.</param>
        public string this[string name]
        {
            get { return mArguments[name]; }
        }

        /// <summary>
        /// Gets whether the named argument was given.
        /// </summary>
        /// <param name="name">The argument name, without its leading dash.</param>
        /// <returns>true if the argument was given.</returns>
        public bool ContainsKey(string name)
        {
            return mArguments.ContainsKey(name);
        }

        #endregion
    }
}
