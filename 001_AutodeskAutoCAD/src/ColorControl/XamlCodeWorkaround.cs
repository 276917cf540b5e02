/*
 * Defines attached properties that add behavior to WPF controls from XAML without code-behind.
 * Most follow one pattern: the change callback hooks or unhooks a static event handler on the
 * target element, and the handler reads the attached value back from the sender to find the object
 * to act on, usually a Popup to close. Another group pushes a combo box's typed or selected text
 * into its binding source on selection change, on loss of focus or on Enter. FocusOnShow focuses
 * elements as they become visible and tracks them in a shared list. IsOpenControlledBy chains two
 * properties by setting MouseLeftButtonDownToClose on another element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Media;

namespace ColorControl
{
    #region XamlCodeWorkaround

    internal static class XamlCodeWorkaround
    {
        /// <summary>
        /// Runs only when the attached SelectedIndex value changes. It closes an open drop-down, so
        /// picking an entry collapses the list; senders that are not ComboBox are ignored.
        /// </summary>
        private static void OnSelectedIndexChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if(comboBox != null && comboBox.IsDropDownOpen)
            {
                comboBox.IsDropDownOpen = false;
            }
        }

        #region SelectedIndex
        /// <summary>
        /// The callback only closes the drop-down and never writes ComboBox.SelectedIndex. The
        /// default of -1 means the callback first fires when a real index is bound or set.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.RegisterAttached("SelectedIndex", typeof(Int32), typeof(XamlCodeWorkaround),
            new UIPropertyMetadata(-1, OnSelectedIndexChanged));

        public static int GetSelectedIndex(DependencyObject obj)
        {
            return (int)obj.GetValue(SelectedIndexProperty);
        }

        public static void SetSelectedIndex(DependencyObject obj, int value)
        {
            obj.SetValue(SelectedIndexProperty, value);
        }
        #endregion SelectedIndex

        #region LostKeyboardFocusToUpdate

        /// <summary>
        /// The field name differs from the registered name "LostKeyboardFocusToUpdate"; XAML uses
        /// the registered name through the Get/Set accessors below.
        /// </summary>
        public static readonly DependencyProperty LostKeyboardFocusToUpdateChangedProperty =
          DependencyProperty.RegisterAttached("LostKeyboardFocusToUpdate", typeof(Boolean), typeof(XamlCodeWorkaround),
          new UIPropertyMetadata(false, OnLostKeyboardFocusToUpdateChanged));

        public static bool GetLostKeyboardFocusToUpdate(DependencyObject obj)
        {
            return (bool)obj.GetValue(LostKeyboardFocusToUpdateChangedProperty);
        }

        public static void SetLostKeyboardFocusToUpdate(DependencyObject obj, bool value)
        {
            obj.SetValue(LostKeyboardFocusToUpdateChangedProperty, value);
        }
        #endregion LostKeyboardFocusToUpdate

        #region ChangeSelectionToUpdate

        public static readonly DependencyProperty ChangeSelectionToUpdateProperty =
            DependencyProperty.RegisterAttached("ChangeSelectionToUpdate", typeof(Boolean), typeof(XamlCodeWorkaround),
            new UIPropertyMetadata(false, OnChangeSelectionToUpdateChanged));

        public static bool GetChangeSelectionToUpdate(DependencyObject obj)
        {
            return (bool)obj.GetValue(ChangeSelectionToUpdateProperty);
        }

        public static void SetChangeSelectionToUpdate(DependencyObject obj, bool value)
        {
            obj.SetValue(ChangeSelectionToUpdateProperty, value);
        }
        #endregion ChangeSelectionToUpdate

        #region StylableGroupStyle

        /// <summary>
        /// ItemsControl.GroupStyle is a plain collection, not a dependency property, so a Style
        /// setter cannot fill it directly. This attached property lets a style supply one
        /// GroupStyle, which the callback adds to the list box.
        /// </summary>
        public static readonly DependencyProperty StylableGroupStyleProperty =
            DependencyProperty.RegisterAttached("StylableGroupStyle", typeof(GroupStyle), typeof(XamlCodeWorkaround),
            new PropertyMetadata(null, OnStylableGroupStylePropertyChanged));

        public static GroupStyle GetStylableGroupStyle(DependencyObject obj)
        {
            return (GroupStyle)obj.GetValue(StylableGroupStyleProperty);
        }

        public static void SetStylableGroupStyle(DependencyObject obj, GroupStyle value)
        {
            obj.SetValue(StylableGroupStyleProperty, value);
        }

        private static void OnStylableGroupStylePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if(listBox == null)
            {
              return;
            }

            var oldStyle = e.OldValue as GroupStyle;
            var newStyle = e.NewValue as GroupStyle;

            // The old style is removed before the new one is added, so replacing the value swaps
            // the entry instead of piling up group styles. Non-ListBox targets are ignored.
            if(oldStyle != null) listBox.GroupStyle.Remove(oldStyle);
            if(newStyle != null) listBox.GroupStyle.Add(newStyle);
        }

        #endregion StylableGroupStyle

        #region ClickToClose

        /// <summary>
        /// The value is expected to be the Popup to close; any other value is stored but the click
        /// handler ignores it.
        /// </summary>
        public static readonly DependencyProperty ClickToCloseProperty =
            DependencyProperty.RegisterAttached("ClickToClose", typeof(Object), typeof(XamlCodeWorkaround),
            new UIPropertyMetadata(null, OnClickToCloseChanged));

        public static Object GetClickToClose(DependencyObject obj)
        {
            return obj.GetValue(ClickToCloseProperty);
        }

        public static void SetClickToClose(DependencyObject obj, Object value)
        {
            obj.SetValue(ClickToCloseProperty, value);
        }
        #endregion ClickToClose

        #region PressESCToClose

        public static readonly DependencyProperty PressESCToCloseProperty =
            DependencyProperty.RegisterAttached("PressESCToClose", typeof(Object), typeof(XamlCodeWorkaround),
            new PropertyMetadata(null, OnPressESCToCloseChanged));

        public static Object GetPressESCToClose(DependencyObject obj)
        {
            return obj.GetValue(PressESCToCloseProperty);
        }

        public static void SetPressESCToClose(DependencyObject obj, Object value)
        {
            obj.SetValue(PressESCToCloseProperty, value);
        }

        private static void OnPressESCToCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if(element == null)
            {
              return;
            }
            // The handler is attached only on a null-to-non-null change and detached only on the
            // reverse. Retargeting from one popup to another keeps the single subscription, and
            // the handler re-reads the current value on each key press.
            if(e.OldValue != null && e.NewValue == null)
            {
                element.PreviewKeyDown -= OnPreviewKeyDown;
            }
            else if(e.OldValue == null && e.NewValue != null)
            {
                element.PreviewKeyDown += OnPreviewKeyDown;
            }
        }

        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                // The popup is looked up from the sender at key time rather than captured when the
                // handler was attached, which is why retargeting needs no re-subscription.
                Popup popup = GetPressESCToClose(sender as DependencyObject) as Popup;
                if(popup != null)
                {
                    popup.IsOpen = false;
                }
            }
        }
        #endregion PressESCToClose

        #region FocusOnDwgView

        /// <summary>
        /// Has no change callback; it is only read by OnEnterHandler, and its default of true moves
        /// focus to the drawing view unless turned off.
        /// </summary>
        public static readonly DependencyProperty FocusOnDwgViewProperty =
            DependencyProperty.RegisterAttached("FocusOnDwgView", typeof(bool), typeof(XamlCodeWorkaround),
            new PropertyMetadata(true));

        public static bool GetFocusOnDwgView(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusOnDwgViewProperty);
        }

        public static void SetFocusOnDwgView(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusOnDwgViewProperty, value);
        }

        #endregion FocusOnDwgView

        #region PressEnterToUpdateFocus

        public static readonly DependencyProperty PressEnterToUpdateFocusProperty =
          DependencyProperty.RegisterAttached("PressEnterToUpdateFocus", typeof(bool), typeof(XamlCodeWorkaround),
          new PropertyMetadata(false, PressEnterToUpdateFocusChanged));

        public static Object GetPressEnterToUpdateFocus(DependencyObject obj)
        {
            return obj.GetValue(PressEnterToUpdateFocusProperty);
        }

        public static void SetPressEnterToUpdateFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(PressEnterToUpdateFocusProperty, value);
        }

        /// <summary>
        /// The value changes only between false and true, so each change either adds or removes the
        /// one Enter handler.
        /// </summary>
        private static void PressEnterToUpdateFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if(element == null)
            {
              return;
            }
            bool value = (bool)e.NewValue;
            if(!value)
            {
                element.PreviewKeyDown -= OnEnterHandler;
            }
            else
            {
                element.PreviewKeyDown += OnEnterHandler;
            }
        }

        /// <summary>
        /// The sender is cast directly to ComboBox, so this property is meant for combo boxes whose
        /// Text is bound. Only the Enter key is handled; other keys pass through.
        /// </summary>
        private static void OnEnterHandler(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Enter)
            {
                var comboBox = (ComboBox)sender;
                var bindingExpression = BindingOperations.GetBindingExpression(comboBox, ComboBox.TextProperty);
                // Zoom-style entries are pushed to the source first. For example, "150%" reaches
                // UpdateSource here, then fails TryParse below, so UpdateTarget reloads the text
                // from whatever the source now holds.
                if(comboBox.Text.EndsWith("%", StringComparison.Ordinal) ||
                    comboBox.Text.Equals("Fit on Screen"))
                {
                    bindingExpression.UpdateSource();
                }

                var realValue = 0d;
                // Plain numbers such as "2.5" parse (with the current culture) and are pushed to
                // the source. Unparsable text such as "abc" is discarded by reloading the target
                // from the source.
                if(double.TryParse(comboBox.Text, out realValue))
                {
                    bindingExpression.UpdateSource();
                }
                else
                {
                    bindingExpression.UpdateTarget();
                }

                // on Enter move focus to DwgView
                if(GetFocusOnDwgView(sender as DependencyObject))
                {
                    ColorControlService.SetFocusToDwgView();
                }
            }
        }

        #endregion PressEnterToUpdateFocus

        #region MouseLeftButtonDownToClose

        public static readonly DependencyProperty MouseLeftButtonDownToCloseProperty =
            DependencyProperty.RegisterAttached("MouseLeftButtonDownToClose", typeof(Object), typeof(XamlCodeWorkaround),
            new UIPropertyMetadata(null, OnMouseLeftButtonDownToCloseChanged));

        public static Object GetMouseLeftButtonDownToClose(DependencyObject obj)
        {
            return obj.GetValue(MouseLeftButtonDownToCloseProperty);
        }

        public static void SetMouseLeftButtonDownToClose(DependencyObject obj, Object value)
        {
            obj.SetValue(MouseLeftButtonDownToCloseProperty, value);
        }

        private static void OnMouseLeftButtonDownToCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if(element == null)
            {
              return;
            }
            // Same null-transition rule as PressESCToClose: one preview handler per element, with
            // the popup read from the attached value at click time.
            if(e.OldValue != null && e.NewValue == null)
            {
                element.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            }
            else if(e.OldValue == null && e.NewValue != null)
            {
                element.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Uses the preview (tunneling) mouse-down, so the element sees the press before its
        /// children handle it.
        /// </summary>
        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Popup popup = GetMouseLeftButtonDownToClose(sender as DependencyObject) as Popup;
            if(popup == null)
            {
                return;
            }

            // Walks up from the clicked element. Reaching the popup means the click was inside it,
            // so the popup stays open. Reaching the sender or running out of parents closes it.
            // For example, a click on a swatch inside the popup climbs to the Popup and returns,
            // while a click on another part of the sender reaches the sender and closes the popup.
            DependencyObject dependencyObject = e.OriginalSource as DependencyObject;
            while(dependencyObject != null)
            {
                if(dependencyObject == popup)
                {
                    return;
                }
                else if(dependencyObject == sender)
                {
                    break;
                }
                DependencyObject parent = dependencyObject;
                // The logical parent is tried first, with the visual parent as a fallback for
                // elements that have no logical parent, so the walk can cross both kinds of tree.
                dependencyObject = LogicalTreeHelper.GetParent(parent);
                if(dependencyObject == null)
                {
                    dependencyObject = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                }
            }
            popup.IsOpen = false; ;
        }
        #endregion MouseLeftButtonDownToClose

        #region MouseLeftButtonUpToClose

        public static readonly DependencyProperty MouseLeftButtonUpToCloseProperty =
            DependencyProperty.RegisterAttached("MouseLeftButtonUpToClose", typeof(Object), typeof(XamlCodeWorkaround),
            new PropertyMetadata(null, OnMouseLeftButtonUpToCloseChanged));

        public static Object GetMouseLeftButtonUpToClose(DependencyObject obj)
        {
            return obj.GetValue(MouseLeftButtonUpToCloseProperty);
        }

        public static void SetMouseLeftButtonUpToClose(DependencyObject obj, Object value)
        {
            obj.SetValue(MouseLeftButtonUpToCloseProperty, value);
        }

        private static void OnMouseLeftButtonUpToCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if(element == null)
            {
              return;
            }
            // Hooks the bubbling MouseLeftButtonUp rather than a preview event, so it fires only
            // if no child marked the release as handled.
            if(e.OldValue != null && e.NewValue == null)
            {
                element.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            }
            else if(e.OldValue == null && e.NewValue != null)
            {
                element.MouseLeftButtonUp += OnMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Closes the popup on any left-button release over the element, with no check of where the
        /// release happened.
        /// </summary>
        private static void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Popup popup = GetMouseLeftButtonUpToClose(sender as DependencyObject) as Popup;
            if(popup != null)
            {
                popup.IsOpen = false;
            }
        }

        #endregion MouseLeftButtonUpToClose

        #region FocusToClearText
        public static readonly DependencyProperty FocusToClearTextProperty =
            DependencyProperty.RegisterAttached("FocusToClearText", typeof(Boolean), typeof(XamlCodeWorkaround),
            new PropertyMetadata(false, OnFocusToClearTextChanged));

        public static bool GetFocusToClearText(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusToClearTextProperty);
        }

        public static void SetFocusToClearText(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusToClearTextProperty, value);
        }

        private static void OnFocusToClearTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }


        private static void OnGotFocus(object sender, RoutedEventArgs e)
        {
        }
        #endregion FocusToClearText

        #region IsOpenControlledBy
        /// <summary>
        /// Set on the element whose popup is to be closed, with the value being another element.
        /// That other element then closes the popup on a mouse-down outside it, through
        /// MouseLeftButtonDownToClose.
        /// </summary>
        public static readonly DependencyProperty IsOpenControlledByProperty =
            DependencyProperty.RegisterAttached("IsOpenControlledBy", typeof(Object), typeof(XamlCodeWorkaround),
            new PropertyMetadata(null, OnIsOpenControlledByChanged));

        public static Object GetIsOpenControlledBy(DependencyObject obj)
        {
            return (Object)obj.GetValue(IsOpenControlledByProperty);
        }

        public static void SetIsOpenControlledBy(DependencyObject obj, Object value)
        {
            obj.SetValue(IsOpenControlledByProperty, value);
        }

        private static void OnIsOpenControlledByChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The old element's link is cleared before the new one is set, so only the current
            // controller closes the popup. Both values are cast to DependencyObject, so non-null
            // values must be dependency objects.
            if(e.OldValue != null)
            {
                SetMouseLeftButtonDownToClose((DependencyObject)e.OldValue, null);
            }
            if(e.NewValue != null)
            {
                SetMouseLeftButtonDownToClose((DependencyObject)e.NewValue, d);
            }
        }
        #endregion IsOpenControlledBy

        #region FocusOnShow

        /// <summary>
        /// Exposes, to this assembly, the elements with FocusOnShow that are currently visible, in
        /// the order they became visible.
        /// </summary>
        internal static IList<Object> FocusOnShowItems => _itemsToFocus;

        private static readonly IList<Object> _itemsToFocus = new List<Object>();

        public static readonly DependencyProperty FocusOnShowProperty =
        DependencyProperty.RegisterAttached("FocusOnShow", typeof(bool), typeof(XamlCodeWorkaround),
        new PropertyMetadata(false, OnFocusOnShowChanged));

        public static bool GetFocusOnShow(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusOnShowProperty);
        }

        public static void SetFocusOnShow(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusOnShowProperty, value);
        }

        private static void OnFocusOnShowChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = sender as UIElement;
            if(element == null)
            {
                return;
            }
            // The handler is added on true and removed on false; a non-UIElement target is
            // ignored.
            if((bool)e.NewValue)
            {
                element.IsVisibleChanged += ui_IsVisibleChanged;
            }
            else
            {
                element.IsVisibleChanged -= ui_IsVisibleChanged;
            }
        }

        /// <summary>
        /// An element becoming visible is recorded and focused at once; hiding it removes it from
        /// the list. Visibility flips between true and false, so each shown element appears once
        /// until hidden.
        /// </summary>
        private static void ui_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UIElement item = sender as UIElement;
            if((bool)e.NewValue)
            {
                _itemsToFocus.Add(item);
                Focus(item);
            }
            else
            {
                _itemsToFocus.Remove(item);
            }
        }

        /// <summary>
        /// Accepts any object and does nothing for non-UIElements. Text boxes also get their
        /// contents selected, so typing replaces the existing text instead of appending to it.
        /// </summary>
        internal static void Focus(Object o)
        {
            UIElement element = o as UIElement;
            if(element != null)
            {
                element.Focus();
            }

            var textbox = o as TextBox;
            if(textbox != null)
            {
                textbox.SelectAll();
            }
        }
        #endregion FocusOnShow

        #region ClickToClose Handling
        /// <summary>
        /// ButtonBase and MenuItem are handled separately because MenuItem does not derive from
        /// ButtonBase, though both raise Click. Both use the same null-transition attach and detach
        /// rule, and other element types are ignored.
        /// </summary>
        private static void OnClickToCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var buttonBase = d as ButtonBase;
            if(buttonBase != null)
            {
                if(e.OldValue != null && e.NewValue == null)
                {
                    buttonBase.Click -= ButtonBase_Click;
                }
                else if(e.OldValue == null && e.NewValue != null)
                {
                    buttonBase.Click += ButtonBase_Click;
                }
                return;
            }
            var menuItem = d as MenuItem;
            if(menuItem != null)
            {
                if(e.OldValue != null && e.NewValue == null)
                {
                    menuItem.Click -= ButtonBase_Click;
                }
                else if(e.OldValue == null && e.NewValue != null)
                {
                    menuItem.Click += ButtonBase_Click;
                }
            }
        }

        /// <summary>
        /// Shared by buttons and menu items; the popup is read from the sender's attached value
        /// when the click happens.
        /// </summary>
        private static void ButtonBase_Click(object sender, RoutedEventArgs e)
        {
            Popup popup = GetClickToClose(sender as DependencyObject) as Popup;
            if(popup != null)
            {
                popup.IsOpen = false;
            }
        }

        #endregion ClickToClose

        #region ChangeSelectionToUpdate Handling

        /// <summary>
        /// Occurs, when the ChangeSelectionToUpdate property has changed.
        /// Attaches or detaches the selection handler of the combo-box.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">Event arguments</param>
        private static void OnChangeSelectionToUpdateChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if(comboBox == null)
            {
                return;
            }

            // Attaching happens only on false-to-true and detaching only on true-to-false, so the
            // combo box never gets a second copy of the handler.
            if(!(bool)e.OldValue && (bool)e.NewValue)
            {
                comboBox.SelectionChanged += ComboBox_SelectionChanged;
            }

            if((bool)e.OldValue && !(bool)e.NewValue)
            {
                comboBox.SelectionChanged -= ComboBox_SelectionChanged;
            }
        }

        /// <summary>
        /// Occurs, when the item selection in the combo-box has changed
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">Event arguments</param>
        private static void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // Selection changes raised before the combo box finishes initializing are skipped, so
            // loading the initial items does not write text into the binding source.
            if(comboBox == null || !comboBox.IsInitialized)
            {
                return;
            }

            // Only a single added item is copied, as its ToString text; clearing the selection (no
            // added items) leaves Text and the source unchanged.
            if(e.AddedItems.Count == 1)
            {
                comboBox.Text = e.AddedItems[0].ToString();

                //force the evaluation of the binding
                var bindingExpression = comboBox.GetBindingExpression(ComboBox.TextProperty);
                if(bindingExpression != null)
                {
                    bindingExpression.UpdateSource();
                }
            }
        }
        #endregion

        #region LostKeyboardFocusToUpdate Handling

        /// <summary>
        /// Occurs, when the LostKeyboardFocusToUpdate property has changed.
        /// Attaches or detaches the lost-focus handler of the combo-box.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">Event arguments</param>
        private static void OnLostKeyboardFocusToUpdateChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if(comboBox == null)
            {
                return;
            }

            // Same false-to-true and true-to-false rule as ChangeSelectionToUpdate, keeping at
            // most one focus-loss handler per combo box.
            if(!(bool)e.OldValue && (bool)e.NewValue)
            {
                comboBox.LostKeyboardFocus += ComboBox_LostKeyboardFocus;
            }

            if((bool)e.OldValue && !(bool)e.NewValue)
            {
                comboBox.LostKeyboardFocus -= ComboBox_LostKeyboardFocus;
            }
        }

        /// <summary>
        /// Occurs, when an element loses keybard focus.
        /// Forces the evaluation of the combo-boxes binding-expression.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">Event arguments</param>
        private static void ComboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if(comboBox == null)
            {
                return;
            }

            //force the evaluation of the binding
            var bindingExpression = comboBox.GetBindingExpression(ComboBox.TextProperty);
            if(bindingExpression != null)
            {
                bindingExpression.UpdateSource();
            }
        }
        #endregion
    }
    #endregion
}
