/*
 * Builds a two-way binding from a FrameworkElement's attached LivePreviewBindings.Target property
 * to a named common property of the current selection, sourced from the application's UIBindings
 * object. The constructor fixes the path, and ProvideValue checks the target before returning the
 * binding's own provided value.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.LivePreview
{
    /// <summary>
    ///  MarkupExtension used to bind on the current selection set's commonproperties
    ///  Should be used in combination with LivePreviewBindings.Target <see cref="LivePreviewBindings"/> attached property
    /// </summary>
    public class SelectionPreviewBinding : MarkupExtension
    {
        public SelectionPreviewBinding(string propertyName)
        {
            // For example, "Color" gives Collections.Selection.CommonProperties.Color; setting
            // Path later replaces it.
            Path = string.Format("Collections.Selection.CommonProperties.{0}", propertyName);
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget targetProvider = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (targetProvider == null)
                return null;

            // Bind only with LivePreviewBindings.Target attached property
            if (targetProvider.TargetProperty != LivePreviewBindings.TargetProperty)
                throw new NotSupportedException("PreviewBinding can only apply on attached property LivePreview.Target");

            if (!(targetProvider.TargetObject is FrameworkElement))
                throw new NotSupportedException("PreviewBinding can only apply on FrameworkElement");

            Binding binding = new Binding(Path);
            binding.Source = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings;
            // Two-way mode sends values written to Target back to the selection's property.
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = Converter;

            // The binding's own ProvideValue yields the expression installed on Target.
            return binding.ProvideValue(serviceProvider);
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
    }
}
