/*
 * Builds a partial AutoCAD customization (CUIX) file from a text script and then loads it. The
 * MSCUIDEMO command resolves paths from the assembly's folder and reads the script into a shared
 * static line array. It then walks the lines: "menu" lines become pull-down items under one
 * top-level menu, and "tool" lines become hidden toolbar buttons plus matching ribbon buttons,
 * grouped into panels on a single ribbon tab. The steps pass their results only through static
 * fields, so InitMembers must run before LoadScript, and LoadScript before ExecuteScript. The
 * saved file is then swapped in through command-line calls.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.IO;
using System.Collections.Specialized;
using System.Text;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.EditorInput;
using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcGe = Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.GraphicsSystem;


namespace MSCUI
{
    public class MyCommands
    {
        [DllImport("accore.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "acedCmd", ExactSpelling = false)]
        static extern int acedCmd(IntPtr vlist);

        /// <summary>
        /// Count of script lines that LoadScript stored; ExecuteScript reads only line[0] to
        /// line[nLines-1].
        /// </summary>
        private static int nLines=0;
        /// <summary>
        /// Name of the folder that holds the assembly, taken after the last backslash, e.g.
        /// "Plugins" for a folder ending in "\Plugins".
        /// </summary>
        private static string dirArmCAD = "";
        private static string keyArmCAD = "";
        private static string myCuiDir = "";
        private static string myCuiFile = "";
        private static string myScriptFile = "";
        private static string strArmCADMenuName = "";
        /// <summary>
        /// Switches every demo-dependent choice: the file name, menu group name, pop alias, top
        /// menu ID, tab name, and how many characters are cut from panel titles.
        /// </summary>
        private static bool bDemo=true;
        /// <summary>
        /// Set by the command entry point; ReloadPartialCUIFile uses it, so it only works after
        /// ArmCUIMain has run.
        /// </summary>
        private static Editor ed;
        /// <summary>
        /// Fixed buffer of maxlines slots; a script with more lines makes LoadScript throw, and the
        /// command's catch prints the error.
        /// </summary>
        private static  string[] line;
        private const int maxlines = 1000;


        /// <summary>
        /// Entry point; any exception from the three steps is written to the command line instead
        /// of escaping the command.
        /// </summary>
        [CommandMethod("MSCUIDEMO")]
        static public  void ArmCUIMain()
        {
            ed = acApp.DocumentManager.MdiActiveDocument.Editor;
            ed.WriteMessage("Building Metal Studio menu\n");
            try
            {
                InitMembers(); 
                LoadScript();   
                ExecuteScript();
            } catch (System.Exception ex)
            {
                ed.WriteMessage(ex.ToString());
            }
        }


        static void InitMembers()
        {
            // Directory of the running assembly; the CUIX file, the script and the images folder
            // are all resolved relative to it.
            myCuiDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            dirArmCAD = myCuiDir.Substring(myCuiDir.LastIndexOf("\\") + 1);
            keyArmCAD = "HKEY_CURRENT_USER\\SOFTWARE\\Cylarex\\" + dirArmCAD;
            if(bDemo)
                myCuiFile = myCuiDir + "\\MetalStudioDemo.cuix";
            else
                myCuiFile = myCuiDir + "\\MetalStudio.cuix";
            myScriptFile = myCuiDir + "\\" + "MSCUIScript.txt";
            strArmCADMenuName = "MetalStudio";
            if(bDemo)
                strArmCADMenuName += "Demo";
            if (Directory.Exists(myCuiDir) == false)
                Directory.CreateDirectory(myCuiDir);
        }

        static void LoadScript()
        {
            line = new string[maxlines];
            // The constructor used below reads UTF-16 little-endian text unless a byte order mark
            // at the start says otherwise.
            FileStream stream = File.Open(myScriptFile, FileMode.Open);
            StreamReader tr = new StreamReader(stream, Encoding.Unicode);
            nLines = 0;
            try
            {
                // Peek returns -1 only at end of stream, so blank lines are stored too.
                while (tr.Peek() >= 0)
                {
                    line[nLines++] = tr.ReadLine();
                }
            }
            finally
            {
                // Closing in finally releases the file even when a read or the array bound throws
                // midway.
                stream.Close();
            }
        }

        // splits strLine delimeted by | into strArr, returns number of tokens found
        static private int SplitString(string strLine, string[] strArr)
        {
            int count = 0;
            int i = 0;
            int iPrevious = 0;

            i = strLine.IndexOf("|", 0);
            // Stops at the first delimiter found after index 0; empty fields become empty strings,
            // e.g. "a||b" yields "a", "", "b" and returns 3.
            while (i > 0)
            {
                // strArr must be large enough; a line with more tokens than its length throws
                // IndexOutOfRangeException.
                strArr[count++] = strLine.Substring(iPrevious, i - iPrevious);
                iPrevious = i + 1;
                i = strLine.IndexOf("|", iPrevious);
            }
            strArr[count++] = strLine.Substring(iPrevious);
            return count;
        }
        
        private static void ExecuteScript()
        {
            // Opens the main customization file named by MENUNAME; it is only queried for a
            // pop-menu index when a submenu is attached.
            CustomizationSection acMenuCS = new CustomizationSection(acApp.GetSystemVariable("MENUNAME") + ".cuix");

            // Instantiate a new CustomizationSection object for the new CUI file
            CustomizationSection newCS = new CustomizationSection();
            // A distinct group name for the demo lets the two variants be told apart when loaded.
            newCS.MenuGroupName = "METALSTUDIO";
            if (bDemo)
                newCS.MenuGroupName += "DEMO";
            // Every macro created from a menu line goes into this group.
            MacroGroup mg = new MacroGroup(strArmCADMenuName, newCS.MenuGroup);

            StringCollection coll = new StringCollection();
            string popName;
            if (bDemo)
            {
                coll.Add("POP16");
                popName = "ID_MetalStudio_Demo";
            }
            else
            {
                coll.Add("POP15");
                popName = "ID_MetalStudio";
            }
            // Top-level menu; menu lines with an empty title put their items straight into it.
            PopMenu armCADPop = new PopMenu(strArmCADMenuName, coll, popName, newCS.MenuGroup);

            RibbonRoot rRoot = newCS.MenuGroup.RibbonRoot;
            RibbonPanelSourceCollection panelSources = rRoot.RibbonPanelSources;
            RibbonTabSource myTab = new RibbonTabSource(rRoot);
            myTab.Name = "MetalStudio";
            myTab.Text = "MetalStudio";
            if (bDemo)
            {
                myTab.Name = myTab.Name + "Demo";
                myTab.Text = myTab.Text + "Demo";
            }


            rRoot.RibbonTabSources.Add(myTab);
            // One buffer reused for every line; SplitString overwrites it from index 0 each time.
            string[] tokens = new string[10];
            string strMenu = "";
            string strTool = "";
            PopMenu popMenu = null;
            Toolbar tb = null;
            RibbonPanelSource rPnlSrc = null;
            RibbonRow row = null;
            RibbonRowPanel rowPanel = null;
            // Starting position of the first toolbar; CreateToolbar moves it for each later one.
            int x = 40, y = 200;
            // Buttons placed in the current ribbon row panel; it wraps to 0 after three.
            int nButtonCounter = 0;
            // Set by a toolbar separator; the ribbon separator is added only when the current row
            // panel is closed.
            bool bSeparatorNeeded = false;

            string title, strNaziv, strCmd, strMacro, strTag, strImg;
            
            string strToolbarName, strMacroID, strButtonName, strTooltip, strImages;

            for (int i = 0; i < nLines; i++)
            {
                // Layout: menu|title|name|command|macro|tag|image; lines without exactly 7 tokens
                // are skipped.
                if (line[i].StartsWith("menu"))
                {
                    if (SplitString(line[i], tokens) != 7)
                        continue;
                    title = tokens[1];
                    strNaziv = tokens[2] ;
                    strCmd = tokens[3];
                    strMacro = tokens[4];
                    strTag = tokens[5];
                    strImg = tokens[6];

                    // A change of title closes the open submenu by attaching it to the top menu.
                    // For titles A, A, B, the A submenu is attached when the first B line arrives.
                    // An empty title leaves popMenu null.
                    if (strMenu != title || strMenu == ""){
                        if (popMenu != null)
                        {
                            new PopMenuRef(popMenu, armCADPop, acMenuCS.MenuGroup.PopMenus.IndexOf(armCADPop));
                        }
                        popMenu = null;
                        if (title != "")
                            popMenu = new PopMenu(title, null, null, newCS.MenuGroup);
                        else
                            popMenu = null;
                    }
                    strMenu = title;

                    // A name shorter than two characters marks a separator rather than an item.
                    if (strNaziv.Length < 2)
                    {
                        // separator
                        if (title == "")
                            new PopMenuItem(armCADPop, -1);
                        else
                            new PopMenuItem(popMenu, -1);
                    }
                    else
                    {
                        // menu item
                        if (title == "")
                            AddMenuItem(strNaziv, strCmd, strMacro, strTag, strImg, mg, armCADPop);
                        else
                            AddMenuItem(strNaziv, strCmd, strMacro, strTag, strImg, mg, popMenu);
                    }
                }
                else if (line[i].StartsWith("tool"))
                {
                    // Tool line layout: tool|toolbar name|macro id|button name|tooltip|images; it
                    // needs exactly 6 tokens.
                    if (SplitString(line[i], tokens) != 6)
                        continue;

                    strToolbarName = tokens[1];
                    strMacroID = tokens[2] ;
                    strButtonName = tokens[3];
                    strTooltip = tokens[4];
                    strImages = tokens[5];

                    // Lines with a blank toolbar name are ignored entirely.
                    if (strToolbarName == "")
                        continue;
                    // create new Panel
                    if (strTool != strToolbarName)
                    {
                        // create toolbar
                        tb = CreateToolbar(strToolbarName, newCS, ref x, ref y);

                        nButtonCounter = 0;
                        // Before a new panel starts, the previous one is finished: its open row
                        // panel goes into its row, and the panel is registered and referenced from
                        // the tab.
                        if (rPnlSrc != null)
                        {
                            if (rowPanel != null)
                            {
                                row.Items.Add(rowPanel);
                                rowPanel = null;
                                if (bSeparatorNeeded)
                                    AddRibbonSeparator(row, rPnlSrc);
                                bSeparatorNeeded = false;
                            }
                            panelSources.Add(rPnlSrc);
                            RibbonPanelSourceReference rPnlSrcRef = new RibbonPanelSourceReference(myTab);
                            rPnlSrcRef.PanelId = rPnlSrc.ElementID;
                            // strTool still holds the previous toolbar name here, because it is
                            // updated only after this block.
                            rPnlSrcRef.ElementID = "ID_Panel_" + strTool;
                            myTab.Items.Add(rPnlSrcRef);
                        } // if (rPnlSrc != null)
                        rPnlSrc = new RibbonPanelSource(rRoot);
                        int substringSize = 15;
                        if (bDemo)
                            substringSize += 5;
                        // Cuts 15 characters, or 20 in demo mode, from the end. A 25-character
                        // name keeps 10 characters, or 5 in demo mode; a name shorter than the cut
                        // makes Substring throw.
                        rPnlSrc.Text = strToolbarName.Substring(0, strToolbarName.Length - substringSize);
                        row = new RibbonRow(rPnlSrc);
                        rPnlSrc.Items.Add(row);
                    } // if (strTool != strToolbarName)
                    strTool = strToolbarName;                  

                    // add tool to the new tab
                    if (strButtonName.Length < 2)
                    {
                        // separator
                        new ToolbarButton(tb, -1);
                        bSeparatorNeeded = true;
                    }
                    else
                    {
                        // tool item
                        AddToolbarItem(strButtonName, strMacroID, strTooltip, tb);
                        // A counter of 0 means the current row panel is full, or none exists yet,
                        // so the old one is added to the row and a fresh one is started.
                        if (nButtonCounter == 0)
                        {
                            // start new row
                            if (rowPanel != null)
                            {
                                row.Items.Add(rowPanel);
                                if (bSeparatorNeeded)
                                    AddRibbonSeparator(row, rPnlSrc);
                                bSeparatorNeeded = false;
                            }
                            // Created empty; it is added to the row only when it is closed later.
                            rowPanel = new RibbonRowPanel(row); // add rowpanel to the row at the end
                        }
                        // An images field longer than one character gives a large button without
                        // text; otherwise a small button with text. The same field is passed on as
                        // the button text.
                        RibbonButtonStyle style = strImages.Length > 1 ? RibbonButtonStyle.LargeWithoutText : RibbonButtonStyle.SmallWithText;
                        AddRibbonButtonToPanel(rowPanel, style, strImages, strMacroID);
                        // Three buttons per row panel. Buttons 1 to 3 share the first panel;
                        // button 4 finds the counter at 0 and opens a new one.
                        if (++nButtonCounter == 3)
                            nButtonCounter = 0;
                    } // end of tool item
                } // end of toolbar
            } // end of processing one line

            // Attaches the last submenu the same way as a title change does.
            if (popMenu != null)
                new PopMenuRef(popMenu, armCADPop, acMenuCS.MenuGroup.PopMenus.IndexOf(armCADPop));

            // Closes the last panel, if there is one, the same way as a toolbar change does.
            if (rPnlSrc != null)
            {
                // A pending separator is not added for the final panel.
                if (rowPanel != null)
                    row.Items.Add(rowPanel);
                panelSources.Add(rPnlSrc);
                RibbonPanelSourceReference rPnlSrcRef = new RibbonPanelSourceReference(myTab);
                rPnlSrcRef.PanelId = rPnlSrc.ElementID;
                rPnlSrcRef.ElementID = "ID_Panel_" + strTool;
                myTab.Items.Add(rPnlSrcRef);
            }
            // The file must be written before ReloadPartialCUIFile loads it from disk.
            newCS.SaveAs(myCuiFile);
            ReloadPartialCUIFile();
        } // end of ExecuteScript



        /// <summary>
        /// The macro is prefixed with ^C^C to cancel any running command. The label is the name,
        /// two tabs, then the command in parentheses. One bitmap from the images folder serves as
        /// both the small and the large image.
        /// </summary>
        static private void AddMenuItem(string strNaziv, string strCmd, string strCmndDugackiNaziv, string strTag, string strImg, MacroGroup mg, PopMenu pm)
        {
            string cmdCancel = "^C^C";
            string finalName = strNaziv + "\t\t(" + strCmd + ")";
            MenuMacro mnuMacro = new MenuMacro(mg, strNaziv, cmdCancel + strCmndDugackiNaziv, strTag);
            PopMenuItem menuItm = new PopMenuItem(mnuMacro, finalName, pm, -1);
            if (strImg.Length > 0)
            {
                menuItm.MenuMacroReference.macro.SmallImage = myCuiDir + @"\images\" + strImg + ".bmp";
                menuItm.MenuMacroReference.macro.LargeImage = myCuiDir + @"\images\" + strImg + ".bmp";
            }
        }
        static private void AddMenuItem(string strNaziv, string strCmd, string strCmndDugackiNaziv, string strTag, string strImgSmall, string strImgLarge, MacroGroup mg, PopMenu pm)
        {
            string cmdCancel = "^C^C";
            string finalName = strNaziv + "\t\t(" + strCmd + ")";
            MenuMacro mnuMacro = new MenuMacro(mg, strNaziv, cmdCancel + strCmndDugackiNaziv, strTag);
            PopMenuItem menuItm = new PopMenuItem(mnuMacro, finalName, pm, -1);
            if (strImgSmall.Length > 0)
            {
                menuItm.MenuMacroReference.macro.SmallImage = myCuiDir + @"\images\" + strImgSmall + ".bmp";
                menuItm.MenuMacroReference.macro.LargeImage = myCuiDir + @"\images\" + strImgLarge + ".bmp";
            }
        }
        /// <summary>
        /// Toolbars start hidden at the top orientation, and each call shifts the next one 16 right
        /// and 24 down. From 40,200 the first lands at 40,200 and the second at 56,224.
        /// </summary>
        static private Toolbar CreateToolbar(string strNaziv, CustomizationSection pcs, ref int x, ref int y)
        {
            Toolbar toolbar = new Toolbar(pcs.MenuGroup);
            toolbar.ToolbarOrient = ToolbarOrient.top;
            toolbar.ToolbarVisible = ToolbarVisible.hide;
            toolbar.Name = strNaziv;
            toolbar.XCoordinate = x;
            toolbar.YCoordinate = y;
            x += 16; y += 24;
            return toolbar;
        }
        /// <summary>
        /// The button runs the macro whose ID comes from the script, and its tooltip text is stored
        /// on that macro.
        /// </summary>
        static private void AddToolbarItem(string strNaziv, string strTag, string strTooltip, Toolbar tb)
        {
            ToolbarButton tbb = new ToolbarButton(tb, -1);
            tbb.Name = strNaziv;
            tbb.MacroID = strTag;
            
            ToolTip tt = tbb.MenuMacroReference.macro.ToolTip;
            tt.HasBasicContent = true;
            tt.BasicContent = strTooltip;

            tt.SetIsModified();
        }
        static private void AddRibbonButtonToRow(RibbonRow ribRow, RibbonButtonStyle style, string strNaziv, string strTag)
        {        
            RibbonCommandButton rcb = new RibbonCommandButton(ribRow);
            rcb.Text = strNaziv;
            rcb.MacroID = strTag;
            rcb.ButtonStyle = style;
            ribRow.Items.Add(rcb);
        }
        /// <summary>
        /// Each button gets its own row inside the row panel, so up to three buttons stack one
        /// above another.
        /// </summary>
        static private void AddRibbonButtonToPanel(RibbonRowPanel rowPanel, RibbonButtonStyle style, string strNaziv, string strTag)
        {
            RibbonRow row = new RibbonRow(rowPanel);

            RibbonCommandButton rcb = new RibbonCommandButton(row);
            rcb.Text = strNaziv;
            rcb.MacroID = strTag;
            rcb.ButtonStyle = style;
            row.Items.Add(rcb);
            rowPanel.Items.Add(row);
        }
        static private void AddRibbonSeparator(RibbonRow ribRow, RibbonPanelSource ribPanelSource)
        {
            RibbonSeparator rs = new RibbonSeparator(ribRow);
            ribRow.Items.Add(rs);
        }

        static private void ReloadPartialCUIFile()
        {
            // With FILEDIA at 0, CUILOAD takes the file path from the command line instead of
            // opening a dialog; it is set back to 1 afterwards.
            ed.Command("FILEDIA", "0");
            
            // Both the full and the demo groups are unloaded, so whichever was loaded before is
            // replaced.
            ed.Command("_.CUIUNLOAD", "MetalStudio");
            ed.Command("_.CUIUNLOAD", "MetalStudioDemo");
            ed.Command("_.CUILOAD", myCuiFile);
            ed.Command("FILEDIA", "1");
            // Re-selecting the current workspace by its own name re-applies it after the reload;
            // MENUBAR 1 then shows the menu bar.
            string wsName = acApp.GetSystemVariable("WSCURRENT").ToString();
            ed.Command("WSCURRENT", wsName);
            ed.Command("MENUBAR", "1");
        }  

 

    }
}
