using System;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using MSCUI;
using Xunit;

namespace MSCUI.Tests
{
    // Tests that share the console and the static state of MyCommands and of the stand-in.
    [Collection("AutoCAD")]
    public class MyPluginTests
    {
        internal static string CommandLine(Action run)
        {
            TextWriter console = Console.Out;
            StringWriter commandLine = new StringWriter();
            Console.SetOut(commandLine);
            try { run(); }
            finally { Console.SetOut(console); }
            return commandLine.ToString();
        }

        [Fact]
        public void LoadingGreetsOnTheCommandLine()
        {
            IExtensionApplication plugin = new MyPlugin();
            Assert.Contains("Metal Studio DEMO CUI Initialization\n", CommandLine(plugin.Initialize));
        }
    }
}
