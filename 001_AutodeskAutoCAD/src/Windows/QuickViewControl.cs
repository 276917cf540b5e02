using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// The thumbnails of a quick view level: level 0 for the first row, and for each level below
    /// the item of the level above it belongs to.
    /// </summary>
    internal delegate List<QuickViewData> GetListBoxData(int level, int prevLevelItem);

    /// <summary>
    /// A quick view: rows of named thumbnails, one row a level, above a control panel. Resting the
    /// pointer on a thumbnail makes it active and fills the next row with its children; clicking
    /// a drawing makes it the active one, clicking a layout makes it current; renaming a layout's
    /// name renames it; the wheel scrolls a row by the number of items given.
    /// </summary>
    internal abstract class QuickViewControl : UserControl
    {
        /// <summary>
        /// One row of thumbnails.
        /// </summary>
        protected class QuickViewLevel
        {
            readonly ListBox mListBox;

            public QuickViewLevel(ListBox listBox)
            {
                mListBox = listBox;
            }

            public ListBox GetListBox() => mListBox;
        }

        const int LevelCount = 2;

        /// <summary>
        /// The widths of a thumbnail (and of its name) in the first row and in the rows below.
        /// </summary>
        static readonly double[] ImageWidths = { 160, 120 };

        /// <summary>
        /// Shown for a thumbnail the host has no image for.
        /// </summary>
        static readonly BitmapSource BlankThumbnail = new BitmapImage(new Uri("pack://application:,,,/AcWindows;component/Resources/Images/qv_thumbnail.tif"));

        readonly GetListBoxData mGetListBoxData;
        readonly int mMouseWheel;
        readonly StackPanel mRows = new StackPanel();
        readonly DockPanel mRoot = new DockPanel();

        protected QuickViewLevel[] mLevelArray;
        protected ListBoxItem mActiveLBI;
        protected bool mbAllActiveLevelPreviewsSelected;
        protected Button mQVPinButton;
        protected bool mIsPinned;

        protected QuickViewControl(GetListBoxData getListBoxData, int nMouseWheel)
        {
            mGetListBoxData = getListBoxData;
            mMouseWheel = Math.Max(1, nMouseWheel);
            mLevelArray = new QuickViewLevel[LevelCount];
            for (int level = 0; level < LevelCount; level++)
            {
                var listBox = new ListBox { ItemTemplate = CreateItemTemplate() };
                listBox.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel)));
                listBox.ItemsPanel.VisualTree.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                ScrollViewer.SetHorizontalScrollBarVisibility(listBox, ScrollBarVisibility.Hidden);
                listBox.PreviewMouseWheel += OnMouseWheel;
                mLevelArray[level] = new QuickViewLevel(listBox);
                mRows.Children.Add(listBox);
            }
            DockPanel.SetDock(mRows, Dock.Top);
            mRoot.Children.Add(mRows);
            Content = mRoot;
        }

        bool mIdle = true;

        /// <summary>
        /// False while a command the quick view started runs, so the panel's buttons wait for it;
        /// true again once that command ends, is cancelled or fails.
        /// </summary>
        public bool Idle
        {
            get { return mIdle; }
            set
            {
                mIdle = value;
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (value || doc == null)
                    return;
                CommandEventHandler done = null;
                done = (sender, e) =>
                {
                    mIdle = true;
                    doc.CommandEnded -= done;
                    doc.CommandCancelled -= done;
                    doc.CommandFailed -= done;
                };
                doc.CommandEnded += done;
                doc.CommandCancelled += done;
                doc.CommandFailed += done;
            }
        }

        /// <summary>
        /// An unpinned view closes when it loses the focus.
        /// </summary>
        public bool IsPinned => mIsPinned;

        /// <summary>
        /// The first row's thumbnails as they were loaded.
        /// </summary>
        public List<QuickViewData> QVDataDefaultList { get; private set; }

        /// <summary>
        /// Loads the first row, registers the view as the one that hands out the default data, and
        /// adds the control panel below the rows.
        /// </summary>
        protected virtual void CustomiseUI()
        {
            QVDataDefaultList = Sized(mGetListBoxData(0, -1), 0);
            QuickViewDefaultDataProvider.SetUIControl(this);
            mLevelArray[0].GetListBox().ItemsSource = QVDataDefaultList;
            UIElement panel = GetControlPanel();
            if (panel != null && !mRoot.Children.Contains(panel))
            {
                DockPanel.SetDock(panel, Dock.Bottom);
                mRoot.Children.Insert(0, panel);
            }
        }

        protected abstract UIElement GetControlPanel();

        /// <summary>
        /// The row's thumbnails at the width of their level, the blank one where the host gave no
        /// image.
        /// </summary>
        static List<QuickViewData> Sized(List<QuickViewData> data, int level)
        {
            foreach (QuickViewData item in data)
            {
                item.ImageWidth = item.TextBoxMaxWidth = ImageWidths[Math.Min(level, ImageWidths.Length - 1)];
                item.Image ??= BlankThumbnail;
            }
            return data;
        }

        protected abstract void SetToolTipPinButton(bool bIsPinned);

        DataTemplate CreateItemTemplate()
        {
            var image = new FrameworkElementFactory(typeof(Image));
            image.SetBinding(Image.SourceProperty, new Binding(nameof(QuickViewData.Image)));
            image.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(QuickViewData.ImageWidth)));
            image.SetBinding(FrameworkElement.ToolTipProperty, new Binding(nameof(QuickViewData.ImageToolTip)));

            var name = new FrameworkElementFactory(typeof(NameTextBox), "ImageTextName");
            name.SetBinding(NameTextBox.mActualTextProperty, new Binding(nameof(QuickViewData.ImageName)));
            name.SetBinding(NameTextBox.mIsEditableProperty, new Binding(nameof(QuickViewData.IsImageNameEditable)));
            name.SetBinding(FrameworkElement.MaxWidthProperty, new Binding(nameof(QuickViewData.TextBoxMaxWidth)));

            name.AddHandler(LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                ((NameTextBox)sender).Renamed -= NameTextBox_Renamed;
                ((NameTextBox)sender).Renamed += NameTextBox_Renamed;
            }));

            // The play and go buttons, shown where the row gives their images (ShowMotion).
            var buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            buttons.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            buttons.AppendChild(CreateImageButton(nameof(QuickViewData.LeftButtonImage), nameof(QuickViewData.LeftButtonToolTip), true));
            buttons.AppendChild(CreateImageButton(nameof(QuickViewData.RightButtonImage), nameof(QuickViewData.RightButtonToolTip), false));

            var stack = new FrameworkElementFactory(typeof(StackPanel));
            stack.AppendChild(image);
            stack.AppendChild(name);
            stack.AppendChild(buttons);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.PaddingProperty, new Thickness(4));
            border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            border.AddHandler(MouseEnterEvent, new MouseEventHandler(ListBoxItem_MouseEnter));
            border.AddHandler(MouseRightButtonUpEvent, new MouseButtonEventHandler(ListBoxItem_MouseRightButtonUp));
            border.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(ListBoxItem_MouseLeftButtonUp));
            border.AppendChild(stack);
            return new DataTemplate { VisualTree = border };
        }

        FrameworkElementFactory CreateImageButton(string imagePath, string toolTipPath, bool left)
        {
            var image = new FrameworkElementFactory(typeof(Image));
            image.SetBinding(Image.SourceProperty, new Binding(imagePath));
            image.SetValue(FrameworkElement.WidthProperty, 16.0);
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetBinding(FrameworkElement.ToolTipProperty, new Binding(toolTipPath));
            button.SetBinding(VisibilityProperty, new Binding(imagePath) { Converter = new NullToVisibilityConverter() });
            button.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                int level = -1, index = -1;
                if (((FrameworkElement)sender).DataContext is QuickViewData data && FindLevelIndex(GetListBoxItemFromImageBorder(((FrameworkElement)sender).FindVisualParent<Border>()), ref level, ref index))
                    OnImageButton(data, level, left);
                e.Handled = true;
            }));
            button.AppendChild(image);
            return button;
        }

        sealed class NullToVisibilityConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => value == null ? Visibility.Collapsed : Visibility.Visible;
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
        }

        /// <summary>
        /// The play (left) or go (right) button of a thumbnail was clicked.
        /// </summary>
        protected virtual void OnImageButton(QuickViewData data, int level, bool left)
        {
        }

        /// <summary>
        /// A click on a drawing makes it the active drawing; on a layout, makes that layout of its
        /// drawing current.
        /// </summary>
        protected virtual void ListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = GetListBoxItemFromImageBorder(sender);
            if (!(item?.DataContext is QuickViewData data) || !(data.CustomData is Document doc))
                return;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
            if (!data.HasChild)
            {
                using (doc.LockDocument())
                    LayoutManager.Current.CurrentLayout = data.ImageName;
            }
            e.Handled = true;
        }

        /// <summary>
        /// A layout's new name renames it in its drawing, made active first as a click does (the
        /// layout manager works on the active drawing); a name the host refuses is put back.
        /// </summary>
        void NameTextBox_Renamed(object sender, RenamedEventArgs e)
        {
            var box = (NameTextBox)sender;
            if (!(box.DataContext is QuickViewData data) || !(data.CustomData is Document doc))
                return;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
            try
            {
                using (doc.LockDocument())
                    LayoutManager.Current.RenameLayout(e.OldName, e.NewName);
                data.ImageName = e.NewName;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                box.ActualText = e.OldName;
            }
        }

        /// <summary>
        /// The thumbnail under the pointer becomes active.
        /// </summary>
        protected virtual void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Border border)
                ActivateListBoxItem(border);
        }

        protected virtual void ListBoxItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        protected ListBoxItem GetListBoxItemFromImageBorder(object sender)
        {
            return ((sender as FrameworkElement)?.TemplatedParent as ContentPresenter)?.TemplatedParent as ListBoxItem;
        }

        /// <summary>
        /// The row and position of a thumbnail; false when it is in no row.
        /// </summary>
        protected bool FindLevelIndex(ListBoxItem item, ref int level, ref int index)
        {
            if (item == null)
                return false;
            for (int i = 0; i < mLevelArray.Length; i++)
            {
                int at = mLevelArray[i].GetListBox().ItemContainerGenerator.IndexFromContainer(item);
                if (at >= 0)
                {
                    level = i;
                    index = at;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes the thumbnail active and, when it has children, shows them in the next row.
        /// </summary>
        protected void ActivateListBoxItem(Border border)
        {
            ListBoxItem item = GetListBoxItemFromImageBorder(border);
            int level = -1, index = -1;
            if (!FindLevelIndex(item, ref level, ref index))
                return;
            mActiveLBI = item;
            item.IsSelected = true;
            if (level + 1 < mLevelArray.Length && item.DataContext is QuickViewData data && data.HasChild)
                mLevelArray[level + 1].GetListBox().ItemsSource = Sized(mGetListBoxData(level + 1, index), level + 1);
        }

        /// <summary>
        /// Reloads the row's thumbnails for the active item of the row above, so their previews are
        /// taken again; select marks them all as the active previews.
        /// </summary>
        protected void UpdateAllActiveLevelPreviews(bool select, int level)
        {
            mbAllActiveLevelPreviewsSelected = select;
            if (level <= 0 || level >= mLevelArray.Length)
                return;
            int parent = mLevelArray[level - 1].GetListBox().SelectedIndex;
            List<QuickViewData> data = Sized(mGetListBoxData(level, parent), level);
            if (select)
                data.ForEach(item => item.Active = true);
            mLevelArray[level].GetListBox().ItemsSource = data;
        }

        protected void UpdatePinState(bool isPinned)
        {
            mIsPinned = isPinned;
            SetToolTipPinButton(isPinned);
        }

        /// <summary>
        /// The element of that name in the active thumbnail, or null.
        /// </summary>
        protected T FindNameInListBoxDataTemplate<T>(string name) where T : class
        {
            var presenter = mActiveLBI?.FindVisualChild<ContentPresenter>();
            return presenter?.ContentTemplate?.FindName(name, presenter) as T;
        }

        protected NameTextBox GetActiveImageTextBox()
        {
            return FindNameInListBoxDataTemplate<NameTextBox>("ImageTextName");
        }

        void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer viewer = ((ListBox)sender).FindVisualChild<ScrollViewer>();
            if (viewer == null)
                return;
            for (int i = 0; i < mMouseWheel; i++)
            {
                if (e.Delta > 0)
                    viewer.LineLeft();
                else
                    viewer.LineRight();
            }
            e.Handled = true;
        }
    }
}
