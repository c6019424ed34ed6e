// A stand-in for AutoCAD's API: the host's active document (null when none is open), its
// system variables and the partial customization files that it has loaded.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        internal static readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "MENUNAME", "acad" }, { "WSCURRENT", "Drafting & Annotation" }, { "FILEDIA", 1 }, { "MENUBAR", 0 }
        };

        internal static readonly StringCollection PartialCuiFiles = new StringCollection();

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name) { return Variables[name]; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; } = new Document();
    }

    public class Document
    {
        public Editor Editor { get; } = new Editor();
    }
}
