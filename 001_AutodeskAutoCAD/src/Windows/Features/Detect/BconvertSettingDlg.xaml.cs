/*
 * Shows a single modeless settings window at given coordinates, whose two checkboxes keep their
 * state under a BCONVERT subkey of the user's product registry key. A static field holds the one
 * window: LaunchBconvertSettingDlg creates it on first use, and CloseBconvertSettingDlg closes it
 * and clears the field, so the next launch builds a new one. When the mouse leaves, the window
 * waits half a second and then closes itself unless the cursor is back inside its bounds. Each of
 * its two buttons closes the window before queuing a detection command.
 */
using System.Windows;
using System.Windows.Input;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.Windows.Features.Detect;

/// <summary>
/// Interaction logic for BconvertSettingDlg.xaml
/// </summary>
public partial class BconvertSettingDlg : System.Windows.Window
{    
    static BconvertSettingDlg? instance = null;
    bool mAutoClose = false;

    /// <summary>
    /// Returns null while no window exists unless bCreate is true, in which case a new window is
    /// built and stored for later calls.
    /// </summary>
    public static BconvertSettingDlg? getInstance(bool bCreate = false)
    {
        if (null == instance && bCreate)
            instance = new BconvertSettingDlg();
        return instance;
    }

    public static void LaunchBconvertSettingDlg(double x, double y)
    {
        var rename = getInstance(true);

        // Dividing by the device-independent scale converts the given coordinates into WPF window
        // units.
        rename!.Left = x / Util.DeviceIndependentScale.X;
        rename.Top = y / Util.DeviceIndependentScale.Y;
        rename.ShowModelessWindow();
        rename.Left = x / Util.DeviceIndependentScale.X;
    }
    public static bool CloseBconvertSettingDlg()
    {
        if (instance != null)
        {
            instance.Close ();
            instance = null;
            return true;
        }
        return false;
    }
    public static void CloseBconvertSettingDlgWithDelay()
    {
        CloseDlgWithDelay(500);
    }

   
    //class constructor
    private BconvertSettingDlg()
    {
        InitializeComponent();
        mAutoClose = true;
        DataContext = new BconvertSettingDataContext();
        mTextBlock1.Text = ResxResource.GetString("BCONVERT_IncludeExistingBlocks");
        mTextBlock2.Text = ResxResource.GetString("BCONVERT_IncludeTextVariations");

        // The two choices are kept in the user's product key, read on opening and written as
        // they change.
        Runtime.RegistryKey key = Runtime.Registry.CurrentUser.CreateSubKey(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.UserRegistryProductRootKey + "\\BCONVERT");
        // A missing value reads as 0, so both boxes start unchecked on first use; the click
        // handlers below store 1 or 0.
        mIncludeExistingBlocks.IsChecked = (int)key.GetValue("IncludeExistingBlocks", 0) != 0;
        mIncludeTextVariations.IsChecked = (int)key.GetValue("IncludeTextVariations", 0) != 0;
        mIncludeExistingBlocks.Click += (s, e) => key.SetValue("IncludeExistingBlocks", mIncludeExistingBlocks.IsChecked == true ? 1 : 0);
        mIncludeTextVariations.Click += (s, e) => key.SetValue("IncludeTextVariations", mIncludeTextVariations.IsChecked == true ? 1 : 0);

        this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(HandleHotKeys);

        this.MouseLeave += new System.Windows.Input.MouseEventHandler(onMouseLeave);
        SourceInitialized += (a, b) => Win32.HideMinimizeAndMaximizeButtons(this);
    }

    private void HandleHotKeys(object sender, KeyEventArgs e)
    {
    }

    /// <summary>
    /// Close Dialog after delay time if the Mouse is still on main window
    /// </summary>
    /// <param name="delayTime"></param>
    private static void CloseDlgWithDelay(int delayTime)
    {
        if (instance == null)
            return;

        // Sleeps on the calling thread, which for onMouseLeave is the window's own UI thread.
        Thread.Sleep(delayTime);
        Point cursorPos = Util.GetCursorPosition();
        // The hit test counts the left, right and bottom edges as inside but the top edge as
        // outside: with Left 100 and Width 200, a cursor at X 300 is inside, while X 301 is
        // outside and closes the window.
        if (!(instance.Left <= cursorPos.X &&
            cursorPos.X <= (instance.Left + instance.Width) &&
            (instance.Top) < cursorPos.Y &&
            cursorPos.Y <= (instance.Top + instance.Height)))
        {
            if(instance.mAutoClose == true)
                CloseBconvertSettingDlg();
        }
    }

    private void onMouseLeave(object sender, MouseEventArgs e)
    {
        BconvertSettingDlg.CloseDlgWithDelay(500);
    }

    private void mainWindowUpdate()
    {
        Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Focus();
    }

    private void OnNewPrimary(object sender, RoutedEventArgs e)
    {
        CloseBconvertSettingDlg();
    
        Autodesk.AutoCAD.Ribbon.RibbonUtil.SendStringToExecute("_DETECTPRIMARY");
    }

    private void OnEditPrimary(object sender, RoutedEventArgs e)
    {
        CloseBconvertSettingDlg();

        Autodesk.AutoCAD.Ribbon.RibbonUtil.SendStringToExecute("_EDITPRIMARY");
    }
}
