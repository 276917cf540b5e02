/*
 * A WPF dialog that asks for a point cloud color scheme name, either proposing a free default for
 * a new scheme or pre-filling the current name for a rename. On OK the trimmed text is checked in
 * turn for a clash with an existing scheme name, emptiness, forbidden characters and length. The
 * first failure is reported through a task dialog and the window stays open. On success it sets
 * DialogResult to true, stores the text in NewName and closes.
 */
using System;
using System.Collections.Generic;
using Autodesk.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using System.Windows;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.Features.PointCloud.PointCloudColorMapping
{
    /// <summary>
    /// Dialog to create or rename a color scheme
    /// </summary>
    public partial class ColorSchemeNameDlg : System.Windows.Window
    {
        /// <summary>
        /// Longest name prefix shown in error messages before "..." is appended, e.g. a
        /// 30-character name is shown as its first 25 characters plus "...".
        /// </summary>
        private const Int32 chop = 25;
        private PointCloudMap pointCloudMap;
        private DialogType dialogType;
        private string currentName;
        private string newName;

        public ColorSchemeNameDlg(PointCloudMap data, DialogType type, string curName)
        {
            InitializeComponent();
            pointCloudMap = data;
            dialogType = type;

            // set title
            if (dialogType == DialogType.Rename)
            {
                this.Title = ResxResource.GetString("POINTCLOUD_RenameColorScheme");
                currentName = curName;
            }
            else if (dialogType == DialogType.Create)
            {
                this.Title = ResxResource.GetString("POINTCLOUD_NewColorScheme");
                // The new default is the localized label plus a space and the smallest counter
                // from 0 that the map does not report as taken, e.g. if suffixes 0 and 1 exist it
                // becomes suffix 2.
                currentName = ResxResource.GetString("POINTCLOUD_ColorScheme") + " ";
                int j1 = 0;
                while (pointCloudMap.HasSchemeName(currentName + j1.ToString()))
                    j1++;
                currentName += j1.ToString();
            }

            SchemeName.Text = currentName;
            // The text is selected and focused so typing at once replaces the proposed name.
            SchemeName.SelectAll();
            SchemeName.Focus();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shortens the name to chop characters plus "..." and wraps it in double quotes for use in
        /// error messages.
        /// </summary>
        private string PName(string newName)
        {
            newName = (newName.Length <= chop) ? newName : newName.Substring(0, chop) + "...";
            newName = "\"" + newName + "\"";
            return newName;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Leading and trailing spaces are trimmed, so an all-space entry counts as empty.
            string str = SchemeName.Text.Trim();

            Dictionary<string, string> valuesList = new Dictionary<string, string>();
            valuesList.Add("ObjectName", ResxResource.GetString("POINTCLOUD_ColorScheme"));

            // A rename that leaves the name unchanged skips every check and closes with success;
            // the ordinal comparison is case-sensitive, so a change of case alone is checked as a
            // new name.
            if (dialogType != DialogType.Rename || String.Compare(str, currentName, StringComparison.Ordinal) != 0)
            {
                // The clash check runs before the empty check, so an empty string is first looked
                // up in the map.
                if (pointCloudMap.HasSchemeName(str))
                {
                    // Unlike PName, this value is shortened but not quoted.
                    valuesList.Add("NewlyCreatedName", (str.Length <= chop) ? str : str.Substring(0, chop) + "...");
                    ShowTaskDialog(Autodesk.AutoCAD.Internal.QuadatorTaskDialogs.StandardDuplicateNameError, valuesList);
                    return;
                }
                else if (str.Length == 0)
                {
                    String FieldName = ResxResource.GetString("POINTCLOUD_ColorScheme_name");
                    valuesList.Add("FieldName", FieldName);
                    ShowTaskDialog(Autodesk.AutoCAD.Internal.QuadatorTaskDialogs.StandardInvalidNameEmptyName, valuesList);
                    return;
                }
                else if (str.IndexOfAny(new char[] { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`' }) != -1)
                {
                    String FieldName = ResxResource.GetString("POINTCLOUD_ColorScheme_name");
                    valuesList.Add("FieldName", FieldName);
                    valuesList.Add("FieldValue", PName(str));
                    ShowTaskDialog(Autodesk.AutoCAD.Internal.QuadatorTaskDialogs.StandardInvalidNameValueUnsupportedCharacters, valuesList);
                    return;
                }
                else if(str.Length > 255)
                {
                    String FieldName = ResxResource.GetString("POINTCLOUD_ColorScheme_name");
                    valuesList.Add("FieldName", FieldName);
                    valuesList.Add("FieldValue", PName(str));
                    ShowTaskDialog(Autodesk.AutoCAD.Internal.QuadatorTaskDialogs.StandardInvalidNameValueTooLong, valuesList);
                    return;
                }
            }

            // Callers of ShowDialog get true only on this path and can then read NewName.
            DialogResult = true;
            NewName = str;
            Close();
        }

        /// <summary>
        /// Stays null unless OK succeeds.
        /// </summary>
        public string NewName
        {
            get { return newName; }
            set { newName = value;  }
        }

        private void ShowTaskDialog(string key, Dictionary<string, string> values)
        {
            TaskDialog dlg = TaskDialog.CreateFromFile(QuadatorTaskDialogs.Source(), key, values);
            // The helper supplies this window's handle so the task dialog is shown against it.
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
            dlg.Show(helper.Handle);
        }

        /// <summary>
        /// type of the dialog
        /// </summary>
        public enum DialogType
        {
            Create = 0,
            Rename
        }
    }
}
