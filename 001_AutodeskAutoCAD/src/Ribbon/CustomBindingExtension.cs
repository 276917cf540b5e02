/*
 * Wraps a binding given in XAML and, when the parser asks for a value, picks a synchronizer by the
 * kind of target property: a dependency property or a plain reflected property. That synchronizer
 * then supplies the value, and any other target property kind throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Reflection;

namespace Autodesk.AutoCAD.Ribbon
{
	/// <summary>
	/// Provides support for binding. typically applying WPF DataBinding for setting Ribbon component properties.
	/// </summary>
	[ContentProperty("Binding")]
	public class CustomBindingExtension : MarkupExtension
	{
		/// <summary>
		/// Set by each ProvideValue call, so only the most recent target's synchronizer is kept.
		/// </summary>
		private PropertySynchBase mPropertySynch;

		public CustomBindingExtension()
		{
		}

		public CustomBindingExtension(object binding)
		{
		  // An argument that is not a BindingBase leaves Binding null, which makes ProvideValue
		  // throw.
		  this.Binding = binding as BindingBase;
		}

		public BindingBase Binding { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
    {
      IProvideValueTarget target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
      if (target == null)
      {
	      // With no IProvideValueTarget service there is no target to bind, so null is returned.
	      return null;
      }
      if (Binding == null)
      {
	      throw new NotSupportedException("CustomBindingExtension is not in correct usage.");
      }
      if (target.TargetProperty is DependencyProperty)
      {
	      this.mPropertySynch = new DependencyPropertySynch(target.TargetObject as DependencyObject, target.TargetProperty as DependencyProperty, Binding);
      }
      else if (target.TargetProperty is PropertyInfo)
      {
	      this.mPropertySynch = new NormalPropertySynch(target.TargetObject, target.TargetProperty as PropertyInfo, Binding);
      }
      else
      {
	      throw new NotSupportedException("CustomBindingExtension is not in correct usage.");
      }
      return this.mPropertySynch.ProvideValue(serviceProvider);
		}
	}
}
