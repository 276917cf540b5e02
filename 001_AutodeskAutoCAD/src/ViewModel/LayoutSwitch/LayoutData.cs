using System;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows.Features;

namespace Autodesk.AutoCAD.ViewModel.LayoutSwitch
{
    /// <summary>
    /// Internal implementation of LayoutData
    /// </summary>
    internal class LayoutData : TabItemData, IDisposable
    {
        /// <summary>
        /// Local storage.
        /// </summary>
        private bool mIsDisposed;

        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(bool), typeof(LayoutData), new PropertyMetadata(false));
        /// <summary>
        /// True means user can switch into editing name mode.
        /// </summary>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public static readonly DependencyProperty IsLayoutProperty =
            DependencyProperty.Register("IsLayout", typeof(bool), typeof(LayoutData));
        /// <summary>
        /// True means this item is a layout.
        /// </summary>
        public bool IsLayout
        {
            get { return (bool)GetValue(IsLayoutProperty); }
            set { SetValue(IsLayoutProperty, value); }
        }

        public static readonly DependencyProperty IsTitleEditingProperty =
            DependencyProperty.Register("IsTitleEditing", typeof(bool), typeof(LayoutData), new PropertyMetadata(false));
        /// <summary>
        /// True means in editing name mode.
        /// </summary>
        public bool IsTitleEditing
        {
            get { return (bool)GetValue(IsTitleEditingProperty); }
            set { SetValue(IsTitleEditingProperty, value); }
        }

        public static readonly DependencyProperty ExitEditModeProperty =
            DependencyProperty.Register("ExitEditMode", typeof(bool), typeof(LayoutData), new PropertyMetadata(false));
        /// <summary>
        /// This property is used to ask control to exit editing mode.
        /// </summary>
        public bool ExitEditMode
        {
            // Write-only: the control reads the dependency property, and this class never reads it
            // back.
            set { SetValue(ExitEditModeProperty, value); }
        }

        public static readonly DependencyProperty TooltipImageProperty =
            DependencyProperty.Register("TooltipImage", typeof(System.Windows.Media.Imaging.BitmapSource), typeof(LayoutData));
        /// <summary>
        /// The image used in the tooltip.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource TooltipImage
        {
            get { return (System.Windows.Media.Imaging.BitmapSource)GetValue(TooltipImageProperty); }
            set { SetValue(TooltipImageProperty, value); }
        }

        /// <summary>
        /// The name in internal database.
        /// </summary>
        public string GlobalName { get; private set; }

        /// <summary>
        /// The id of this layout.
        /// </summary>
        public ObjectId ObjectId { get; }

        /// <summary>
        /// The document contains this layout.
        /// </summary>
        private Document Doc { get; set; }

        /// <summary>
        /// Fixed width of the tab item.
        /// </summary>
        public double FixWidth
        {
            get { return mWidth; }
            set { mWidth = value; }
        }
        /// <summary>
        /// Starts at -1, which is below any real width.
        /// </summary>
        private double mWidth = -1d;

        /// <summary>
        /// LayoutData constructor.
        /// </summary>
        public LayoutData(ObjectId id, Document doc, string name, bool isLayout, bool isSelected)
        {
            ObjectId = id;
            Doc = doc;
            Title = name;
            TooltipImage = null;
            IsLayout = isLayout;
            if (!IsLayout)
            {
                // The model tab stores a reserved string rather than the passed name, so lookups
                // by GlobalName use that string whatever title is shown.
                GlobalName = Utilities.GetReservedString(ReservedStringEnumType.Model, false);
            }
            else
            {
                GlobalName = name;
            }
            IsSelected = isSelected;
            // Renaming is also switched off while this flag is on, so even a paper layout can be
            // non-editable.
            Boolean bIsLink = Utils.IsFlagOn(0x114, false);
            IsEditable = isLayout && !bIsLink;
        }

        /// <summary>
        /// Compare two layout items.
        /// </summary>
        /// <param name="layout">The layout to be compared with.</param>
        /// <returns>True means this two layouts are identical.</returns>
        public bool Equals(LayoutData layout)
        {
            // Matches on GlobalName only, ignoring case under the invariant culture, so two items
            // with the same name but different ObjectId or Title compare equal. Dereferences the
            // argument, so a null layout throws.
            return string.Compare(GlobalName, layout.GlobalName, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~LayoutData()
        {
            // Runs only when Dispose was not called, since Dispose suppresses finalization.
            DoDispose();
        }

        /// <summary>
        /// Set the name of this layout.
        /// </summary>
        /// <param name="newName">New layout name.</param>
        public void SetNames(string newName)
        {
            // The model tab keeps its fixed names; only paper layouts rename.
            if (!IsLayout)
            {
                return;
            }
            // A null or empty name is ignored, leaving both Title and GlobalName unchanged.
            if (string.IsNullOrEmpty(newName))
            {
                return;
            }
            // Title is set before GlobalName; setting Title can raise the title-changed handler,
            // which renames in the database by the old and new title.
            Title = newName;
            GlobalName = newName;
        }

        /// <summary>
        /// <see cref="TabItemData.GetTabItemWidth"/>
        /// </summary>
        public override double GetTabItemWidth()
        {
            return UserControls.LayoutSwitchControl.GetTabItemWidth(Title);
        }

        /// <summary>
        /// <see cref="TabItemData.IsDraggable"/>
        /// </summary>
        public override bool IsDraggable()
        {
            // Only paper layouts can be dragged; the model tab stays in place.
            if (IsLayout)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when the title is changed.
        /// </summary>
        protected override void OnTabItemTitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var thisLayout = sender as LayoutData;
            if (thisLayout == null || null == Doc)
            {
                return;
            }
            var value = e.NewValue as string;
            var oldvalue = e.OldValue as string;
            // Skips the first assignment from the constructor, where the old value is null, so
            // building an item never triggers a rename.
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(oldvalue))
            {
                return;
            }
            try
            {
                // The rename writes to the drawing, so the document lock is held around it; any
                // failure is swallowed and the new title stays on the tab.
                using (Doc.LockDocument())
                {
                    // Renames by the old and new title values, not by GlobalName, so the title
                    // must still match the database name when the change arrives.
                    LayoutManager.Current.RenameLayout(oldvalue, value);
                }
                SetNames(value);
            }
            catch (System.Exception)
            {
                //document is locked.
            }
        }

        /// <summary>
        /// Set the tab selection state of the layout.
        /// </summary>
        /// <param name="value">True means select the layout.</param>
        protected override void SetSelected(bool value)
        {
            // After disposal Doc is null, so selection and rename become no-ops.
            if (null == Doc)
            {
                return;
            }
            var db = Doc.Database;
            if (db == null)
            {
                return;
            }
            try
            {
                // An open-close transaction is used; any exception, such as a locked document,
                // leaves the tab state unchanged.
                using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                {
                    using (var dbObj = trans.GetObject(db.LayoutDictionaryId, OpenMode.ForRead))
                    {
                        var dbDict = dbObj as DBDictionary;
                        if (dbDict == null)
                            return;
                        var layoutObjectId = ObjectId.Null;
                        try
                        {
                            // GetAt throws when the name is missing from the dictionary; that case
                            // is treated as nothing to select.
                            layoutObjectId = dbDict.GetAt(GlobalName);
                        }
                        catch
                        {
                            return;
                        }
                        if (layoutObjectId.IsNull)
                        {
                            return;
                        }
                        using (var dbLayout = (Layout)trans.GetObject(layoutObjectId, OpenMode.ForRead))
                        {
                            // Writes only on a real change, so an unchanged selection does not
                            // open the layout for writing.
                            if (dbLayout.TabSelected != value)
                            {
                                dbLayout.TabSelected = value;
                            }
                        }
                        // Committed inside the dictionary's using block; an early return before
                        // this point leaves the transaction uncommitted.
                        trans.Commit();
                    }
                }
                // The picked tab's layout becomes the current one.
                if (value && !string.Equals(LayoutManager.Current.CurrentLayout, GlobalName, StringComparison.OrdinalIgnoreCase))
                {
                    using (Doc.LockDocument())
                    {
                        LayoutManager.Current.CurrentLayout = GlobalName;
                    }
                }
            }
            catch (System.Exception)
            {
                //document is locked.
            }
        }

        /// <summary>
        /// Execute IDisposable.Dispose() implementation.
        /// </summary>
        public void Dispose()
        {
            DoDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clear resources.
        /// </summary>
        private void DoDispose()
        {
            // Guards against running twice, once from Dispose and once from the finalizer.
            if (mIsDisposed)
            {
                return;
            }
            // Drops only the document reference; the document itself is not closed or disposed
            // here.
            Doc = null;
            mIsDisposed = true;
        }
    }
}
