/*
 * Picks an example class by the first argument, matched without regard to case, and calls its
 * static Run with the remaining arguments. An unknown or missing name lists the choices and
 * returns 1.
 */
using System;
using System.Linq;

namespace Examples
{
    /// <summary>Runs the example named by the first argument: the static class Examples.&lt;name&gt; and its Run(string[]).</summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Type example = args.Length == 0 ? null : typeof(Program).Assembly.GetType("Examples." + args[0], false, true);
            if (example == null)
            {
                // Static classes are both abstract and sealed, so this lists only static classes
                // that have a public Run.
                Console.WriteLine("Examples: " + String.Join(", ", typeof(Program).Assembly.GetTypes()
                    .Where(t => t.GetMethod("Run") != null && t.IsAbstract && t.IsSealed).Select(t => t.Name)));
                return 1;
            }
            example.GetMethod("Run").Invoke(null, new object[] { args.Skip(1).ToArray() });
            return 0;
        }
    }
}
