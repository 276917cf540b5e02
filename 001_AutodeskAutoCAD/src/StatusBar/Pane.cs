using System.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.StatusBar
{
    /// <summary>
    /// A pane of the status bar. Whether the user shows it (IsCheckedFromCustomization) is kept
    /// per profile in the registry under RegistryKey; IsChecked is the pane's own on/off state,
    /// null when it has none.
    /// </summary>
    public class Pane : StatusBarItem
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(Pane), new PropertyMetadata(true, OnShownChanged));

        public static readonly DependencyProperty IsCheckedFromCustomizationProperty =
            DependencyProperty.Register("IsCheckedFromCustomization", typeof(bool), typeof(Pane), new PropertyMetadata(true, OnCheckedFromCustomizationChanged));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(Pane), new PropertyMetadata(null));

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsCheckedFromCustomization
        {
            get { return (bool)GetValue(IsCheckedFromCustomizationProperty); }
            set { SetValue(IsCheckedFromCustomizationProperty, value); }
        }

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string RegistryKey { get; set; }

        static string ProfileKey
        {
            get
            {
                return HostApplicationServices.Current.UserRegistryProductRootKey + "\\Profiles\\" +
                    ApplicationServices.Core.Application.GetSystemVariable("CPROFILE") + "\\StatusBar";
            }
        }

        /// <summary>
        /// Loads the current profile's setting; a pane with no stored value is shown.
        /// </summary>
        public void ReadFromRegistry()
        {
            if (string.IsNullOrEmpty(RegistryKey))
                return;
            using (Runtime.RegistryKey key = Registry.CurrentUser.OpenSubKey(ProfileKey))
            {
                object value = key?.GetValue(RegistryKey);
                IsCheckedFromCustomization = value == null || Convert.ToInt32(value) != 0;
            }
        }

        static void OnCheckedFromCustomizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pane = (Pane)d;
            if (!string.IsNullOrEmpty(pane.RegistryKey))
            {
                using (Runtime.RegistryKey key = Registry.CurrentUser.CreateSubKey(ProfileKey))
                    key.SetValue(pane.RegistryKey, (bool)e.NewValue ? 1 : 0);
            }
            OnShownChanged(d, e);
        }

        /// <summary>
        /// The dividers around a pane depend on whether it shows, so they are updated on the next
        /// idle.
        /// </summary>
        static void OnShownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Pane)d).Owner?.OnItemIsVisibleChanged();
        }

        /// <summary>
        /// A left click turns a pane that has an on/off state on or off.
        /// </summary>
        public override void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left && IsChecked.HasValue)
            {
                IsChecked = !IsChecked.Value;
                e.Handled = true;
            }
            base.OnMouseDown(sender, e);
        }
    }

    /// <summary>
    /// The bar's customization pane: a click opens its menu, which turns each named pane of the
    /// bar on or off (IsCheckedFromCustomization).
    /// </summary>
    public class CustomizationPane : Pane
    {
        public override void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var bar = Owner as AppStatusBar;
            if (bar == null)
                return;
            ContextMenu = new System.Windows.Controls.MenuItem();
            foreach (Pane pane in bar.Panes.Concat(bar.OverflowPanes).Concat(bar.AdditionalItems).Where(pane => pane.ToolTip is string))
            {
                var entry = new System.Windows.Controls.MenuItem { Header = pane.ToolTip, IsCheckable = true };
                entry.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, new System.Windows.Data.Binding(nameof(IsCheckedFromCustomization)) { Source = pane, Mode = System.Windows.Data.BindingMode.TwoWay });
                ContextMenu.Items.Add(entry);
            }
            StatusBarService.ShowContextMenu(ContextMenu, this, new Point());
            e.Handled = true;
        }
    }

    /// <summary>
    /// A pane that opens a popup; its tooltip is not shown while the popup is open.
    /// </summary>
    public class PopupPane : Pane
    {
        public static readonly DependencyProperty IsPopupOpenedProperty =
            DependencyProperty.Register("IsPopupOpened", typeof(bool), typeof(PopupPane), new PropertyMetadata(false));

        public bool IsPopupOpened
        {
            get { return (bool)GetValue(IsPopupOpenedProperty); }
            set { SetValue(IsPopupOpenedProperty, value); }
        }
    }

    /// <summary>
    /// The pane that shows the graphics hardware acceleration state.
    /// </summary>
    public class HardwareAccelerationPane : Pane
    {
    }
}
