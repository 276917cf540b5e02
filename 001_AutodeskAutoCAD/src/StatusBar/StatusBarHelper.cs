/*
 * Connects XAML status bar elements to their StatusBarItem data contexts through WPF attached
 * properties and two small value converters. Most attached properties have a change callback that
 * adds or removes an event handler on the element when the value flips between true and false.
 * When a tooltip opens, the element's ToolTip is replaced with either an empty placeholder or
 * content built from the item's tooltip string. That item is stored in the static
 * mTooltipOwnerControl, and a PreTranslateMessage hook is attached. An F1 keydown while an owner
 * is recorded opens help for the owner's HelpID and then clears the owner.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Windows;
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.StatusBar
{
	/// <summary>
	/// One-way converter that yields true exactly when the bound value is null; ConvertBack throws.
	/// </summary>
	class IsNullConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value == null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	class CheckTypeConverter : IValueConverter
	{
		public Type RequiredType { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A Type passed as the converter parameter overrides RequiredType; the result is false
			// when neither supplies a type, and also for a null value, because IsInstanceOfType
			// returns false for null.
			var type = parameter is Type ? parameter as Type : RequiredType;
			return (type != null) && type.IsInstanceOfType(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}


	/// <summary>
	/// Holds the parsed parts of a status bar tooltip as dependency properties so a template can
	/// bind to them; GetStatusBarToolTipFromSting fills Header, Content, State and HighlightState
	/// and reuses an existing instance when one is passed in.
	/// </summary>
	public class StatusBarToolTip : DependencyObject
	{
		public static readonly DependencyProperty HeaderProperty =
			DependencyProperty.Register("Header", typeof(object), typeof(StatusBarToolTip));

		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		/// <summary>
		/// Defaults to true and is set to false only when the parsed state text began with "~".
		/// </summary>
		internal static readonly DependencyProperty HighlightStateProperty =
			DependencyProperty.Register("HighlightState", typeof(bool), typeof(StatusBarToolTip), new PropertyMetadata(true));

		internal bool HighlightState
		{
			get { return (bool)GetValue(HighlightStateProperty); }
			set { SetValue(HighlightStateProperty, value); }
		}

		public static readonly DependencyProperty StateProperty =
			DependencyProperty.Register("State", typeof(string), typeof(StatusBarToolTip));

		public string State
		{
			get { return (string)GetValue(StateProperty); }
			set { SetValue(StateProperty, value); }
		}

		public static readonly DependencyProperty ContentProperty =
			DependencyProperty.Register("Content", typeof(object), typeof(StatusBarToolTip));

		public object Content
		{
			get { return GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		public static readonly DependencyProperty ExpanderContentProperty =
			DependencyProperty.Register("ExpanderContent", typeof(object), typeof(StatusBarToolTip));

		public object ExpanderContent
		{
			get { return GetValue(ExpanderContentProperty); }
			set { SetValue(ExpanderContentProperty, value); }
		}

	}

	static class StatusBarHelper
	{
		#region HandleMouseDown

		public static readonly DependencyProperty HandleMouseDownProperty =
			DependencyProperty.RegisterAttached("HandleMouseDown", typeof(bool), typeof(StatusBarHelper),
			new PropertyMetadata(false, OnHandleMouseDownChanged));

		public static bool GetHandleMouseDown(DependencyObject obj)
		{
			return (bool)obj.GetValue(HandleMouseDownProperty);
		}

		public static void SetHandleMouseDown(DependencyObject obj, bool value)
		{
			obj.SetValue(HandleMouseDownProperty, value);
		}

		static void OnHandleMouseDownChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var element = sender as UIElement;
			if (element == null)
				return;

			// handledEventsToo is true so OnMouseDown still runs when a child control has already
			// marked the event handled; removal with a new delegate works because delegates
			// compare equal by target and method.
			if ((bool)e.NewValue)
				element.AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseDown), true);
			else
				element.RemoveHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseDown));
		}

		static void OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			var element = sender as FrameworkElement;
			if (element == null)
				return;

			// Elements whose DataContext is not a StatusBarItem ignore the click.
			var pane = element.DataContext as StatusBarItem;
			if (pane != null)
				pane.OnMouseDown(sender, e);
		}

		#endregion

		#region ToolTipOpen

		internal static readonly DependencyProperty ToolTipOpenProperty =
			DependencyProperty.RegisterAttached("ToolTipOpen", typeof(bool), typeof(StatusBarHelper),
			new PropertyMetadata(false, OnToolTipOpenChanged));

		internal static bool GetToolTipOpen(DependencyObject obj)
		{
			return (bool)obj.GetValue(ToolTipOpenProperty);
		}

		internal static void SetToolTipOpen(DependencyObject obj, bool value)
		{
			obj.SetValue(ToolTipOpenProperty, value);
		}

		static void OnToolTipOpenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var element = sender as FrameworkElement;
			if (element == null)
				return;

			if ((bool)e.NewValue)
			{
				// WPF raises ToolTipOpening only when ToolTip is non-null, so an empty string is
				// set as a placeholder to make sure OnToolTipOpening runs and can supply the real
				// content.
				if (element.ToolTip == null)
					element.ToolTip = "";
				element.ToolTipOpening += OnToolTipOpening;
			}
			else
			{
				element.ToolTipOpening -= OnToolTipOpening;
				// Clearing the owner stops a later F1 press from opening help for an item whose
				// tooltip hook is gone.
				mTooltipOwnerControl = null;
			}
		}
		/// <summary>
		/// Shared by all elements: set by OnToolTipOpening, cleared after F1 help runs or when
		/// ToolTipOpen is turned off.
		/// </summary>
		static StatusBarItem mTooltipOwnerControl = null;
		static void MonitorHelpOnStatusbarItem(object sender, Autodesk.AutoCAD.ApplicationServices.PreTranslateMessageEventArgs e)
		{
			if (mTooltipOwnerControl != null)
			{
				if (e.Message.message == 0x100) // WM_KEYDOWN !important,or you can't detect if user hit F1.
				{
					if ((int)e.Message.wParam == 0x70 && !string.IsNullOrEmpty(mTooltipOwnerControl.HelpID))
					{ // F1,and the mouse is hover on a Statusbar item with HelpID.
						string helpId = mTooltipOwnerControl.HelpID;
						// InvokeHelpForExternal is tried first; only when it returns false does
						// the built-in help path run, with the help context set beforehand.
						if (!Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelpForExternal(helpId))
						{
							if (CipUtils.Instance().IsOperational())
								CipUtils.Instance().SetUaLaunchType(helpId);
							Utils.SetHelpContext("Statusbar", "");
							Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(string.Empty, helpId);
						}
						QuadatorToolTip.SetToolTipProcessedHelp(true);
						// Clearing the owner makes a repeated F1 do nothing until another tooltip
						// opens.
						mTooltipOwnerControl = null;
					}
				}
			}
		}
		static void OnToolTipOpening(object sender, RoutedEventArgs e)
		{
			var frameworkElement = sender as FrameworkElement;
			var item = frameworkElement.DataContext as StatusBarItem;

			// A missing item or item tooltip is replaced with an empty string and the event is
			// marked handled, so no tooltip shows.
			if ((item == null) || (item.ToolTip == null))
			{
				frameworkElement.ToolTip = ""; // Tooltip dummy object to prevent access to the original tooltip;
				e.Handled = true;
				return;
			}

			// No tooltip is shown while the item's popup is open.
			if (item is PopupPane)
			{
				var pane = item as PopupPane;
				if ((pane != null) && pane.IsPopupOpened)
				{
					frameworkElement.ToolTip = "";
					e.Handled = true;
					return;
				}
			}

			var toolTip = item.ToolTip;
			if (toolTip is string)
			{
				// Items that are not a Pane pass null, which GetStatusBarToolTipFromSting turns
				// into "2" for $(checked).
				var check = item is Pane ? ((Pane)item).IsChecked : null;
				// Passing the element's current ToolTip lets a StatusBarToolTip from an earlier
				// opening be reused instead of rebuilt.
				toolTip = GetStatusBarToolTipFromSting(toolTip as string, check, frameworkElement.ToolTip as StatusBarToolTip);
			}

			frameworkElement.ToolTip = toolTip;
			mTooltipOwnerControl = item;
			// The handler is removed before it is added, so it stays subscribed once. Help runs at
			// most once per F1 press, because the handler clears mTooltipOwnerControl.
			Autodesk.AutoCAD.ApplicationServices.Core.Application.PreTranslateMessage -= MonitorHelpOnStatusbarItem;
			Autodesk.AutoCAD.ApplicationServices.Core.Application.PreTranslateMessage += MonitorHelpOnStatusbarItem;
		}
		/// <summary>
		/// Replaces $(checked) with 1, 0 or 2 and evaluates the result as a DIESEL expression. rx1
		/// splits the output into "header - state" on the first line and content after the first
		/// newline; rx2 takes the whole first line as the header with an empty state. Example:
		/// "Grid - ~Off\nShows grid" gives Header "Grid", State "Off", HighlightState false,
		/// Content "Shows grid". Because the first group is greedy, "A - B - C" gives Header "A -
		/// B" and State "C".
		/// </summary>
		static object GetStatusBarToolTipFromSting(string s, bool? isChecked, StatusBarToolTip oldToolTip)
		{
			var rx1 = new Regex(@"([^\n]*) - ([^\n]*)(?:\n(.*))?", RegexOptions.Singleline);
			var rx2 = new Regex(@"([^\n]*)()(?:\n(.*))?", RegexOptions.Singleline);

			if (isChecked.HasValue)
				s = s.Replace("$(checked)", isChecked.Value ? "1" : "0");
			else
				s = s.Replace("$(checked)", "2");

			string dieselExpression = Autodesk.AutoCAD.ApplicationServices.Core.Application.EvaluateDiesel(s);
			// An empty DIESEL result yields an empty string rather than a StatusBarToolTip.
			if (string.IsNullOrEmpty(dieselExpression))
				return "";

			var match = rx1.Match(dieselExpression);
			if (match == null || !match.Success)
				match = rx2.Match(dieselExpression);
			if (match == null || !match.Success)
				return s;

			var toolTip = oldToolTip ?? new StatusBarToolTip();
			toolTip.Header = match.Groups[1].ToString();
			toolTip.Content = match.Groups[3].ToString();
			var state = match.Groups[2].ToString();
			// A leading "~" marks the state as not highlighted and is stripped from the displayed
			// text.
			if (state.StartsWith("~", StringComparison.Ordinal))
			{
				toolTip.State = state.Substring(1);
				toolTip.HighlightState = false;
			}
			else
			{
				toolTip.State = state;
				toolTip.HighlightState = true;
			}
			return toolTip;
		}

		#endregion

		#region IsExecutable

		public static readonly DependencyProperty IsExecutableProperty =
			DependencyProperty.RegisterAttached("IsExecutable", typeof(bool), typeof(StatusBarHelper),
			new PropertyMetadata(false, OnIsExecutableChanged));

		public static bool GetIsExecutable(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsExecutableProperty);
		}

		public static void SetIsExecutable(DependencyObject obj, bool value)
		{
			obj.SetValue(IsExecutableProperty, value);
		}

		static void OnIsExecutableChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Only ListBoxItems get the handler; other elements ignore the property.
			var lbi = sender as ListBoxItem;
			if (lbi == null)
				return;

			if ((bool)e.NewValue)
				lbi.AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnListBoxItemMouseDown), true);
			else
				lbi.RemoveHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnListBoxItemMouseDown));
		}

		static void OnListBoxItemMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Middle and extra mouse buttons do not run the command.
			if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right)
				return;

			var lbi = sender as ListBoxItem;
			if (lbi == null)
				return;

			// Command and CommandParameter are read by reflection from the item's content, so any
			// content type exposing public properties with those names works; CanExecute is not
			// consulted.
			var command = TryGetValue(lbi.Content, "Command", (ICommand)null);
			if (command != null)
				command.Execute(TryGetValue<object>(lbi.Content, "CommandParameter", null));
		}

		/// <summary>
		/// Returns defaultValue for a null object, an empty name, a missing or unreadable property,
		/// or a value that is not a T. A null property value also falls back, since "null is T" is
		/// false; for example a null CommandParameter returns the given null default.
		/// </summary>
		static T TryGetValue<T>(object obj, string propertyName, T defaultValue)
		{
			if (obj == null || string.IsNullOrEmpty(propertyName))
				return defaultValue;

			var pi = obj.GetType().GetProperty(propertyName);
			if (pi == null || !pi.CanRead)
				return defaultValue;

			var value2 = pi.GetValue(obj, null);
			if (!(value2 is T))
				return defaultValue;

			return (T)value2;
		}

		#endregion

		#region CheckMode

		/// <summary>
		/// Has no change callback; the value is only stored for templates to read.
		/// </summary>
		public static readonly DependencyProperty CheckModeProperty =
			DependencyProperty.RegisterAttached("CheckMode", typeof(CheckMode), typeof(StatusBarHelper),
			new PropertyMetadata(CheckMode.None));

		public static CheckMode GetCheckMode(DependencyObject obj)
		{
			return (CheckMode)obj.GetValue(CheckModeProperty);
		}

		public static void SetCheckMode(DependencyObject obj, CheckMode value)
		{
			obj.SetValue(CheckModeProperty, value);
		}

		public enum CheckMode
		{
			None,
			Placeholder,
			Checkable
		}

		#endregion

		#region PointToPlacementTarget

		public static readonly DependencyProperty PointToPlacementTargetProperty =
			DependencyProperty.RegisterAttached("PointToPlacementTarget", typeof(bool), typeof(StatusBarHelper),
			new PropertyMetadata(false, OnPointToPlacementTargetChanged));

		public static bool GetPointToPlacementTarget(DependencyObject obj)
		{
			return (bool)obj.GetValue(PointToPlacementTargetProperty);
		}

		public static void SetPointToPlacementTarget(DependencyObject obj, bool value)
		{
			obj.SetValue(PointToPlacementTargetProperty, value);
		}

		static void OnPointToPlacementTargetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var element = sender as FrameworkElement;
			if (element == null)
				return;

			if ((bool)e.NewValue)
				element.Loaded += OnIndicatorLoaded;
			else
				element.Loaded -= OnIndicatorLoaded;
		}

		static void OnIndicatorLoaded(object sender, RoutedEventArgs e)
		{
			var indicator = (FrameworkElement)sender;
			// BeginInvoke defers MoveIndicator to a later dispatcher pass rather than running it
			// inside the Loaded handler.
			indicator.Dispatcher.BeginInvoke(new Action<FrameworkElement>(MoveIndicator), indicator);
		}

		/// <summary>
		/// Centers the indicator horizontally under the middle of the tooltip's placement target,
		/// clamped to its parent. Example: a target centered at screen x 500 and an indicator 10
		/// wide give screen x 495. If that maps to 120 in the parent, and the parent is 200 wide, x
		/// lands in the range 0 to 190 and stays 120.
		/// </summary>
		static void MoveIndicator(FrameworkElement indicator)
		{
			if (!indicator.IsVisible)
				return;
			var textbox = indicator.Parent as FrameworkElement;
			if (textbox == null)
				return;

			var tooltip = indicator.TemplatedParent as ToolTip;
			if (tooltip == null)
				return;

			var element = tooltip.PlacementTarget as FrameworkElement;
			if (element == null)
				return;

			var point = element.PointToScreen(new Point(element.ActualWidth / 2, 0));
			point.X -= indicator.ActualWidth / 2;
			point = textbox.PointFromScreen(point);

			var x = Math.Max(0, point.X);
			// If the parent is narrower than the indicator, this upper bound is negative and wins
			// over the zero from Math.Max.
			x = Math.Min(x, textbox.ActualWidth - indicator.ActualWidth);

			indicator.RenderTransform = new TranslateTransform(x, 0);
		}


		#endregion

		#region InitialState

		public static readonly DependencyProperty InitialStateProperty =
			DependencyProperty.RegisterAttached("InitialState", typeof(string), typeof(StatusBarHelper),
			new PropertyMetadata("NoAnimation", OnInitialStateChanged));

		public static string GetInitialState(DependencyObject obj)
		{
			return (string)obj.GetValue(InitialStateProperty);
		}

		public static void SetInitialState(DependencyObject obj, string value)
		{
			obj.SetValue(InitialStateProperty, value);
		}

		static void OnInitialStateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
				return;
			var element = sender as FrameworkElement;
			if (element == null)
				return;

			// To avoid replaying the initial animation, disable the Animate property for the item.
			var item = element.DataContext as TrayItem;
			if (item == null)
				return;

			// AllowsAnimation acts as a one-shot flag. The first non-null change for an animating
			// item clears it, so later changes return here without switching state.
			if (!item.AllowsAnimation)
				return;

			item.AllowsAnimation = false;

			// An element that is already loaded switches state now. The Loaded subscription also
			// applies the state on the next load, and OnElementLoaded removes itself, so it fires
			// at most once per subscription.
			if (element.IsLoaded)
				VisualStateManager.GoToElementState(element, (string)e.NewValue, true);

			element.Loaded += OnElementLoaded;
		}

		static void OnElementLoaded(object sender, RoutedEventArgs e)
		{
			var element = (FrameworkElement)sender;
			element.Loaded -= OnElementLoaded;
			// Reads the property's current value rather than the value from the change, so a newer
			// InitialState set before loading wins.
			VisualStateManager.GoToElementState(element, GetInitialState(element), true);
		}

		#endregion

	}
}
