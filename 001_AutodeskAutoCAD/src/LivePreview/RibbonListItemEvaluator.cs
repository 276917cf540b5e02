/*
 * Picks, for a hovered element inside a ribbon list, the binding that receives the preview and the
 * binding that supplies the value. The generic evaluator first narrows the element to its
 * enclosing ListItem_Type container. It then looks up a binding named CommandHandlerBinding on the
 * owning ribbon item and one named CurrentBinding on the list item, and falls back to a binding on
 * the item's command. The value is the element's data context. The colour variant instead uses the
 * current colour binding of the enclosing ColorComboBox and prefers a colour entry's QuadatorColor
 * as the value.
 */
using System.Windows;
using System.Windows.Data;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using Autodesk.Internal.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Colors;
using RibbonCommandItem = Autodesk.Windows.RibbonCommandItem;
using RibbonItem = Autodesk.Windows.RibbonItem;

namespace Autodesk.AutoCAD.LivePreview
{
    // List
    class RibbonListItemEvaluator<RibbonListItem_Type, ListItem_Type> : RibbonContextEvaluatorBase<RibbonListItem_Type>
        where RibbonListItem_Type : RibbonItem
        where ListItem_Type : FrameworkElement
    {
        public RibbonListItemEvaluator(IPreviewContextProvider provider)
            : base(provider)
        { }
        protected override FrameworkElement GetEffectiveElement(FrameworkElement inputElement)
        {
            return GetContainer<ListItem_Type>(inputElement) as FrameworkElement; 
        }

        protected override BindingBase GetTargetBinding(FrameworkElement element, RibbonListItem_Type item)
        {
            BindingBase targetbinding = null;
            // The data context can be a ribbon item other than the list item passed in, so both
            // are checked.
            RibbonItem ribbonItem = element.DataContext as RibbonItem;

            if (ribbonItem != null)
            {
                   targetbinding = GetBinding(ribbonItem, "CommandHandlerBinding", true);
            }

                BindingBase bindingbase = GetBinding(item, "CurrentBinding", true);

                // When both bindings are found, no target is returned, so the element gets no
                // preview target.
                if ((targetbinding != null) && (bindingbase != null))
                {
                    return null;
                }

                // A plain Binding goes through GetOneWayBinding, while other BindingBase kinds
                // such as MultiBinding are returned unchanged.
                if (targetbinding is Binding)
                {
                    return GetOneWayBinding(targetbinding as Binding);
                }
                else if (targetbinding != null)
                {
                    return targetbinding;
                }
                else if(bindingbase != null) 
                {
                    return bindingbase;
                }
                
            // Reached only when neither binding was found; ribbonItem may be null here, and
            // GetCommandContext then returns null.
            return GetCommandContext(ribbonItem);
        }
        /// <summary>
        /// Prefers a RibbonCommandItem's CommandHandler, then the item itself if it implements
        /// ICommand, and returns null when there is neither.
        /// </summary>
        private Binding GetCommandContext(RibbonItem ribbonItem)
        {
            System.Windows.Input.ICommand command = null;
            var cmdItem = ribbonItem as RibbonCommandItem;
            if (cmdItem != null)
            {
                command = cmdItem.CommandHandler;
            }
            if (command == null)
            {
                command = ribbonItem as System.Windows.Input.ICommand;
            }
            if (command != null)
            {
                return CreateSourceBinding(command);
            }
            return null;
        }
        protected override BindingBase GetValueBinding(FrameworkElement element, RibbonListItem_Type item)
        {
            return CreateSourceBinding(element.DataContext);
        }
    }
    class RibbonColorItemEvaluator : RibbonListItemEvaluator<RibbonCompositeItem, ListBoxItem>
    {
        public RibbonColorItemEvaluator(IPreviewContextProvider provider)
            : base(provider)
        { }
        protected override BindingBase GetTargetBinding(FrameworkElement element, RibbonCompositeItem item)
        {
            ColorComboBox comboBox = GetContainer<ColorComboBox>(element);

            // Without an enclosing ColorComboBox there is no colour target to preview.
            if (comboBox == null)
            {
                return null;
            }
            return BindingOperations.GetBindingBase(comboBox, ColorComboBox.CurrentColorProperty);
        }

        protected override BindingBase GetValueBinding(FrameworkElement element, RibbonCompositeItem item)
        {
            // Colour entries supply their QuadatorColor, and any other data context is used as it
            // is.
            ColorItem colorItem = element.DataContext as ColorItem;
            if (colorItem != null)
            {
                return CreateSourceBinding(colorItem.QuadatorColor);
            }
            return CreateSourceBinding(element.DataContext);
        }
    }

    
}
