/*
 * Calls rason2pbi's entry point through reflection with incomplete or wrong argument sets, and
 * checks that each set prints its own message together with the usage text and creates no output
 * folder.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Rason2pbi.Tests
{
    public class ArgsTests
    {
        // Runs rason2pbi's Main in this process and returns what it printed.
        static string Run(params string[] args)
        {
            // Main is found as a static non-public method, and Invoke passes the whole string
            // array as its single argument.
            MethodInfo main = Assembly.Load("rason2pbi").GetType("rason2pbi.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            TextWriter old = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            // The finally restores the console writer even when Main throws, so later output goes
            // back to the real console.
            try { main.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(old); }
            return sw.ToString();
        }

        [Theory]
        [InlineData("Too few arguments.")]
        [InlineData("RASON File not specified.", "-t", "tok")]
        [InlineData("RASON token not specified.", "-r", "model.json")]
        [InlineData("Unable to locate RASON models at", "-r", "no-such-dir/model.json", "-t", "tok", "-o", "argsOut")]
        public void ArgumentProblemsPrintUsageAndBuildNothing(string message, params string[] args)
        {
            string printed = Run(args);
            Assert.Contains(message, printed);
            Assert.Contains("Usage: rason2pbi", printed);
            // "argsOut" is a relative path, so this checks the current directory; only the last
            // case names that folder.
            Assert.False(Directory.Exists("argsOut"));
        }
    }
}
