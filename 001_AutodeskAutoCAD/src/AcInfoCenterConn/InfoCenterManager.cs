/*
 * Builds and wires the application's InfoCenter toolbar, then routes its searches, launches, help
 * requests, info balloons and button clicks to the host application. The constructor first opens
 * the connection object, because InitToolbar passes it on when it creates the toolbar. It then
 * hooks palette-manager events, profile changes and a one-shot timer that flushes queued balloons.
 * InitToolbar reads policy values from the machine registry and decides which optional buttons and
 * menus appear. Document activation and destruction events keep the stay-connected menu empty
 * while no drawing is open. The assistant button is set up later, on the first idle event.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml;

using Autodesk.Internal.InfoCenter;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;


namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class InfoCenterManager : IDisposable
    {
		/// <summary>
		/// Stays null when no toolbar exists, because the constructor assigns it only in that case;
		/// ShowInfoBalloonHandler checks for null before using it.
		/// </summary>
		private Autodesk.Internal.InfoCenter.PaletteMgr mInfoCenter;
        private ProductInfo mProdInfo;
        private DispatcherTimer mFlushBalloonQueueTimer;
        private CommCntrAcCon mCommCntrConn = null;
        private InfoToolbar mToolbar = null;
        /// <summary>
        /// Cleared by ToolbarFocusChanged once the toolbar gives up focus.
        /// </summary>
        private bool mTempRolloutActive = false;
        private const int mExchangeIndex = 4;
        /// <summary>
        /// True while no drawing is active; the document handlers compare against it so the
        /// stay-connected menu is rebuilt only when this state changes.
        /// </summary>
        private bool mbIsZeroDoc = false;
        /// <summary>
        /// Kept in a field so the sign-in handler stays referenced after the drop-down handler
        /// returns.
        /// </summary>
        private SignInHandler mLoginHandler;

		/// <summary>
		/// Ctor
		/// </summary>
		public InfoCenterManager()
		{
            mCommCntrConn = new CommCntrAcCon();
            mProdInfo = mCommCntrConn.GetProductInfo();
            InitToolbar();

			// Handle the query
			if (mToolbar != null)
            {
                // These events are subscribed only when a toolbar was created or found, so
                // queries, launches and help need a toolbar to reach this class.
                mInfoCenter = ComponentManager.InfoCenterPaletteManager;
                mInfoCenter.ICQuery += IcQueryHandler;
                mInfoCenter.IcLaunch += IcLaunchHandler;
                mInfoCenter.HelpClicked += InvokeHelp;
            }

            InfoCenter infoCenter = AcApp.InfoCenter;
			// ToolbarResizeTo ignores the width it receives and only refreshes the toolbar, so a
			// positive initial width just triggers one refresh.
			if (infoCenter.mInitWidth > 0)
				ToolbarResizeTo(infoCenter.mInitWidth);

            Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.CurrentProfileChanged += CurrProfileChanged;

			// Set a timer to wait for the UI to stabilize, then flush any balloon queue in the system. This would be basically the
			// initial balloons (e.g. disk space alert)
			this.mFlushBalloonQueueTimer = new System.Windows.Threading.DispatcherTimer();
            mFlushBalloonQueueTimer.Tick += FlushBalloonQueue;
            mFlushBalloonQueueTimer.Interval = new TimeSpan(0, 0, 1);
            mFlushBalloonQueueTimer.Start();

			// When the startup callback cannot be registered, the balloon is shown at once instead
			// of being deferred.
			if (!Utils.RegisterStartupUiCallback(2.0, new UiCallback(ShowInfoBalloon), 500))
				ShowInfoBalloon();
		}

		void FlushBalloonQueue(object sender, EventArgs e)
		{
			// Failures from the balloon manager are swallowed so the timer is still stopped in
			// finally.
			try
			{
				InfoBalloonManager infoBalloonManager = InfoBalloonManager.GetManager();
				if (infoBalloonManager != null)
					infoBalloonManager.FlushQueue();
			}
			catch (System.Exception)
			{
				// Only exceptions I see coming at this point are
				// asynchronous to this process.
			}
			finally
			{
				this.mFlushBalloonQueueTimer.Stop();
			}
		}

        void CurrProfileChanged(object sender, ProfileEventArgs e)
        {
            mCommCntrConn.OnCurrentProfileChanged();
        }

        void ShowInfoBalloon()
        {
            CUIRibbonMigrationBalloon.ShowInfoBalloon();
        }

		private void InitToolbar()
		{
			string keyName = HostApplicationServices.Current.MachineRegistryProductRootKey;
			using (RegistryKey prodKey = Registry.LocalMachine.OpenSubKey(keyName))
			{
				// The default of 0 selects CreateExchangeInfoCenter; any other value selects
				// CreateInfoCenter. Neither runs if a toolbar already exists.
				int infocenterStyle = (int)RibbonUtil.ReadProperty(prodKey, "CadManagerControl\\InfoCenter", "InfoCenterStyle", 0);

                if (ComponentManager.InfoCenterToolBar == null)
                {
                    if (infocenterStyle == 0)
                        ComponentManager.CreateExchangeInfoCenter(Utils.GetApplicationFrameHWnd(), mCommCntrConn);
                    else
                        ComponentManager.CreateInfoCenter(Utils.GetApplicationFrameHWnd(), mCommCntrConn);
                }

				mToolbar = ComponentManager.InfoCenterToolBar;

				// The sign-in button's sync and cloud entries.
				new Autodesk.AutoCAD.Windows.Sync.SyncManager();
				// Both objects are created only for what their constructors do; no reference to
				// them is kept.
				new Autodesk.AutoCAD.Windows.Sync.AboutAutodeskCloudMenuItem();

				// A handler on the routed ClickEvent catches clicks that bubble up from any button
				// inside the toolbar, so the target is picked out by its RibbonButton Id.
				mToolbar.AddHandler(
					ButtonBase.ClickEvent,
					new RoutedEventHandler((object s, RoutedEventArgs e) =>
					{
						if (e.OriginalSource is ButtonBase button)
						{
							var buttonItem = button.DataContext as RibbonButton;
							if (buttonItem is not null and { Id: "ID_IC_ExchangeButton" })	// item id
							{
								// Clearing Command stops the button's own command from running
								// with its parameter, so only the branch below handles the click.
								button.Command = null; // suppress passing CommandParameter to the command handler
								if (Utils.IsTrialUser)
									CartLink();
								else
									Autodesk.AutoCAD.ExchangeServices.Commands.OpenExchangeHomePage();
							}
						}
					})
				);

	            InfoCenter infoCenter = AcApp.InfoCenter;
				infoCenter.Host = ComponentManager.InfoCenterToolBarHost;
				// These delegates let the host InfoCenter report toolbar moves and resizes back to
				// this class.
				infoCenter.m_pToolbarMoveDelegate = new InfoToolbarMoveDelegate(ToolbarMoved);
				infoCenter.m_pToolbarResizeDelegate = new InfoToolbarResizeTo(ToolbarResizeTo);
				mToolbar.ToolbarFocusChanged += ToolbarFocusChanged;

				InfoBalloonManager.GetManager().OnShowInfoBalloon += ShowInfoBalloonHandler;

				// AutoCAD sets the application main window icon. Since
				// we don't know for sure AutoCAD was loaded from a managed
				// application, let's use its icon for task dialogs
				if (Autodesk.Windows.TaskDialog.DefaultWindowIcon is null)
					Autodesk.Windows.TaskDialog.DefaultWindowIcon = Autodesk.AutoCAD.Windows.Visuals.ApplicationIcon;

	            // store the current document state
	            mbIsZeroDoc = (Autodesk.AutoCAD.ApplicationServices.Document)Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == (Autodesk.AutoCAD.ApplicationServices.Document)null;

				int enableCadConnecting = (int)RibbonUtil.ReadProperty(prodKey, "CadManagerControl\\InfoCenter", "EnableCADConnecting", 0);
				// The document events are subscribed only when the policy value is nonzero and
				// there are stay-connected items to copy; otherwise the menu is never filled.
				if (enableCadConnecting != 0 && RibbonContent.StayConnectedButtonItems != null
					&& RibbonContent.StayConnectedButtonItems.Count != 0)
	            {
	                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;
	                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;
	                LoadStayConnectedMenu(!mbIsZeroDoc);
				}

	            CommandToolTipData ttData = new CommandToolTipData();
	            ttData.Title = ResxResource.GetString("TT_StayConnectedButtonTitle");
	            ttData.BasicContent = string.Format(ResxResource.GetString("TT_StayConnectedButtonContent"), RibbonUtilContent.CompanyName);
	            mToolbar.StayConnectedButton.ToolTip = ToolTipUtil.CreateToolTip(ttData);

	            int maintNotificationOption = (int)RibbonUtil.ReadProperty(prodKey, "CadManagerControl\\CommunicationCenter", "MaintenancePatchNotificationOption", 1);
	            // The option defaults to 1; only the value 3 hides the live-update entry.
	            mToolbar.IsLiveUpdateVisibleOnStayConnectedButton = !(maintNotificationOption == 3);

				mToolbar.IsExchangeButtonVisible = Autodesk.AutoCAD.ExchangeServices.ExchangeSettings.IsButtonVisible;

				mToolbar.WebServicesLoginButton.DropDownOpened += WebServicesLoginButton_DropDownOpened;
				// Assistant setup waits for the first idle event, and its handler then
				// unsubscribes itself.
				Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += OnIdle_InitAssistantHendler;

	            ClicUiHandler.Instance.Initialize();
			}
		}

		/// <summary>
		/// Opens a cart page whose URL template comes from the registry. Argument {0} is the region
		/// and {1} is the language, taken from the UI culture: "en-US" gives "US" and "en", and
		/// "fr" gives an empty region and "fr".
		/// </summary>
		private void CartLink()
		{
			string url = Utilities.GetRedirectedRegistryValue("RibbonControls\\FeaturedApps", "CartPageUrl");
			string[] localeTextArray = System.Globalization.CultureInfo.CurrentUICulture.Name.Split('-');
			string language = localeTextArray[0];
			string region = localeTextArray.Length > 1 ? localeTextArray[1] : string.Empty;

			var finalUrl = string.Format(url, region, language);
			if (!string.IsNullOrEmpty(finalUrl))
			{
				System.Diagnostics.Process.Start(
					new System.Diagnostics.ProcessStartInfo()
					{
						UseShellExecute = true,
						FileName = finalUrl,
					});
			}
		}

        private void WebServicesLoginButton_DropDownOpened(object sender, EventArgs e)
        {
            // A signed-in user needs no sign-in handler, so the items are left untouched.
            if (WSUtils.IsLoggedIn())
                return;

            // Because menu gets its clone first time when it opens, we need to set command handler afterwards
            var button = sender as Autodesk.Internal.InfoCenter.WebServicesLoginButton;
            if (button == null)
                return;

            // Stops at the first item whose Id is "ID_SIGN_IN" and that is a RibbonMenuItem. A new
            // SignInHandler is created each time the drop-down opens while the user is signed out.
            for (int i = 0; i < button.Items.Count; ++i)
            {
                if (button.Items[i].Id == "ID_SIGN_IN")
                {
                    var menu = button.Items[i] as RibbonMenuItem;
                    if (menu != null && menu.Id == "ID_SIGN_IN")
                    {
                        mLoginHandler = new SignInHandler();
                        menu.CommandHandler = mLoginHandler;
                        return;
                    }
                }
            }
        }

        private void LoadStayConnectedMenu(bool bShowItems)
        {
            // Always cleared first, so repeated calls never add the items twice; they are copied
            // back only when bShowItems is true.
            mToolbar.StayConnectedButtonItems.Clear();
            if(bShowItems)
                mToolbar.StayConnectedButtonItems.CopyFrom(RibbonContent.StayConnectedButtonItems);
        }

        /// <summary>
        /// A two-state switch. Going from no document to a document fills the menu, and going from
        /// a document to a null document empties it. Activations that leave the state unchanged do
        /// nothing.
        /// </summary>
        private void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            if ((Autodesk.AutoCAD.ApplicationServices.Document)e.Document != (Autodesk.AutoCAD.ApplicationServices.Document)null && mbIsZeroDoc)
            {
                mbIsZeroDoc = false;
                LoadStayConnectedMenu(true);
                return;
            }
            if ((Autodesk.AutoCAD.ApplicationServices.Document)e.Document != (Autodesk.AutoCAD.ApplicationServices.Document)null || mbIsZeroDoc)
                return;
            mbIsZeroDoc = true;
            LoadStayConnectedMenu(false);
        }

        private void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // A count of 1 means the document being destroyed is the last one, so the menu is
            // emptied before no drawing is left.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count != 1)
                    return;
            mbIsZeroDoc = true;
            LoadStayConnectedMenu(false);
        }

        private void OnIdle_InitAssistantHendler(object sender, EventArgs e)
        {
            // Runs once. The support-changed handler is attached only after Init, so status
            // changes are handled only from then on.
            AssistantHandler.Instance.Init(mToolbar, mProdInfo);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= OnIdle_InitAssistantHendler;
			AssistantHandler.Instance.AssistantSupportChanged += OnAssistantSupportStatusChanged;
        }

        private void OnAssistantSupportStatusChanged(object sender, EventArgs e)
        {
            // The toolbar item at index 15 is cast to RibbonButton, and its visibility follows the
            // assistant's Enabled flag.
            RibbonButton butt = mToolbar.Items[15] as RibbonButton;
            butt.IsVisible = AssistantHandler.Instance.Enabled;
			mToolbar.Refresh();
        }

		public InfoToolbar Toolbar
		{
			get { return mToolbar; }
		}

		public PaletteMgr PaletteManager
		{
			get 
			{
				// Initializes the palette manager on first access, so callers get a ready
				// instance.
				if ( !mInfoCenter.Initialized )
					mInfoCenter.Initialize();
				return mInfoCenter; 
			}
		}

		#region Event Handlers

		void ToolbarFocusChanged(object sender, EventArgs e)
		{
			InfoCenter infoCenter = AcApp.InfoCenter;
			// The host InfoCenter mirrors the toolbar's KeepFocus. When focus is released while
			// the temporary flag is set, the flag is cleared and a size change is reported with
			// false.
			infoCenter.KeepFocus = mToolbar.KeepFocus;
			if (!mToolbar.KeepFocus && mTempRolloutActive)
			{
				mTempRolloutActive = false;
				infoCenter.InfoToolbarSizeChanged(false);
			}
		}

		void ToolbarMoved()
		{
			if ((mToolbar != null))
				mToolbar.Moved();
		}

		void ToolbarResizeTo(int width)
		{
			if ((mToolbar != null))
				mToolbar.Refresh();
		}

		private void ShowInfoBalloonHandler(object sender, InfoBalloonEventArgs args)
		{
			if (mInfoCenter == null || args == null)
				return;

			// Three ways to show a balloon: a caller-supplied XAML fragment; an ImageSource placed
			// into XAML built without an image; or a XAML string that embeds the image's
			// ToString() as a URI.
			if (args.UseXaml)
				mInfoCenter.ShowBalloon(args.MessageID, args.AppName, args.Title, args.XamlFragment);
			else
			{
				if (args.ImageSource != null)
				{
					try
					{
						XmlTextReader reader = new XmlTextReader(new StringReader(ConvertMessageToXaml(args.MainMessage, args.DetailMessage, null)));
						FrameworkElement balloon = (FrameworkElement)System.Windows.Markup.XamlReader.Load(reader);
						reader.Close();

						if (balloon == null)
							return;

						if (balloon is StackPanel)
						{
							// Child 1 of the root StackPanel is taken to be a StackPanel, and the
							// image is inserted as its first child. If parsing or the cast fails,
							// the catch drops the balloon silently.
							StackPanel stackPanel = ((StackPanel)balloon).Children[1] as StackPanel;
							System.Windows.Controls.Image img = new System.Windows.Controls.Image();
							img.Stretch = System.Windows.Media.Stretch.Fill;
							img.Margin = new System.Windows.Thickness(0.0, 5.0, 0.0, 5.0);
							img.Source = args.ImageSource;
							stackPanel.Children.Insert(0, img);
						}
						
						mInfoCenter.ShowBalloon(args.MessageID, args.AppName, args.Title, balloon);
					}
					catch (System.Exception)
					{
						;
					}
					
					return;
				}

				// A null result means the template resource was missing, and then no balloon is
				// shown.
				string mainMessage = ConvertMessageToXaml(args.MainMessage, args.DetailMessage, args.Image == null ? null : args.Image.ToString());
				if (mainMessage == null)
					return;
				mInfoCenter.ShowBalloon(args.MessageID, args.AppName, args.Title, mainMessage);
			}
		}

		/// <summary>
		/// Chooses a byte-array resource template depending on whether an image URI is given,
		/// decodes it as ASCII, and fills the placeholders positionally. With an image the order is
		/// URI, main, detail; without one it is main, detail. Returns null when the resource is
		/// absent.
		/// </summary>
		internal string ConvertMessageToXaml(string mainMessage, string detailMessage, string imageUri)
		{
			byte[] resBuffer;
			string xaml;

			if (imageUri != null)
			{
				resBuffer = ResxResource.GetObject("DykTemplate") as byte [];
				if (resBuffer == null)
					return null;
				xaml = System.Text.Encoding.ASCII.GetString(resBuffer);
				if (xaml == null)
					return null;
				return string.Format(xaml, imageUri, mainMessage, detailMessage);
			}
			
			resBuffer = ResxResource.GetObject("DykTemplateNoImage") as byte [];
			if (resBuffer == null)
				return null;
			xaml = System.Text.Encoding.ASCII.GetString(resBuffer);
			if (xaml == null)
				return null;
			return string.Format(xaml, mainMessage, detailMessage);
		}

		// Handle event
		public void IcQueryHandler(object sender, InfoToolbarItemClickedEventArgs e)
		{
			if (!(sender is InfoToolbar))
				return;

			// Only queries from palette index 0 are logged and posted as search queries.
			if (e.PaletteIndex != 0)
				return;

			CipUtils.Instance().LogIcQuery(e.QueryText, e.PaletteIndex);

			if (e.PaletteIndex != mExchangeIndex)
				AcApp.PostSearchQuery(e.QueryText);
		}

		// Handle icLaunch event
		public void IcLaunchHandler(object sender, IcLaunchEventArgs e)
		{
			CipUtils.Instance().LogIcLaunch(e.mIcType, e.mGroup, e.mCategory, e.mTitle, e.mUrl);
		}

		const string HtmExt = ".htm";
		internal void InvokeHelp(object sender, HelpEventArgs e)
		{
			if (e.IsChmFile)
			{
				string topicFile = e.Topic;
				FileInfo fileInfo = new FileInfo(topicFile);

				CipUtils.Instance().SetUaLaunchType("InfoCenter");
				Utils.SetHelpContext("InfoCenter", "");
				// For a CHM topic such as "intro.HTM", the extension test ignores case, so it
				// matches and the topic is passed on as "intro". Other extensions, including
				// ".html", are left intact.
				if (fileInfo.Extension.Equals(HtmExt, StringComparison.InvariantCultureIgnoreCase))
				{
					int pos = topicFile.LastIndexOf(HtmExt, StringComparison.InvariantCultureIgnoreCase);
					topicFile = topicFile.Remove(pos, HtmExt.Length);
				}

				AcApp.InvokeHelp(e.ChmFilename, topicFile);
			}
			else
			{
				// Help that is not from a CHM file opens the event's Uri with an empty topic.
				AcApp.InvokeHelp(e.Uri, string.Empty);
			}
		}

		#endregion

        public void Dispose()
        {
            // Detaches the balloon handler that InitToolbar attached, so the balloon manager no
            // longer calls into this instance.
            mInfoCenter.Dispose();
			var infoBalloonManager = InfoBalloonManager.GetManager();
			if (infoBalloonManager != null)
				infoBalloonManager.OnShowInfoBalloon -= ShowInfoBalloonHandler;

        }
    }
}
