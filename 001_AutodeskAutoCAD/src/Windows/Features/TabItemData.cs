using System.Windows;

namespace Autodesk.AutoCAD.Windows.Features
{
    #region TabItemData

    /// <summary>
    /// Definition of a Tab Item 
    /// </summary>
    abstract class TabItemData : DependencyObject
    {

        #region Constructor
        /// <summary>
        /// Default Constructor
        /// </summary>
        protected TabItemData() { }
        #endregion

        #region Method
        /// <summary>
        /// Abstract method for getting Tab Item size
        /// </summary>
        /// <returns></returns>
        public abstract double GetTabItemWidth();

        /// <summary>
        /// Each subclass must answer this.
        /// </summary>
        public abstract bool IsDraggable();

        #endregion

        #region Title
        /// <summary>
        /// Dependency property for Tab Item Title
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                "Title",
                typeof(string),
                typeof(TabItemData),
                new PropertyMetadata("", OnTitleChanged));

        /// <summary>
        /// Title of Tab Item (Drawing Name)
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Property to watch for a change in drawing title
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnTitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Dispatches the static dependency-property callback to the instance's virtual handler
            // so subclasses can react to renames.
            if (sender is TabItemData tabItemData)
            {
                tabItemData.OnTabItemTitleChanged(sender, e);
            }
        }
        #endregion

        #region IsSelected
        /// <summary>
        /// Dependency property for selecting a Tab Item
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                "IsSelected",
                typeof(bool),
                typeof(TabItemData),
                new PropertyMetadata(false, OnIsSelectedChanged));

        /// <summary>
        /// Property to allow a Tab Item to be selected
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Property to watch for selection changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnIsSelectedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Forwards only the new value; subclasses override SetSelected to apply it.
            if (sender is not TabItemData tabItemData)
            {
                return;
            }
            tabItemData.SetSelected((bool)e.NewValue);
        }
        #endregion

        #region IsPinned
        /// <summary>
        /// Dependency property for pinning a Tab Item
        /// </summary>
        public static DependencyProperty IsPinnedProperty =
            DependencyProperty.Register(
                "IsPinned",
                typeof(bool),
                typeof(TabItemData),
                new PropertyMetadata(false, OnIsPinnedChanged));

        /// <summary>
        /// Property to allow a Tab Item to be Pinned 
        /// </summary>
        public bool IsPinned
        {
            get { return (bool)GetValue(IsPinnedProperty); }
            set { SetValue(IsPinnedProperty, value); }
        }

        /// <summary>
        /// Property to watch for pinning changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnIsPinnedChanged(object sender, DependencyPropertyChangedEventArgs e)
        { }
        #endregion

        #region Methods

        /// <summary>
        /// Virtual Method for handling title changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        virtual protected void OnTabItemTitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        { }

        /// <summary>
        /// Virtual Method for handling tab selection changes
        /// </summary>
        /// <param name="value"></param>
        virtual protected void SetSelected(bool value)
        { }

        #endregion
    }

    #endregion
}
