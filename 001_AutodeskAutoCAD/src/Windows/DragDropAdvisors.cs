using System.Windows;
using Autodesk.AutoCAD.Windows.Features;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// What DragDropManager asks of an element that tabs are dragged from.
    /// </summary>
    internal interface IDragSourceAdvisor
    {
        UIElement SourceUI { set; }
        bool IsDraggable(UIElement element);
        UIElement GetTopContainer();
        DataObject GetDataObject(UIElement element);
        void FinishDrag(UIElement element, DragDropEffects effects);
    }

    /// <summary>
    /// What DragDropManager asks of an element that tabs are dropped on.
    /// </summary>
    internal interface IDropTargetAdvisor
    {
        UIElement TargetUI { set; }
    }

    /// <summary>
    /// The drag and drop of a tab bar's tabs: a tab that can be dragged carries its TabItemData,
    /// positions are measured in the bar, and a finished drag leaves the tabs untransformed.
    /// </summary>
    internal class TabDragDropAdvisor : IDragSourceAdvisor, IDropTargetAdvisor
    {
        readonly UIElement mTopContainer;

        public TabDragDropAdvisor(UIElement topContainer)
        {
            mTopContainer = topContainer;
        }

        public UIElement SourceUI { private get; set; }

        public UIElement TargetUI { private get; set; }

        public bool IsDraggable(UIElement element)
        {
            return (element as FrameworkElement)?.DataContext is TabItemData data && data.IsDraggable();
        }

        public UIElement GetTopContainer()
        {
            return mTopContainer;
        }

        public DataObject GetDataObject(UIElement element)
        {
            return new DataObject(typeof(TabItemData), ((FrameworkElement)element).DataContext);
        }

        public void FinishDrag(UIElement element, DragDropEffects effects)
        {
            DragDropManager.ResetRenderTransform();
        }
    }
}
