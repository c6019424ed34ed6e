using System.Resources;
using System.Runtime.InteropServices;
using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcCm = Autodesk.AutoCAD.Colors;


namespace MSCUI
{
    /// <summary>
    /// Extension entry point that AutoCAD calls when the assembly is loaded and unloaded.
    /// </summary>
    public class MyPlugin : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        [DllImport("accore.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ads_queueexpr", ExactSpelling = false)]
        static extern int ads_queueexpr(byte[] command);


        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Initialize()
        {
            // Greets in the active document; when none is open while the assembly loads, there is
            // no command line to greet on.
            acApp.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("Metal Studio DEMO CUI Initialization\n");
        }

        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Terminate()
        {
            //Do plug-in application clean up here
        }

    }
    
}
