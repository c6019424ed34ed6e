/*
 * These tests check the plug-in by capturing what it writes to the console and by reading back the
 * customization file that MSCUIDEMO saves. RunMSCUIDEMO writes a script beside the plug-in's
 * assembly, deletes any earlier output, runs ArmCUIMain and parses the saved file's MenuGroup. The
 * assertions then find menus, toolbars and ribbon parts by name, alias or ElementID, and they
 * compare the references between those parts. Console.Out and the active document are static, so
 * each test restores them before it ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Runtime;
using Xunit;
using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MSCUI.Tests
{
    // Tests that share the console and the static state of MyCommands and of the stand-in.
    [Collection("AutoCAD")]
    public class MyPluginTests
    {
        static readonly string pluginDir = Path.GetDirectoryName(typeof(MyCommands).Assembly.Location);

        /// <summary>
        /// The buffer replaces Console.Out only while run executes. The finally block restores the
        /// console even when run throws, so a failing call cannot leave later tests writing into a
        /// dead buffer.
        /// </summary>
        static string CommandLine(Action run)
        {
            TextWriter console = Console.Out;
            StringWriter commandLine = new StringWriter();
            Console.SetOut(commandLine);
            try { run(); }
            finally { Console.SetOut(console); }
            return commandLine.ToString();
        }

        // Writes the script beside the plug-in's DLL (the runner may shadow-copy it), runs
        // MSCUIDEMO and returns the saved file's menu group, or null when nothing was saved.
        internal static XElement RunMSCUIDEMO(params string[] script)
        {
            // The script is written as UTF-16; the shipped-script test reads its script with the
            // same encoding.
            File.WriteAllLines(Path.Combine(pluginDir, "MSCUIScript.txt"), script, Encoding.Unicode);
            string cuix = Path.Combine(pluginDir, "MetalStudioDemo.cuix");
            // The file is deleted first, so a null result means that this run saved nothing and
            // not that an earlier test left a file behind. File.Delete does nothing when the file
            // is absent.
            File.Delete(cuix);
            CommandLine(MyCommands.ArmCUIMain);
            return File.Exists(cuix) ? XElement.Load(cuix).Element("MenuGroup") : null;
        }

        /// <summary>
        /// Single throws when no element or more than one element matches, so a duplicated name
        /// fails the test as well.
        /// </summary>
        static XElement Named(XElement group, string element, string name)
        {
            return group.Descendants(element).Single(e => (string)e.Attribute("Name") == name);
        }

        [Fact]
        public void LoadingGreetsOnTheCommandLine()
        {
            IExtensionApplication plugin = new MyPlugin();
            Assert.Contains("Metal Studio DEMO CUI Initialization\n", CommandLine(plugin.Initialize));

            var document = acApp.DocumentManager.MdiActiveDocument;
            // With no active document, Initialize must write nothing. The document is restored in
            // finally because DocumentManager is static and the other tests share it.
            acApp.DocumentManager.MdiActiveDocument = null;
            try { Assert.Equal("", CommandLine(plugin.Initialize)); }
            finally { acApp.DocumentManager.MdiActiveDocument = document; }
        }

        [Fact]
        public void MSCUIDEMOBuildsSavesAndReloadsTheShippedScript()
        {
            XElement group = RunMSCUIDEMO(File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Shipped", "MSCUIScript.txt"), Encoding.Unicode));

            XElement top = group.Elements("PopMenu").Single(m => (string)m.Element("Alias") == "POP16");
            XElement draw = Named(group, "PopMenu", "Draw");
            Assert.Equal((string)draw.Attribute("ElementID"), (string)top.Element("PopMenuRef").Attribute("MenuID"));
            Assert.Equal("Rebuild menu\t\t(MSCUIDEMO)", (string)top.Element("PopMenuItem").Attribute("Name"));
            // The null entry is the separator: an item built without a macro gets no MacroID
            // attribute.
            Assert.Equal(new[] { "ID_MSLine", null, "ID_MSCircle" }, draw.Elements().Select(i => (string)i.Attribute("MacroID")));

            Assert.Equal(new[] { "Line", "Circle", null, "Rebuild menu", "Line" },
                Named(group, "Toolbar", "Draw MetalStudio Toolbar").Elements().Select(b => (string)b.Attribute("Name")));
            Assert.Equal("Draws a circle", (string)Named(group, "MenuMacro", "Circle").Element("ToolTip").Attribute("BasicContent"));

            XElement tab = Named(group, "RibbonTabSource", "MetalStudioDemo");
            XElement panel = group.Descendants("RibbonPanelSource").Single();
            Assert.Equal((string)panel.Attribute("ElementID"), (string)tab.Elements().Single().Attribute("PanelId"));
            Assert.Equal("Draw", (string)panel.Attribute("Text"));
            Assert.Equal(new[] { 3, 1 }, panel.Descendants("RibbonRowPanel").Select(p => p.Descendants("RibbonCommandButton").Count()));

            // After the save, the main section's partial files must hold exactly one path: the
            // saved file, joined to the plug-in folder with a backslash.
            Assert.Equal(new[] { pluginDir + "\\MetalStudioDemo.cuix" },
                new CustomizationSection(acApp.GetSystemVariable("MENUNAME") + ".cuix").PartialCuiFiles.Cast<string>());
        }

        [Fact]
        public void MSCUIDEMOAttachesTheLastSubmenuSavesWithoutToolsAndSeparatesRibbonButtons()
        {
            // The Draw submenu comes from the last menu line and is still attached to the POP16
            // menu. With no tool lines, no ribbon panel is made.
            XElement group = RunMSCUIDEMO("menu||Rebuild menu|MSCUIDEMO|MSCUIDEMO|ID_MSCuiDemo|", "menu|Draw|Line|LINE|_LINE|ID_MSLine|");
            Assert.NotNull(group);
            XElement top = group.Elements("PopMenu").Single(m => (string)m.Element("Alias") == "POP16");
            Assert.Equal((string)Named(group, "PopMenu", "Draw").Attribute("ElementID"), (string)top.Element("PopMenuRef")?.Attribute("MenuID"));
            Assert.Empty(group.Descendants("RibbonPanelSource"));

            group = RunMSCUIDEMO("menu|Draw|Line|LINE|_LINE|ID_MSLine|", "tool|Lines MetalStudio Toolbar|ID_MSLine|Line|Draws a line|",
                "tool|Lines MetalStudio Toolbar||-||", "tool|More MetalStudio Toolbar|ID_MSLine|Line|Draws a line|");
            // The "-" button of the Lines toolbar must appear in the first panel's row as a
            // RibbonSeparator, after the row panel that holds the Line button.
            Assert.Equal(new[] { "RibbonRowPanel", "RibbonSeparator" },
                group.Descendants("RibbonPanelSource").First().Element("RibbonRow").Elements().Select(e => e.Name.LocalName));
            // Each toolbar gets one panel reference, in script order, with the ID "ID_Panel_"
            // followed by the toolbar's name.
            Assert.Equal(new[] { "ID_Panel_Lines MetalStudio Toolbar", "ID_Panel_More MetalStudio Toolbar" },
                Named(group, "RibbonTabSource", "MetalStudioDemo").Elements().Select(r => (string)r.Attribute("ElementID")));
        }
    }
}
