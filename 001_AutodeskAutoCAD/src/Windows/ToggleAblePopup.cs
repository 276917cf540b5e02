/*
 * Popup that moves keyboard focus to a configured element when it opens, closes on Escape, and
 * consumes right-button input. A left press whose base handling closes the popup is marked
 * handled, so the same click is not processed further.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Autodesk.AutoCAD.Windows
{
  internal class ToggleAblePopup: Popup
  {
    public static readonly DependencyProperty KeyboardFocusableElementProperty =
      DependencyProperty.Register(
          "KeyboardFocusableElement", typeof(UIElement), typeof(ToggleAblePopup), new PropertyMetadata(null));

    public UIElement KeyboardFocusableElement
    {
      get => (UIElement)GetValue(KeyboardFocusableElementProperty);
      set => SetValue(KeyboardFocusableElementProperty, value);
    }

    protected override void OnOpened(EventArgs e)
    {
      base.OnOpened(e);

      UIElement element = KeyboardFocusableElement;
      if(element != null)
      {
        Keyboard.Focus(element);
      }
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);
      if(e.Key == Key.Escape)
      {
        IsOpen = false;
      }
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      // The state before the base call is kept, because the base handling of the press may close
      // the popup.
      bool wasOpen = IsOpen;

      base.OnPreviewMouseLeftButtonDown(e);

      // Only a press that turned an open popup closed is consumed; presses while the popup was
      // already closed pass on normally.
      if (wasOpen && !IsOpen)
      {
        e.Handled = true;
      }
    }

    protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
    {
      // Right-button presses and releases are both marked handled, so no later handler sees them.
      e.Handled = true;
    }

    protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
    {
      e.Handled = true;
    }
  }
}
