// Stand-in for AutoCAD's .NET API (palettes, status bar and ribbon): plain holders of what is set
// on them. A bubble window is written to standard output. There is no ribbon, which is WPF:
// ComponentManager.Ribbon stays null.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Input;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles { ShowPropertiesMenu = 1, ShowAutoHideButton = 2, ShowCloseButton = 4 }

    [Flags]
    public enum DockSides { Left = 1, Right = 2, Top = 4, Bottom = 8 }

    public class PaletteSet
    {
        /// <summary>
        /// The tool id is not kept here; AutoCAD uses it to restore the palette set's size and
        /// placement.
        /// </summary>
        public PaletteSet(string name, Guid toolId) { Name = name; }

        public string Name { get; set; }
        public PaletteSetStyles Style { get; set; }
        public Icon Icon { get; set; }
        public Size MinimumSize { get; set; }
        public Size Size { get; set; }
        public DockSides DockEnabled { get; set; }
        public bool Visible { get; set; }

        readonly Dictionary<string, Control> palettes = new Dictionary<string, Control>();
        /// <summary>
        /// Add only stores the control here, where AutoCAD shows it as a new tab of the palette
        /// set.
        /// </summary>
        public void Add(string name, Control control) => palettes[name] = control;
    }

    public enum IconType { Info }

    public class TrayItemBubbleWindowClosedEventArgs : EventArgs { }

    public class TrayItemBubbleWindow
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Text2 { get; set; }
        public IconType IconType { get; set; }
        public event EventHandler<TrayItemBubbleWindowClosedEventArgs> Closed;

        internal void Close() => Closed?.Invoke(this, new TrayItemBubbleWindowClosedEventArgs());
    }

    public class TrayItem
    {
        readonly List<TrayItemBubbleWindow> shown = new List<TrayItemBubbleWindow>();

        public void ShowBubbleWindow(TrayItemBubbleWindow window)
        {
            shown.Add(window);
            Console.WriteLine(window.Title + ": " + window.Text);
        }

        public void CloseBubbleWindows()
        {
            foreach (TrayItemBubbleWindow window in shown) window.Close();
            shown.Clear();
        }
    }

    public class StatusBar
    {
        public List<TrayItem> TrayItems { get; } = new List<TrayItem>();
        public void Update() { }
    }
}

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon => null;
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public RibbonTab FindTab(string id) => Tabs.Find(tab => tab.Id == id);
    }

    public class RibbonTab
    {
        public string Title { get; set; }
        public string Id { get; set; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public RibbonButton DialogLauncher { get; set; }
        public List<RibbonButton> Items { get; } = new List<RibbonButton>();
    }

    public enum RibbonItemSize { Standard, Large }

    /// <summary>
    /// The image and the orientation, WPF types in the ribbon, are held as objects.
    /// </summary>
    public class RibbonButton
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string Id { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public object LargeImage { get; set; }
        public object Orientation { get; set; }
        public RibbonItemSize Size { get; set; }
        public ICommand CommandHandler { get; set; }
        public object CommandParameter { get; set; }
    }
}
