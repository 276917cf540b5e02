/*
 * Supplies a bindable data holder and the one-way value converters used by the point cloud manager
 * tree's bindings. Most converters read the PointCloudItemType category of a bound PointCloudItem
 * and return a bool that enables or shows a menu entry, giving false for anything that is not a
 * PointCloudItem. Others turn a category into an icon image or localized type text, or turn an
 * MTreeViewItem container into a Visibility from its root status and sibling index. None convert
 * back: every ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Windows.Media;
using Autodesk.Windows.Themes;

namespace Autodesk.AutoCAD.ViewModel.PointCloudManager
{
    /// <summary>
    /// Dependency object exposing the list of item descriptors as a bindable property; the list is
    /// null until something assigns it.
    /// </summary>
    internal class PointCloudsData : DependencyObject
    {
        // Using a DependencyProperty as the backing store for DataItems.  This enables animation, styling, binding, etc..
        public static readonly DependencyProperty DataItemsProperty =
            DependencyProperty.Register("DataItems", typeof(IList<System.ComponentModel.ICustomTypeDescriptor>), typeof(PointCloudsData), new UIPropertyMetadata(null));
        public IList<System.ComponentModel.ICustomTypeDescriptor> DataItems
        {
            get
            {
                return (IList<System.ComponentModel.ICustomTypeDescriptor>)GetValue(DataItemsProperty);
            }

            set
            {
                SetValue(DataItemsProperty, value);
            }
        }
    } // end class

    public class RenameMenuConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            PointCloudItem item = o as PointCloudItem;
            if (item == null )
                return false;

            // True only for settings group items.
            if (item.CategoryId == PointCloudItemType.SettingsGroup)
                return true;
            return false;
        } // end method

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion runs only toward the view, so bindings that use these converters must be
            // one-way.
            throw new NotSupportedException();
        } // end method
        #endregion
    } // end class

    public class RestoreMenuConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // While the BLOCKEDITOR system variable is 1, the restore entry is off for every item;
            // this is checked before the item is even looked at.
            SystemVariable systemVariable = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["BLOCKEDITOR"];
            if (systemVariable != null && (short)systemVariable.Value == 1)
            {
                return false;
            }

            PointCloudItem item = o as PointCloudItem;
            if (item == null)
                return false;

            // Outside the block editor, only scans and legacy items can be restored.
            if (item.CategoryId == PointCloudItemType.Scan ||
                    item.CategoryId == PointCloudItemType.Legacy)
                return true;
            return false;
        } // end method

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        } // end method
        #endregion
    } // end class

    public class TurnOnOffMenuConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            PointCloudItem item = o as PointCloudItem;
            if (item == null)
                return false;
            // True for the six listed categories; settings groups and any other category get
            // false.
            if (item.CategoryId == PointCloudItemType.Scan ||
                    item.CategoryId == PointCloudItemType.ScanGroup ||
                    item.CategoryId == PointCloudItemType.Legacy ||
                    item.CategoryId == PointCloudItemType.Region ||
                    item.CategoryId == PointCloudItemType.RegionGroup ||
                    item.CategoryId == PointCloudItemType.UnassignedPoints)
                return true;
            return false;
        } // end method

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        } // end method
        #endregion
    } // end class

    public class IsolateMenuConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            PointCloudItem item = o as PointCloudItem;
            if (item == null)
                return false;
            // Only single regions and scans can be isolated; their group nodes cannot.
            if (item.CategoryId == PointCloudItemType.Region ||
                    item.CategoryId == PointCloudItemType.Scan)
                return true;
            return false;
        } // end method

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        } // end method
        #endregion
    } // end class

    public class MenuItemConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            PointCloudItem item = o as PointCloudItem;
            // True only for regions; null or any other category gives false.
            if (item == null || item.CategoryId != PointCloudItemType.Region)
                return false;
            return true;
        } // end method

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        } // end method
        #endregion
    } // end class

    public class PointCloudIconConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fallback icon for values that are not a PointCloudItemType and for categories with
            // no case below, such as Legacy and SettingsGroup.
            string iconNameBase = "pc_file";

            if (o is PointCloudItemType itemType)
            {
                switch (itemType)
                {
                    case PointCloudItemType.Scan:
                        iconNameBase = "pc_scan";
                        break;
                    case PointCloudItemType.Region:
                        iconNameBase = "pc_region";
                        break;
                    case PointCloudItemType.UnassignedPoints:
                        iconNameBase = "pc_unassigned";
                        break;
                    case PointCloudItemType.ScanGroup:
                        iconNameBase = "pc_scan_group";
                        break;
                    case PointCloudItemType.RegionGroup:
                        iconNameBase = "pc_region_group";
                        break;
                    default:
                        break;
                        // leave it alone
                }
            }

            // If Current Paletter theme is dark, load dark variant.
            string iconName = iconNameBase + ((ThemeManager.Instance.CurrentPaletteTheme.IsDark) ? "_dark" : "");

            // Loads a .tif from the AcWindows resource images. For example, a Region under a dark
            // palette theme resolves to pc_region_dark.tif, and a Legacy item under a light theme
            // resolves to pc_file.tif. The theme is read only at conversion time, so an existing
            // binding keeps its icon until it converts again.
            return new AdaptiveBitmap(new Uri("pack://application:,,,/AcWindows;Component/Resources/Images/" + iconName + ".tif"));
        } // end method

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        } // end method
        #endregion
    } // end class

    public class PointCloudTypeConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            string strText = string.Empty;
            // Null gives empty text. Scan and Legacy share the scan caption, and categories with
            // no branch, such as the group types, also return empty text.
            if (o == null)
                return strText;
            PointCloudItemType itemType = (PointCloudItemType)o;
            if (itemType == PointCloudItemType.Scan ||
                    itemType == PointCloudItemType.Legacy)
                strText = ResxResource.GetString("POINTCLOUD_PointCloudItemScan");
            else if (itemType == PointCloudItemType.Region)
                strText = ResxResource.GetString("POINTCLOUD_PointCloudItemRegion");
            else if (itemType == PointCloudItemType.UnassignedPoints)
                strText = ResxResource.GetString("POINTCLOUD_PointCloudItemUnassignedPoints");
            return strText;
        } // end method

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        } // end method
        #endregion
    } // end class

    public class TreeViewRootItemConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // Root items get Hidden, which keeps their layout space; nested items get Visible;
            // anything that is not an MTreeViewItem gets Collapsed.
            if (o is MTreeViewItem)
                return (o as MTreeViewItem)
                    .IsRootNode ? Visibility.Hidden : Visibility.Visible;
            return Visibility.Collapsed;
        } // end method

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        } // end method
        #endregion
    } // end class

    public class TreeViewItemIndexConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // A nested item at index 0 gives Hidden and any other nested item gives Visible; root
            // items and non-MTreeViewItem values give Collapsed. Index comes from the Header
            // lookup in MTreeViewItem, so a Header that is not found (-1) counts as Visible.
            if (o is MTreeViewItem)
            {
                if (!(o as MTreeViewItem).IsRootNode)
                {
                    if ((o as MTreeViewItem).Index == 0)
                        return Visibility.Hidden;
                    else
                        return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        } // end method

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        } // end method
        #endregion
    } // end class
} // end namespace
