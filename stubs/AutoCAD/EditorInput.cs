// A stand-in for AutoCAD's API: the command line is the console, and the commands that the
// plug-in sends set system variables or load and unload partial customization files.
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        public void WriteMessage(string message) { Console.Write(message); }

        public void Command(params object[] parameter)
        {
            Console.WriteLine("Command: " + string.Join(" ", parameter));
            string name = parameter[0].ToString(), value = parameter[1].ToString();
            if (Application.Variables.ContainsKey(name))
                Application.Variables[name] = Convert.ChangeType(value, Application.Variables[name].GetType());
            else if (name == "_.CUILOAD")
                Application.PartialCuiFiles.Add(value);
            else if (name == "_.CUIUNLOAD")
            {
                // A group is unloaded with the file that bears its name.
                for (int i = Application.PartialCuiFiles.Count - 1; i >= 0; i--)
                    if (string.Equals(Path.GetFileNameWithoutExtension(Application.PartialCuiFiles[i].Replace('\\', '/')), value, StringComparison.OrdinalIgnoreCase))
                        Application.PartialCuiFiles.RemoveAt(i);
            }
        }
    }
}
