/*
 * Holds the settings edited by the input search options dialog as WPF dependency properties, so
 * the dialog's controls can bind to them two-way. It also holds an ordered, observable list of
 * named content items, each with an on/off flag. SearchOptionsDialog creates one instance and
 * exposes it through its Options property. After OK, the values the dialog range-checks are
 * MisTypeTimes (1 to 50) and DelayTime (100 to 10000). As a DependencyObject, an instance may only
 * be read or written on the thread that created it.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	/// <summary>
	/// None of the properties is registered with metadata, so every bool starts false and both
	/// shorts start at 0 until a caller or binding sets them.
	/// </summary>
	public class DlgSearchOptions : DependencyObject
	{
		public bool AutoComplete
		{
			get
			{
				return (bool)base.GetValue(DlgSearchOptions.AutoCompleteProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.AutoCompleteProperty, value);
			}
		}

		public bool AutoCorrect
		{
			get
			{
				return (bool)base.GetValue(DlgSearchOptions.AutoCorrectProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.AutoCorrectProperty, value);
			}
		}

		public bool SupportAutoCorrect
		{
			get
			{
				return (bool)base.GetValue(DlgSearchOptions.SupportAutoCorrectProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.SupportAutoCorrectProperty, value);
			}
		}

		public bool RememberMisType
		{
			get
			{
				return (bool)base.GetValue(DlgSearchOptions.RememberMisTypeProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.RememberMisTypeProperty, value);
			}
		}

		/// <summary>
		/// Typed short to match the registration; SetValue rejects a boxed value of any other type,
		/// so bindings must produce a short.
		/// </summary>
		public short MisTypeTimes
		{
			get
			{
				return (short)base.GetValue(DlgSearchOptions.MisTypeTimesProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.MisTypeTimesProperty, value);
			}
		}

		public bool DisplaySysvar
		{
			get
			{
				return (bool)base.GetValue(DlgSearchOptions.DisplaySysvarProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.DisplaySysvarProperty, value);
			}
		}

		public bool SeparateSysvar
		{
			get
			{
				return (bool)base.GetValue(DlgSearchOptions.SeparateSysvarProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.SeparateSysvarProperty, value);
			}
		}

		public bool MidString
		{
			get
			{
				return (bool)base.GetValue(DlgSearchOptions.MidStringProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.MidStringProperty, value);
			}
		}

		/// <summary>
		/// Also a short; the dialog accepts only 100 to 10000 here before it closes with OK.
		/// </summary>
		public short DelayTime
		{
			get
			{
				return (short)base.GetValue(DlgSearchOptions.DelayTimeProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.DelayTimeProperty, value);
			}
		}

		public bool SortByUsage
		{
			get
			{
				return (bool)base.GetValue(DlgSearchOptions.SortByUsageProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.SortByUsageProperty, value);
			}
		}

		public bool SearchContent
		{
			get
			{
				return (bool)base.GetValue(DlgSearchOptions.SearchContentProperty);
			}
			set
			{
				base.SetValue(DlgSearchOptions.SearchContentProperty, value);
			}
		}

		/// <summary>
		/// The collection reference is fixed for the object's life; callers add, remove and reorder
		/// items in place, and the Move calls in the dialog raise change notifications that a bound
		/// list box follows.
		/// </summary>
		public ObservableCollection<DlgSearchOptions.ContentItem> ContentItems
		{
			get
			{
				return this.mContentItems;
			}
		}

		/// <summary>
		/// Each registration names the CLR wrapper above, and XAML bindings resolve through these
		/// static fields, so a name and its wrapper must stay in step.
		/// </summary>
		public static readonly DependencyProperty AutoCompleteProperty = DependencyProperty.Register("AutoComplete", typeof(bool), typeof(DlgSearchOptions));

		public static readonly DependencyProperty AutoCorrectProperty = DependencyProperty.Register("AutoCorrect", typeof(bool), typeof(DlgSearchOptions));

		public static readonly DependencyProperty SupportAutoCorrectProperty = DependencyProperty.Register("SupportAutoCorrect", typeof(bool), typeof(DlgSearchOptions));

		public static readonly DependencyProperty RememberMisTypeProperty = DependencyProperty.Register("RememberMisType", typeof(bool), typeof(DlgSearchOptions));

		public static readonly DependencyProperty MisTypeTimesProperty = DependencyProperty.Register("MisTypeTimes", typeof(short), typeof(DlgSearchOptions));

		public static readonly DependencyProperty DisplaySysvarProperty = DependencyProperty.Register("DisplaySysvar", typeof(bool), typeof(DlgSearchOptions));

		public static readonly DependencyProperty SeparateSysvarProperty = DependencyProperty.Register("SeparateSysvar", typeof(bool), typeof(DlgSearchOptions));

		public static readonly DependencyProperty MidStringProperty = DependencyProperty.Register("MidString", typeof(bool), typeof(DlgSearchOptions));

		public static readonly DependencyProperty DelayTimeProperty = DependencyProperty.Register("DelayTime", typeof(short), typeof(DlgSearchOptions));

		public static readonly DependencyProperty SortByUsageProperty = DependencyProperty.Register("SortByUsage", typeof(bool), typeof(DlgSearchOptions));

		public static readonly DependencyProperty SearchContentProperty = DependencyProperty.Register("SearchContent", typeof(bool), typeof(DlgSearchOptions));

		private ObservableCollection<DlgSearchOptions.ContentItem> mContentItems = new ObservableCollection<DlgSearchOptions.ContentItem>();

		/// <summary>
		/// Plain CLR properties with no change notification, so a change to Name or Enabled made in
		/// code is not pushed to a bound view; only additions, removals and moves are.
		/// </summary>
		public class ContentItem
		{
			public ContentItem(string name, bool enabled)
			{
				this.Name = name;
				this.Enabled = enabled;
			}

			public string Name { get; set; }

			public bool Enabled { get; set; }
		}
	}
}
