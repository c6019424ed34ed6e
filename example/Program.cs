// Does AutoCAD's part, and no more: loads the plug-in as NETLOAD does, then runs the commands
// typed at the command line, one a line, until the end of input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;

class Program
{
    static void Main()
    {
        // The plug-in is loaded from the folder of this executable, not from the working
        // directory, so MSCUI.dll has to sit beside it.
        Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MSCUI.dll"));
        // Every concrete IExtensionApplication type is created through its parameterless
        // constructor and initialized before the first command is read; a type without such a
        // constructor makes CreateInstance throw.
        IExtensionApplication[] applications = plugin.GetTypes()
            .Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract)
            .Select(t => (IExtensionApplication)Activator.CreateInstance(t)).ToArray();
        foreach (IExtensionApplication application in applications)
            application.Initialize();

        // Only static methods, public or not, that carry CommandMethod count as commands.
        MethodInfo[] commands = plugin.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
            .Where(m => m.GetCustomAttribute<CommandMethodAttribute>() != null).ToArray();
        string typed;
        // A prompt is written before every read, including the read that meets end of input, which
        // is why a newline follows the loop.
        for (Console.Write("Command: "); (typed = Console.ReadLine()) != null; Console.Write("Command: "))
        {
            string name = typed.Trim();
            // Redirected input is not shown on the console, so the name is echoed after the prompt
            // to keep the transcript readable.
            if (Console.IsInputRedirected)
                Console.WriteLine(name);
            if (name == "")
                continue;
            // Names match GlobalName without regard to case, so "mscuidemo" runs MSCUIDEMO; when
            // two methods share a name, the first one found wins.
            MethodInfo command = commands.FirstOrDefault(m => string.Equals(m.GetCustomAttribute<CommandMethodAttribute>().GlobalName, name, StringComparison.OrdinalIgnoreCase));
            if (command == null)
                Console.WriteLine("Unknown command: " + name);
            else
                command.Invoke(null, null);
        }
        Console.WriteLine();
        // Terminate runs only after end of input, in the same order as Initialize.
        foreach (IExtensionApplication application in applications)
            application.Terminate();
    }
}
