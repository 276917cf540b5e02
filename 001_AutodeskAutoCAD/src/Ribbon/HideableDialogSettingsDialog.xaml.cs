using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Ribbon
{

    /// <summary>
    /// Interaction logic for HideableDialogSettingsDialog.xaml
    /// </summary>
    /// <remarks>Also keeps the unexpected close (CIP) dialog setting in sync with the registry</remarks>
    public partial class HideableDialogSettingsDialog : Window
    {
        private const string mCipUeId = "CIP.UnexpectedClose";
        private const string mCipRegistryPath = "Software\\Autodesk\\MC3";
        private const string mCipRegistryKey = "DisplayUnexpectedCloseDialog";
        private const string mHWOffRegistryKey = "DisableHWOffDialogs";
        /// <summary>
        /// Resolved once per dialog instance; an empty string is used if the resource lookup
        /// throws.
        /// </summary>
        private string mCipDlgName = HideableNonTaskDialogStrings.GetString("CIP_UnexpectedClose_Title");
        private string mCipCategory = HideableNonTaskDialogStrings.GetString("CIP_Category");

        /// <summary>
        /// Method to set up the dialog to deal with CIP messages
        /// </summary>
        /// <remarks>messages are generated if quadator crashes</remarks>
        public HideableDialogSettingsDialog() : base()
        {
            InitializeComponent();
            if ((mHideableDialogSettingsControl != null) && (HostApplicationServices.Current != null))
            {
                mHideableDialogSettingsControl.DefaultApplication = HostApplicationServices.Current.Product;
            }

            // CreateSubKey opens the key if it exists and creates it otherwise, so rk is not null
            // here and later reads and writes work on a first run.
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(mCipRegistryPath);

            int newCIPValue;
            object regCipValueObj = rk.GetValue(mCipRegistryKey);
            // A missing or non-numeric registry value is reset to 1, the shown state, and no
            // settings entry is made for it.
            if (regCipValueObj == null || !int.TryParse(regCipValueObj.ToString(), out newCIPValue))
            {
                rk.SetValue(mCipRegistryKey, 1);
            }
            else
            {
                // Only 0 means the user hid the CIP message; it is then listed as hidden (result
                // 1) so the control can offer to show it again.
                if (newCIPValue == 0)
                {
                    // The entry is added only when absent, so opening the dialog repeatedly does
                    // not add duplicates.
                    if (!TaskDialog.HideableDialogSettingsDictionary.ContainsKey(mCipUeId))
                    {
                        HideableDialogSettings hidDS = new HideableDialogSettings();
                        hidDS.Id = mCipUeId;
                        hidDS.Title = mCipDlgName;
                        hidDS.Category = mCipCategory;
                        // Uses DefaultApplication as set above; it is left unset when
                        // HostApplicationServices.Current was null.
                        hidDS.Application = mHideableDialogSettingsControl.DefaultApplication;
                        TaskDialog.HideableDialogSettingsDictionary.Add(hidDS);
                    }

                    TaskDialog.HideableDialogSettingsDictionary.SetResult(mCipUeId, 1);
                }
                else
                {
                    // Same as not creating the settings, probably a good idea
                    // to just clear the value in the case of direct registry
                    // editing by a user.
                    TaskDialog.HideableDialogSettingsDictionary.Remove(mCipUeId);
                }
            }
            rk.Close();
        }

        /// <summary>
        /// Event Handler for when Cancel button is clicked
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Event Handler for when OK button is clicked
        /// </summary>
        /// <remarks>
        /// Called when OK button is clicked on the dialog.
        /// </remarks>
        private void OnOK(object sender, RoutedEventArgs e)
        {
            // Save runs before the dialog closes so the dictionary holds the user's choices before
            // the registry check below.
            mHideableDialogSettingsControl.Save();
            base.DialogResult = true;
            base.Close();

            // The dictionary result is read only after Save(), so it reflects the user's choice; 0
            // here means the CIP message was checked to show again.
            if (TaskDialog.HideableDialogSettingsDictionary.GetResult(mCipUeId) == 0)
            {
                // Turning the message back on is stored as registry value 1, and the settings
                // entry is removed so the list stays in step with the registry.
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(mCipRegistryPath);
                rk.SetValue(mCipRegistryKey, 1);
                // Same as off because we are asking about this dialog here
                TaskDialog.HideableDialogSettingsDictionary.Remove(mCipUeId);
                rk.Close();
            }
        }

        /// <summary>
        /// Event Handler for when Help button is clicked
        /// </summary>
        /// <remarks>
        /// called when the help optin is chosen on the dialog
        /// </remarks>
        private void OnHelp(object sender, RoutedEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(null, "HiddenMessagesSettingsDialogbox");
        }

        /// <summary>
        /// Class to get messages form autocadresourcestrongs when using methods like GetString
        /// </summary>
        /// <remarks>Needed for non-task dialogs like CIP_UnexpectedClose_Title and String.Empty values</remarks>
        public static class HideableNonTaskDialogStrings
        {
            /// <summary>
            /// Static method to produce strings based on strID in resource manager
            /// </summary>
            /// <param name="strID">ID of the string needed to produce a resource string</param>
            /// <returns>resourceManager specific string</returns>
            public static string GetString(string strID)
            {
                try
                {
                    // Any lookup failure gives String.Empty instead of an exception, so callers
                    // never need their own try block.
                    return resourceManager.GetString(strID);
                }
                catch (System.Exception)
                {
                    return String.Empty;
                }
            }

            /// <summary>
            /// Static method to produce a resource object
            /// </summary>
            /// <param name="strID">ID of the string needed to produce a resource object</param>
            /// <returns>null if ID not found in resourcemanager</returns>
            public static object GetObject(string strID)
            {
                try
                {
                    // Failures return null, the same value used for an ID that is not found.
                    return resourceManager.GetObject(strID);
                }
                catch (System.Exception)
                {
                    return null;
                }
            }

            /// <summary>
            /// static ResourceManager in HideableNonTaskDialogStrings class
            /// </summary>
            /// <remarks>Needed for non-task dialogs when producing ID values from autocad</remarks>
            static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("Autodesk.AutoCAD.Windows.TaskDialog.HideableNonTaskDialogStrings",
                typeof(HideableNonTaskDialogStrings).Assembly);

        }
    }
}
