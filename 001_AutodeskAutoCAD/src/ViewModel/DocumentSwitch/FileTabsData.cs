using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.UserControls;
using Autodesk.AutoCAD.Windows.Features;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// A drawing's file tab: its title is the drawing's name, and choosing it makes the drawing
    /// active.
    /// </summary>
    internal class WindowData : TabItemData
    {
        public WindowData(Document document)
        {
            Document = document;
            Title = document.Name;
        }

        public Document Document { get; }

        /// <summary>
        /// The drawing's window.
        /// </summary>
        public Autodesk.AutoCAD.Windows.Window DocWindow => Document.Window;

        public override double GetTabItemWidth() => LayoutSwitchControl.GetTabItemWidth(Title);

        public override bool IsDraggable() => true;

        protected override void SetSelected(bool value)
        {
            if (value)
                Application.DocumentManager.MdiActiveDocument = Document;
        }
    }

    /// <summary>
    /// The file tabs: a tab for each open drawing, in the order the user gives them, kept around
    /// the active drawing.
    /// </summary>
    internal class FileTabsData : CollectionTabsData
    {
        public static FileTabsData Instance { get; } = new FileTabsData();

        /// <summary>
        /// Set while tabs are being reordered, so the drawing list stays open through it.
        /// </summary>
        public static bool DisableCurrentWindowBinding { get; set; }

        FileTabsData()
        {
            // The drawings already open get their tabs, the active one selected.
            foreach (Document document in Application.DocumentManager)
                UpdateTabs(TabAction.Add, new WindowData(document));
            Select(Application.DocumentManager.MdiActiveDocument);
            Application.DocumentManager.DocumentCreated += (sender, e) => UpdateTabs(TabAction.AddShowNew, new WindowData(e.Document));
            Application.DocumentManager.DocumentToBeDestroyed += (sender, e) =>
            {
                WindowData data = Find(e.Document);
                if (data != null)
                    UpdateTabs(TabAction.Delete, data);
            };
            Application.DocumentManager.DocumentActivated += (sender, e) => Select(e.Document);
        }

        void Select(Document document)
        {
            WindowData data = Find(document);
            if (data == null)
                return;
            data.IsSelected = true;
            foreach (TabItemData other in DropDownCollection)
            {
                if (other != data)
                    other.IsSelected = false;
            }
            UpdateTabs(TabAction.Activate, data);
        }

        WindowData Find(Document document)
        {
            return DropDownCollection.OfType<WindowData>().FirstOrDefault(data => data.Document == document);
        }

        /// <summary>
        /// A drawing tab can be dropped on another drawing tab, or at the end of the bar.
        /// </summary>
        public bool IsDropAllowed(FrameworkElement dragged, FrameworkElement target)
        {
            return dragged?.DataContext is WindowData && (target == null || (target.DataContext is WindowData && target != dragged));
        }

        /// <summary>
        /// Moves the dragged tabs, in their order, to the index among the shown tabs, and the
        /// drawing list with them; the first becomes the active drawing when select is set.
        /// </summary>
        public void DropTab(List<TabItemData> items, int index, bool select)
        {
            if (items.Count == 0)
                return;
            DisableCurrentWindowBinding = true;
            try
            {
                var tabs = TabsCollection;
                index = Math.Max(0, Math.Min(index, tabs.Count - items.Count));
                foreach (TabItemData item in items)
                    tabs.Remove(item);
                for (int i = 0; i < items.Count; i++)
                    tabs.Insert(Math.Min(index + i, tabs.Count), items[i]);

                int dropDownIndex = index < tabs.Count - items.Count ? DropDownCollection.IndexOf(tabs[index + items.Count]) : DropDownCollection.Count;
                foreach (TabItemData item in items)
                {
                    int at = DropDownCollection.IndexOf(item);
                    if (at < dropDownIndex)
                        dropDownIndex--;
                    DropDownCollection.RemoveAt(at);
                }
                for (int i = 0; i < items.Count; i++)
                    DropDownCollection.Insert(Math.Min(dropDownIndex + i, DropDownCollection.Count), items[i]);

                if (select)
                    items[0].IsSelected = true;
            }
            finally
            {
                DisableCurrentWindowBinding = false;
            }
        }
    }

    /// <summary>
    /// Where a dragged file tab stays a tab: the bar's band on the screen, in pixels; dragged
    /// above or below it, the drawing's window floats out.
    /// </summary>
    internal static class FloatingFrameDragDropManager
    {
        public static Rect GetDragDropBound()
        {
            FrameworkElement bar = DocumentSwitchServices.DocumentSwitchControl;
            if (bar == null || !bar.IsVisible || PresentationSource.FromVisual(bar) == null)
                return Rect.Empty;
            return new Rect(bar.PointToScreen(new Point(0, 0)), bar.PointToScreen(new Point(bar.ActualWidth, bar.ActualHeight)));
        }
    }
}
