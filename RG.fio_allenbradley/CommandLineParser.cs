/*
 * Maps command-line arguments of the form key:value to registered actions. Execute splits each
 * argument at its first colon, lowercases the key and calls the matching action with the rest, or
 * prints a notice for unknown keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RG.fio_allenbradley
{
    class CommandLineParser
    {
        private Dictionary<string, Action<string>> options = new Dictionary<string, Action<string>>();
        
        /// <summary>
        /// Register keys in lowercase, because Parse lowercases every key before lookup.
        /// </summary>
        public void Add(string command, Action<string> action) { options.Add(command, action); }
        
        public void Execute(string[] args)
        {
            foreach (var kvp in Parse(args))
            {
                if (options.ContainsKey(kvp.Key))
                {
                    options[kvp.Key](kvp.Value);
                }
                else
                {
                    Console.WriteLine(String.Format("Unrecognized command line option: {0} : {1}", kvp.Key, kvp.Value));
                }
            }
        }

        private Dictionary<string, string> Parse(string[] args)
        {
            var delimiter = new char[] { ':' };
            // Given "-rate:30", the key is "-rate" and the value is "30". An argument with no
            // colon yields a null value. Two arguments with the same lowercased key make
            // ToDictionary throw.
            return args.ToDictionary(
                k => k.Split(delimiter, 2)[0].ToLower(),
                v => v.Split(delimiter, 2).Count() > 1 ? v.Split(delimiter, 2)[1] : null);
        }
    }
}
