// A stand-in for AutoCAD's customization API: a section is kept in memory, menu and toolbar
// constructors put the new element into their owner, ribbon constructors only take their parent
// (the caller adds ribbon elements itself), and SaveAs writes the section as one XML document.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.Customization
{
    public class CustomizationSection
    {
        public CustomizationSection() { PartialCuiFiles = new StringCollection(); }

        // The main customization file: its partial files are the ones that the host has loaded.
        public CustomizationSection(string file) { PartialCuiFiles = ApplicationServices.Core.Application.PartialCuiFiles; }

        /// <summary>
        /// The file named in the string constructor is never read in this stub: the section starts
        /// empty and takes the host's list of partial files, unlike AutoCAD, which loads the
        /// section from that file.
        /// </summary>
        public StringCollection PartialCuiFiles { get; }
        public MenuGroup MenuGroup { get; } = new MenuGroup();
        public string MenuGroupName { get { return MenuGroup.Name; } set { MenuGroup.Name = value; } }

        /// <summary>
        /// Here the section is written as one plain XML document, unlike AutoCAD, whose CUIX files
        /// are zip packages.
        /// </summary>
        public void SaveAs(string file) { new XDocument(new XElement("CustomizationSection", MenuGroup.ToXml())).Save(file); }
    }

    public abstract class CustomizationElement
    {
        static int count;

        protected CustomizationElement() { ElementID = "ID_" + GetType().Name + "_" + ++count; }

        public string ElementID { get; set; }

        internal XElement ToXml() { return new XElement(GetType().Name, new XAttribute("ElementID", ElementID), Content()); }

        // The values that the caller set, as attributes, and the children.
        protected virtual object[] Content() { return new object[0]; }

        protected static XAttribute Attr(string name, object value) { return value == null ? null : new XAttribute(name, value); }

        protected static IEnumerable<XElement> Xml(IEnumerable<CustomizationElement> elements) { return elements.Select(e => e.ToXml()); }

        // An index of -1 means "at the end".
        protected void InsertInto<T>(List<T> list, int index) where T : CustomizationElement { list.Insert(index < 0 ? list.Count : index, (T)this); }
    }

    public class MenuGroup : CustomizationElement
    {
        internal readonly List<MacroGroup> MacroGroups = new List<MacroGroup>();
        internal readonly List<Toolbar> Toolbars = new List<Toolbar>();

        public string Name { get; set; }
        public List<PopMenu> PopMenus { get; } = new List<PopMenu>();
        public RibbonRoot RibbonRoot { get; } = new RibbonRoot();

        protected override object[] Content() { return new object[] { Attr("Name", Name), Xml(MacroGroups), Xml(PopMenus), Xml(Toolbars), RibbonRoot.ToXml() }; }
    }

    public class MacroGroup : CustomizationElement
    {
        readonly string name;
        internal readonly List<MenuMacro> Macros = new List<MenuMacro>();

        public MacroGroup(string name, MenuGroup menuGroup) { this.name = name; menuGroup.MacroGroups.Add(this); }

        protected override object[] Content() { return new object[] { Attr("Name", name), Xml(Macros) }; }
    }

    public class MenuMacro : CustomizationElement
    {
        readonly string name, command;

        public MenuMacro(MacroGroup macroGroup, string name, string command, string tag)
        {
            this.name = name;
            this.command = command;
            ElementID = tag;
            macroGroup.Macros.Add(this);
        }

        public string SmallImage { get; set; }
        public string LargeImage { get; set; }
        public ToolTip ToolTip { get; } = new ToolTip();

        protected override object[] Content()
        {
            return new object[] { Attr("Name", name), Attr("Command", command), Attr("SmallImage", SmallImage), Attr("LargeImage", LargeImage),
                ToolTip.IsModified ? new XElement("ToolTip", Attr("HasBasicContent", ToolTip.HasBasicContent), Attr("BasicContent", ToolTip.BasicContent)) : null };
        }
    }

    public class ToolTip
    {
        internal bool IsModified;

        public bool HasBasicContent { get; set; }
        public string BasicContent { get; set; }

        public void SetIsModified() { IsModified = true; }
    }

    public class MenuMacroReference
    {
        internal MenuMacroReference(MenuMacro macro) { this.macro = macro; }

        public MenuMacro macro { get; }
    }

    public class PopMenu : CustomizationElement
    {
        readonly string name;
        readonly StringCollection aliases;
        internal readonly List<PopMenuItem> Items = new List<PopMenuItem>();

        public PopMenu(string name, StringCollection aliases, string elementId, MenuGroup menuGroup)
        {
            this.name = name;
            this.aliases = aliases;
            if (elementId != null)
                ElementID = elementId;
            menuGroup.PopMenus.Add(this);
        }

        protected override object[] Content() { return new object[] { Attr("Name", name), aliases?.Cast<string>().Select(a => new XElement("Alias", a)), Xml(Items) }; }
    }

    public class PopMenuItem : CustomizationElement
    {
        readonly string name;
        readonly MenuMacro macro;

        // A separator.
        public PopMenuItem(PopMenu parent, int index) { InsertInto(parent.Items, index); }

        public PopMenuItem(MenuMacro macro, string name, PopMenu parent, int index) : this(parent, index)
        {
            this.macro = macro;
            this.name = name;
        }

        public MenuMacroReference MenuMacroReference => new MenuMacroReference(macro);

        protected override object[] Content() { return new object[] { Attr("Name", name), Attr("MacroID", macro?.ElementID) }; }
    }

    public class PopMenuRef : PopMenuItem
    {
        readonly PopMenu subMenu;

        public PopMenuRef(PopMenu subMenu, PopMenu parent, int index) : base(parent, index) { this.subMenu = subMenu; }

        protected override object[] Content() { return new object[] { Attr("MenuID", subMenu.ElementID) }; }
    }

    public enum ToolbarOrient { top }

    public enum ToolbarVisible { hide }

    public class Toolbar : CustomizationElement
    {
        internal readonly MenuGroup MenuGroup;
        internal readonly List<ToolbarButton> Buttons = new List<ToolbarButton>();

        public Toolbar(MenuGroup menuGroup) { MenuGroup = menuGroup; menuGroup.Toolbars.Add(this); }

        public ToolbarOrient ToolbarOrient { get; set; }
        public ToolbarVisible ToolbarVisible { get; set; }
        public string Name { get; set; }
        public int XCoordinate { get; set; }
        public int YCoordinate { get; set; }

        protected override object[] Content()
        {
            return new object[] { Attr("Name", Name), Attr("ToolbarOrient", ToolbarOrient), Attr("ToolbarVisible", ToolbarVisible),
                Attr("XCoordinate", XCoordinate), Attr("YCoordinate", YCoordinate), Xml(Buttons) };
        }
    }

    // A button without a macro is a separator.
    public class ToolbarButton : CustomizationElement
    {
        readonly Toolbar toolbar;

        public ToolbarButton(Toolbar toolbar, int index) { this.toolbar = toolbar; InsertInto(toolbar.Buttons, index); }

        public string Name { get; set; }
        public string MacroID { get; set; }

        // The macro of the section whose ElementID is MacroID.
        public MenuMacroReference MenuMacroReference =>
            new MenuMacroReference(toolbar.MenuGroup.MacroGroups.SelectMany(g => g.Macros).FirstOrDefault(m => m.ElementID == MacroID));

        protected override object[] Content() { return new object[] { Attr("Name", Name), Attr("MacroID", MacroID) }; }
    }

    public class RibbonItemsCollectionBase<T> : List<T> where T : CustomizationElement { }

    public class RibbonPanelSourceCollection : RibbonItemsCollectionBase<RibbonPanelSource> { }

    public class RibbonRoot : CustomizationElement
    {
        public RibbonPanelSourceCollection RibbonPanelSources { get; } = new RibbonPanelSourceCollection();
        public RibbonItemsCollectionBase<RibbonTabSource> RibbonTabSources { get; } = new RibbonItemsCollectionBase<RibbonTabSource>();

        protected override object[] Content() { return new object[] { Xml(RibbonPanelSources), Xml(RibbonTabSources) }; }
    }

    public class RibbonItem : CustomizationElement
    {
        public string Text { get; set; }

        protected override object[] Content() { return new object[] { Attr("Text", Text) }; }
    }

    public class RibbonTabSource : RibbonItem
    {
        public RibbonTabSource(RibbonRoot root) { }

        public string Name { get; set; }
        public RibbonItemsCollectionBase<RibbonPanelSourceReference> Items { get; } = new RibbonItemsCollectionBase<RibbonPanelSourceReference>();

        protected override object[] Content() { return new object[] { Attr("Name", Name), base.Content(), Xml(Items) }; }
    }

    public class RibbonPanelSourceReference : CustomizationElement
    {
        public RibbonPanelSourceReference(RibbonTabSource tab) { }

        public string PanelId { get; set; }

        protected override object[] Content() { return new object[] { Attr("PanelId", PanelId) }; }
    }

    // A ribbon item that holds other ribbon items.
    public abstract class RibbonItemContainer : RibbonItem
    {
        public RibbonItemsCollectionBase<RibbonItem> Items { get; } = new RibbonItemsCollectionBase<RibbonItem>();

        protected override object[] Content() { return new object[] { base.Content(), Xml(Items) }; }
    }

    public class RibbonPanelSource : RibbonItemContainer
    {
        public RibbonPanelSource(RibbonRoot root) { }
    }

    public class RibbonRow : RibbonItemContainer
    {
        public RibbonRow(RibbonItem parent) { }
    }

    public class RibbonRowPanel : RibbonItemContainer
    {
        public RibbonRowPanel(RibbonRow row) { }
    }

    public enum RibbonButtonStyle { LargeWithoutText, SmallWithText }

    public class RibbonCommandButton : RibbonItem
    {
        public RibbonCommandButton(RibbonRow row) { }

        public string MacroID { get; set; }
        public RibbonButtonStyle ButtonStyle { get; set; }

        protected override object[] Content() { return new object[] { base.Content(), Attr("MacroID", MacroID), Attr("ButtonStyle", ButtonStyle) }; }
    }

    public class RibbonSeparator : RibbonItem
    {
        public RibbonSeparator(RibbonItem parent) { }
    }
}
