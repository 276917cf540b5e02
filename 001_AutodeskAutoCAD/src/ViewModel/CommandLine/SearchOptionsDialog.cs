/*
 * Runs the modal dialog that edits a DlgSearchOptions instance. F1 and the Help button open the
 * same help topic. OK parses the mistype count and the delay time, keeps the dialog open with a
 * message if either is out of range, and otherwise sets DialogResult to true. Up and Down move the
 * selected content item one place within Options.ContentItems.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	public partial class SearchOptionsDialog : Window
	{
		public SearchOptionsDialog()
		{
			this.InitializeComponent();
			// PreviewKeyDown is the tunnelling event, so F1 is seen even while a child control
			// such as a text box has focus.
			base.PreviewKeyDown += this.OnPreviewKeyDown;
		}

		public DlgSearchOptions Options
		{
			get
			{
				return this.mOptions;
			}
		}

		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F1)
			{
				// Both arguments are null because the help handler ignores them.
				this.Button_Click_Help(null, null);
			}
		}

		private void Button_Click_Help(object sender, RoutedEventArgs e)
		{
			Utils.DoHelpForCommand("InputSearchOptionsDialog");
		}

		private void Button_Click_OK(object sender, RoutedEventArgs e)
		{
			bool flag = true;
			short num = 0;
			try
			{
				// Parse throws on empty or non-numeric text and on values outside the short range,
				// for example "40000"; each case sets flag to false.
				num = short.Parse(this.mTypeCountTextBox.Text);
			}
			catch
			{
				flag = false;
			}
			if (!flag || num < 1 || num > 50)
			{
				MessageBox.Show(Autodesk.AutoCAD.Windows.ResxResource.GetString("CML_Mistypes_Error"));
				this.mTypeCountTextBox.Focus();
				return;
			}
			// flag is still true here, because any earlier failure has already returned, so only
			// the second parse can clear it.
			short num2 = 0;
			try
			{
				num2 = short.Parse(this.mDelayTimeTextBox.Text);
			}
			catch
			{
				flag = false;
			}
			// The bounds are inclusive: 100 and 10000 pass, 99 does not.
			if (!flag || num2 < 100 || num2 > 10000)
			{
				MessageBox.Show(Autodesk.AutoCAD.Windows.ResxResource.GetString("CML_Delay_Time_Error"));
				this.mDelayTimeTextBox.Focus();
				return;
			}
			// Setting DialogResult on a window shown with ShowDialog returns true to its caller.
			base.DialogResult = new bool?(true);
			base.Close();
		}

		private void Button_Click_Up(object sender, RoutedEventArgs e)
		{
			DlgSearchOptions.ContentItem contentItem = this.mContentListBox.SelectedItem as DlgSearchOptions.ContentItem;
			if (contentItem == null)
			{
				return;
			}
			if (!this.Options.ContentItems.Contains(contentItem))
			{
				return;
			}
			int num = this.Options.ContentItems.IndexOf(contentItem);
			// Index 0 cannot move up, so the first item stays in place.
			if (num <= 0)
			{
				return;
			}
			this.Options.ContentItems.Move(num, num - 1);
		}

		private void Button_Click_Down(object sender, RoutedEventArgs e)
		{
			DlgSearchOptions.ContentItem contentItem = this.mContentListBox.SelectedItem as DlgSearchOptions.ContentItem;
			if (contentItem == null)
			{
				return;
			}
			if (!this.Options.ContentItems.Contains(contentItem))
			{
				return;
			}
			int num = this.Options.ContentItems.IndexOf(contentItem);
			// With three items, index 2 is the last (Count - 1), so Down does nothing; index 1
			// moves to 2.
			if (num >= this.Options.ContentItems.Count - 1)
			{
				return;
			}
			this.Options.ContentItems.Move(num, num + 1);
		}

		private DlgSearchOptions mOptions = new DlgSearchOptions();
	}
}
