/*
 * DependencyPropertySynch keeps a WPF dependency property bound across object cloning. As a markup
 * value it returns whatever the binding's own ProvideValue gives. When a watched object reports a
 * clone, the same binding is applied again to the clone's property.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class DependencyPropertySynch : PropertySynchBase
    {
        public DependencyPropertySynch(DependencyObject targetObj,
            DependencyProperty targetProperty, BindingBase binding)
            : base(targetObj, targetProperty, binding)
        {   }
        public override object? ProvideValue(IServiceProvider serviceProvider)
        {
            // BindingBase derives from MarkupExtension, so this cast holds for any binding stored
            // in the base class.
            return ((MarkupExtension)Binding).ProvideValue(serviceProvider);
        }
        public override void OnObjectCloned(ObjectClonedEventArgs e)
        {
            if (e is not null)
            {
                if (e.Target is DependencyObject DO)
                {
                    // The binding is applied again only when the clone is a DependencyObject and
                    // the stored property is a DependencyProperty; otherwise nothing happens.
                    if (Property is DependencyProperty DP)
                    {
                        _ = BindingOperations.SetBinding(DO, DP, Binding);
                    }
                }
            }
        }
    }
}
