/*
 * Shows a ribbon-migration notice in an InfoCenter balloon, and opens a help topic when its
 * hyperlink is clicked. ShowInfoBalloon reads the current user's product registry key and goes on
 * only when the AutoMigrate value allows it and the Customization subkey's MigrationPath is
 * "R17.2". It then hands a new instance of this panel to the InfoCenter palette manager as the
 * balloon's content. The help file name, help topic id and balloon texts all come from string
 * resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Internal.InfoCenter;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Interaction logic for CUIRibbonMigrationBalloon.xaml
    /// </summary>
    public partial class CUIRibbonMigrationBalloon : StackPanel
    {
        public CUIRibbonMigrationBalloon()
        {
            this.InitializeComponent();           
        }

        /// <summary>
        /// Finds the help file through the host's file search and opens it at the topic id taken
        /// from resources.
        /// </summary>
        private void OnClickHyperLink(Object sender, RoutedEventArgs e)
        {
            string helpPath, helpTopic;
            helpPath = helpPath = HostApplicationServices.Current.FindFile(ResxResource.GetString("MigrateRibbon_Balloon_HelpFile"), null, FindFileHint.Default);
            helpTopic = ResxResource.GetString("MigrateRibbon_Balloon_HelpId");
            Help.ShowHelp(null, helpPath, HelpNavigator.TopicId, helpTopic);
        }

        public static void ShowInfoBalloon()
        {
            String regKey = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.UserRegistryProductRootKey;
            using (RegistryKey CUIRegKeyProduct = Registry.CurrentUser.OpenSubKey(regKey, true))
            {
                // Continues only when AutoMigrate exists and is either the int 0 or a value that
                // is not an int; a missing value or any nonzero int ends the method here.
                object automigrate = CUIRegKeyProduct.GetValue("AutoMigrate");
                if ((automigrate == null) || ((automigrate is int) && ((int)automigrate != 0)))
                    return;
                bool bValid = false;
                using (RegistryKey CUIRegKeyCustomization = Registry.CurrentUser.OpenSubKey(regKey + @"\Customization", true))
                {
                    if (CUIRegKeyCustomization != null)
                    {
                        String migpath = CUIRegKeyCustomization.GetValue("MigrationPath") as String;
                        // The match ignores case, so "r17.2" also counts; a missing, non-string or
                        // different MigrationPath leaves bValid false and no balloon is shown.
                        bValid = (migpath != null && String.Compare(migpath, "R17.2", StringComparison.OrdinalIgnoreCase) == 0);
                    }
                }

                if (bValid)
                {
                    string titleText = ResxResource.GetString("MigrateRibbon_Balloon_Title");
                    string appName = ResxResource.GetString("MigrateRibbon_Balloon_AppName");
                    string msgID = ResxResource.GetString("MigrateRibbon_Balloon_MessageID");
                    // The balloon needs the InfoCenter palette manager to be a PaletteMgr; any
                    // other manager, or none, means nothing is shown.
                    PaletteMgr manager = Autodesk.Windows.ComponentManager.InfoCenterPaletteManager as PaletteMgr;
                    if (manager == null)
                        return;
                    // Each call builds a fresh panel as the balloon content.
                    manager.ShowBalloon(msgID, appName, titleText, new CUIRibbonMigrationBalloon());
                }
            }
        }
    }
}
