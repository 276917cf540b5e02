/*
 * Builds and maintains the settings-sync entries in the sign-in button's dropdown. Setup waits on
 * Application.Idle until the info center toolbar exists, then creates the menu items once,
 * attaches the dropdown and logout listeners, and detaches from Idle. Each time the dropdown
 * opens, items are inserted at the top according to SyncService state, status items are appended,
 * and every non-separator item is enabled or disabled. Clicks on handler-backed items go to
 * Execute. The checkable sync toggle instead acts through its IsChecked property change.
 */
using System;
using System.Windows.Input;
using Autodesk.Windows;
using Autodesk.Internal.InfoCenter;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.AutoCAD.Windows.Sync
{
    internal class SyncManager : ICommand
    {
        /// <summary>
        /// This item has no CommandHandler; it is checkable, and user toggles reach SyncService
        /// through OnMenuItemPropertyChanged.
        /// </summary>
        private RibbonMenuItem menuItemSyncMySetting;
        private RibbonMenuItem menuItemLoadSetting;
        private RibbonMenuItem menuItemCloudOptions;
        private RibbonMenuItem menuItemViewOnlineAccount;
        /// <summary>
        /// The uploading and downloading items only display status and have no command handler.
        /// </summary>
        private RibbonMenuItem menuItemUploadingSettings;
        private RibbonMenuItem menuItemDownloadingSettings;
        private RibbonMenuItem menuItemSyncAgain;
        private SyncBalloonNotification mBalloonNotificationManager;
        private DataSyncManager m_syncManager = null;
        /// <summary>
        /// The manager is fetched lazily. If GetManager returns null, it is asked again on the next
        /// access and callers skip their work.
        /// </summary>
        private DataSyncManager Manager
        {
            get
            {
                if (null == m_syncManager)
                {
                    m_syncManager = DataSyncManager.GetManager();
                }

                return m_syncManager;
            }
        }

        public SyncManager()
        {
            Core.Application.Idle += new EventHandler(Application_Idle);
            mBalloonNotificationManager = new SyncBalloonNotification();
        }

        void Application_Idle(object sender, EventArgs e)
        {
            // Returning without unsubscribing retries on the next idle until the toolbar appears.
            if (Autodesk.Windows.ComponentManager.InfoCenterToolBar == null)
            {
                return;
            }

            CreateMenuItems();
            RegisterListener();
            // A new delegate for the same instance and method compares equal, so this removes the
            // original subscription and setup runs only once.
            Core.Application.Idle -= new EventHandler(Application_Idle);
        }

        private void CreateMenuItems()
        {
            menuItemSyncMySetting = new RibbonMenuItem();
            menuItemSyncMySetting.Text = ResxResource.GetString("Sync_MenuItem_SyncMySettings");
            menuItemSyncMySetting.IsCheckable = true;
            menuItemSyncMySetting.IsToolTipEnabled = false;

            menuItemLoadSetting = new RibbonMenuItem();
            menuItemLoadSetting.Text = ResxResource.GetString("Sync_MenuItem_LoadSettings");
            menuItemLoadSetting.CommandHandler = this;
            menuItemLoadSetting.IsToolTipEnabled = false;

            menuItemCloudOptions = new RibbonMenuItem();
            menuItemCloudOptions.Text = ResxResource.GetString("Sync_MenuItem_CloudOptions");
            menuItemCloudOptions.CommandHandler = this;
            menuItemCloudOptions.IsToolTipEnabled = false;

            menuItemViewOnlineAccount = new RibbonMenuItem();
            menuItemViewOnlineAccount.Text = ResxResource.GetString("Sync_MenuItem_ViewOnlineAccount");
            menuItemViewOnlineAccount.CommandHandler = this;
            menuItemViewOnlineAccount.IsToolTipEnabled = false;

            menuItemSyncAgain = new RibbonMenuItem();
            menuItemSyncAgain.Text = ResxResource.GetString("Sync_MenuItem_SyncAgain");
            menuItemSyncAgain.CommandHandler = this;
            menuItemSyncAgain.IsToolTipEnabled = false;

            menuItemUploadingSettings = new RibbonMenuItem();
            menuItemUploadingSettings.Text = ResxResource.GetString("Sync_MenuItem_UploadingSettings");
            menuItemUploadingSettings.IsToolTipEnabled = false;

            menuItemDownloadingSettings = new RibbonMenuItem();
            menuItemDownloadingSettings.Text = ResxResource.GetString("Sync_MenuItem_DownloadingSettings");
            menuItemDownloadingSettings.IsToolTipEnabled = false;
        }

        /// <summary>
        /// This must follow CreateMenuItems and needs a non-null toolbar. Each call adds another
        /// subscription.
        /// </summary>
        public void RegisterListener()
        {
            Autodesk.Windows.ComponentManager.InfoCenterToolBar.WebServicesLoginButton.DropDownOpened += this.WebServicesLoginButton_DropDownOpened;

            if (null != Manager)
            {
                Manager.LoggedOut += OnManagerLoggedOut;
            }
        }

        /// <summary>
        /// The settings animation stops on every logout. The dialog appears only when a backup
        /// exists to restore or delete.
        /// </summary>
        private void OnManagerLoggedOut()
        {
            WebServicesLoginButton loginButton = Autodesk.Windows.ComponentManager.InfoCenterToolBar.WebServicesLoginButton;
            loginButton.StopAnimation(WebServicesAnimationType.Settings);

            if (!Manager.IsBackupAvailable)
            {
                return;
            }

            // If the dialog cannot be created, the backup is neither restored nor deleted.
            TaskDialog taskDialog = TaskDialog.CreateFromFile(QuadatorTaskDialogs.Source(), "AutoCAD.SignOut");
            if (taskDialog != null)
            {
                taskDialog.CustomMainIcon = Utils.GetQuadatorResourceIcon("IDI_SYNC_WARNING");

                int result = taskDialog.Show(Core.Application.MainWindow.Handle);
                // A dialog result of 1001 keeps the current settings and deletes the backup. Any
                // other result, including cancel, restores the previous settings.
                bool isSettingsInSync = (result == 1001);

                if (!isSettingsInSync)
                {
                    Manager.RestorePreviousSettings();
                }
                else
                {
                    Manager.DeleteBackupSettings();
                }
            }
        }

        private void WebServicesLoginButton_DropDownOpened(object sender, EventArgs e)
        {
            if (null == Manager)
            {
                return;
            }

            WebServicesLoginButton loginButton = sender as WebServicesLoginButton;
            if (loginButton == null)
            {
                return;
            }

            // This becomes true only when signed in with no active document. When signed out,
            // every item is enabled.
            bool noDocument = false;
            if (loginButton.IsLoggedIn)
            {
                if (Utils.IsCustSyncEnabled())
                {
                    // The checked state and text are refreshed before the toggle is shown.
                    UpdateMenuItemStates();

                    // Items are inserted in order at the top. With sync on and settings ready, and
                    // no documents open, positions 0 to 2 hold Load Settings, View Online Account
                    // and a separator.
                    int i = 0;
                    // While syncing is on and settings are ready, Load Settings replaces the
                    // toggle.
                    if (SyncService.IsSettingsReady && 1 == SyncService.OnlineSettingsSync)
                    {
                        loginButton.Items.Insert(i++, menuItemLoadSetting);
                    }
                    else
                    {
                        loginButton.Items.Insert(i++, menuItemSyncMySetting);
                    }

                    //Cloud Options should be enabled only when there is a document opened, since it requires database
                    if (Core.Application.DocumentManager.Count > 0)
                    {
                        loginButton.Items.Insert(i++, menuItemCloudOptions);
                    }

                    loginButton.Items.Insert(i++, menuItemViewOnlineAccount);
                    loginButton.Items.Insert(i++, new RibbonSeparator());

                    // Status items go at the end. The sync-again item replaces both progress items
                    // whenever the service is out of sync.
                    if (1 == SyncService.OnlineSettingsSync)
                    {
                        if (SyncService.IsOutOfSync == false)
                        {
                            if (SyncService.IsDownloading)
                            {
                                loginButton.Items.Add(new RibbonSeparator());
                                loginButton.Items.Add(menuItemDownloadingSettings);
                            }

                            if (SyncService.IsUploading)
                            {
                                loginButton.Items.Add(new RibbonSeparator());
                                loginButton.Items.Add(menuItemUploadingSettings);
                            }
                        }
                        else
                        {
                            loginButton.Items.Add(new RibbonSeparator());
                            loginButton.Items.Add(menuItemSyncAgain);
                        }
                    }
                }

                if (null == Core.Application.DocumentManager.MdiActiveDocument)
                {
                    noDocument = true;
                }
            }

            // This covers every item in the dropdown, including items added by other code;
            // separators are left as they are.
            foreach (var item in loginButton.Items)
            {
                if (!(item is RibbonSeparator))
                {
                    item.IsEnabled = !noDocument;
                }
            }
        }

        private void UpdateMenuItemStates()
        {
            if (null != Manager)
            {
                // The handler is detached while IsChecked is set in code, so the refresh itself
                // does not start a sync. It is then reattached.
                menuItemSyncMySetting.PropertyChanged -= OnMenuItemPropertyChanged;
                menuItemSyncMySetting.IsChecked = (1 == SyncService.OnlineSettingsSync);

                // The error text is shown only when syncing is on and out of sync.
                if (SyncService.IsOutOfSync && (1 == SyncService.OnlineSettingsSync))
                {
                    menuItemSyncMySetting.Text = ResxResource.GetString("Sync_MenuItem_SyncError");
                }
                else
                {
                    menuItemSyncMySetting.Text = ResxResource.GetString("Sync_MenuItem_SyncMySettings");
                }

                menuItemSyncMySetting.PropertyChanged += OnMenuItemPropertyChanged;
            }
        }

        private void OnMenuItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsChecked changes matter, and only the toggle is subscribed here, so the assert
            // branch flags an unexpected sender.
            if (e.PropertyName == RibbonCommandItem.IsCheckedPropertyName)
            {
                if (sender == menuItemSyncMySetting)
                {
                    SyncService.SyncMySettings();
                }
                else
                {
                    DebugUtil.Assert(false, "Invalid SSO DropDown item");
                }
            }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        private void RaiseCanExecuteChangedEvent()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Items are matched by reference. The toggle and status items have no CommandHandler, so
        /// their clicks never reach this method.
        /// </summary>
        public void Execute(object parameter)
        {
            RibbonMenuItem selectedItem = parameter as RibbonMenuItem;
            if (selectedItem == null)
            {
                return;
            }


            if (menuItemLoadSetting == selectedItem)
            {
                if (null != Manager)
                {
                    Manager.LoadCustomSettings();
                }
            }
            else if (menuItemCloudOptions == selectedItem)
            {
                // The online options command is queued as a command string, which needs a
                // document. That is why the dropdown shows Cloud Options only when one is open.
                Autodesk.AutoCAD.Util.SendStringToExecute(null, "_.ONLINEOPTIONS", false, false, false, false);
            }
            else if (menuItemViewOnlineAccount == selectedItem)
            {
                SyncService.ViewOnlineAccount();
            }
            else if (menuItemSyncAgain == selectedItem)
            {
                SyncService.SyncNow();
                // The flag is cleared right after the sync request, so the next dropdown opening
                // shows no sync-again item unless the service marks itself out of sync again.
                SyncService.IsOutOfSync = false;
            }
        }
    }
}
