/*
 * Represents one layout thumbnail tile in the document-switch view as a WPF dependency object. Its
 * three commands turn clicks into a ThumbnailActionData naming the tile, then pass it to the
 * PerformThumbnailAction callback. Moving the mouse onto a tile requests a layout preview unless
 * FILETABTHUMBHOVER is 0. A static pending tile is set when the hovered tile has IsFirstOrLast
 * set. If FILETABTHUMBHOVER later changes to 1, the static system-variable handler sends that
 * tile's preview request.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// Carries out what a thumbnail tile asks for (publish, plot, activate or preview a layout).
    /// </summary>
    internal delegate void ThumbnailActionDelegate(ThumbnailActionData data);

    /// <summary>
    /// Holds the requested action and the target name; in this file the target is always the
    /// sending tile's Name.
    /// </summary>
    class ThumbnailActionData
    {
        public enum ActionType
        {
            Publish,
            Plot,
            ActivateLayout,
            /// <summary>
            /// Only the hover paths create this action, never a command.
            /// </summary>
            PreviewActivateLayout
        };

        private ActionType mAction;
        public ActionType Action { get { return mAction; } set { mAction = value; } }
        private string mActionTargetName;
        public string ActionTargetName { get { return mActionTargetName; } set { mActionTargetName = value; } }
    }

    class ThumbnailPreview : DependencyObject
    {
        public static readonly DependencyProperty ThumbnailProperty =
            DependencyProperty.Register("Thumbnail", typeof(BitmapSource), typeof(ThumbnailPreview));
        public BitmapSource Thumbnail
        {
            get { return (BitmapSource)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(ThumbnailPreview));
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        /// <summary>
        /// Only the three-argument constructor sets this, so the parameterless constructor leaves
        /// it false and blocks direct hover previews; the pending replay in the system-variable
        /// handler does not check it.
        /// </summary>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Decides whether hovering this tile makes it the shared pending preview.
        /// </summary>
        public bool IsFirstOrLast { get; set; }

        public static readonly DependencyProperty IsMouseOverOnPreviewProperty =
            DependencyProperty.Register(
                "IsMouseOverOnPreview",
                typeof(bool),
                typeof(ThumbnailPreview),
                new PropertyMetadata(false, OnMouseOverChanged));
        public bool IsMouseOverOnPreview
        {
            get { return (bool)GetValue(IsMouseOverOnPreviewProperty); }
            set { SetValue(IsMouseOverOnPreviewProperty, value); }
        }

        /// <summary>
        /// Every command and hover path builds nothing when this is null.
        /// </summary>
        public ThumbnailActionDelegate PerformThumbnailAction { get; set; }

        private ICommand mPublishCommand;
        /// <summary>
        /// Created on first read and cached, so bindings share one command instance; the same holds
        /// for the two commands below.
        /// </summary>
        public ICommand PublishCommand
        {
            get
            {
                if (mPublishCommand == null)
                {
                    mPublishCommand = Util.CreateDelegateCommand(Publish);
                }
                return mPublishCommand;
            }
        }
        private ICommand mPlotCommand;
        public ICommand PlotCommand
        {
            get
            {
                if (mPlotCommand == null)
                {
                    mPlotCommand = Util.CreateDelegateCommand(Plot);
                }
                return mPlotCommand;
            }
        }
        private ICommand mActivateLayoutCommand;
        public ICommand ActivateLayoutCommand
        {
            get
            {
                if (mActivateLayoutCommand == null)
                {
                    mActivateLayoutCommand = Util.CreateDelegateCommand(ActivateLayout);
                }
                return mActivateLayoutCommand;
            }
        }

        /// <summary>
        /// Runs once for the type, so a single static handler serves every tile.
        /// </summary>
        static ThumbnailPreview()
        {
            Application.SystemVariableChanged += QuadatorApplication_SystemVariableChanged;
        }

        /// <summary>
        /// A default tile stands for "Model", with no thumbnail and IsInitialized false.
        /// </summary>
        public ThumbnailPreview()
        {
            Thumbnail = null;
            Name = "Model";
        }

        public ThumbnailPreview(string name, BitmapSource thumbnail, bool initialized)
        {
            Name = name;
            Thumbnail = thumbnail;
            IsInitialized = initialized;
        }

        /// <summary>
        /// Acts only when FILETABTHUMBHOVER has changed to 1 while a pending tile exists; it then
        /// sends that tile's preview request and clears the pending tile, so each pending hover is
        /// replayed at most once.
        /// </summary>
        private static void QuadatorApplication_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (e.Changed && e.Name.Equals("FILETABTHUMBHOVER", StringComparison.InvariantCultureIgnoreCase))
            {
                if (s_pending_preview != null && (Int16)Application.GetSystemVariable("FILETABTHUMBHOVER") == 1)
                {
                    ThumbnailActionData tad = new ThumbnailActionData();
                    tad.Action = ThumbnailActionData.ActionType.PreviewActivateLayout;
                    tad.ActionTargetName = s_pending_preview.Name;
                    s_pending_preview.PerformThumbnailAction?.Invoke(tad);
                    s_pending_preview = null;
                }
            }
        }

        /// <summary>
        /// The pending tile is updated before the FILETABTHUMBHOVER check. With the variable at 0,
        /// hovering a first or last tile stores it and returns; setting the variable to 1 then
        /// previews that tile through the static handler. Moving the mouse off clears the pending
        /// tile first, so nothing is replayed.
        /// </summary>
        private static void OnMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var preview = d as ThumbnailPreview;
            if (preview == null) return;

            // Hovering any other tile drops a tile that an earlier hover left pending.
            if (preview.IsFirstOrLast)
                s_pending_preview = preview;
            else
                s_pending_preview = null;

            var newValue = (bool)e.NewValue;
            if (newValue == false)
                s_pending_preview = null;

            // The boxed system-variable value is unboxed as Int16, the same way the static handler
            // reads it.
            if ((Int16)Application.GetSystemVariable("FILETABTHUMBHOVER") == 0)
                return;

            // Only mouse entry (true) requests a preview; mouse exit sends nothing.
            if (newValue == true && preview.IsInitialized && preview.PerformThumbnailAction != null)
            {
                ThumbnailActionData tad = new ThumbnailActionData();
                tad.Action = ThumbnailActionData.ActionType.PreviewActivateLayout;
                tad.ActionTargetName = preview.Name;
                preview.PerformThumbnailAction(tad);
            }
        }

        /// <summary>
        /// Publish, Plot and ActivateLayout follow one pattern: they skip when no callback is set,
        /// otherwise they send their own action type with this tile's Name.
        /// </summary>
        private void Publish()
        {
            if (PerformThumbnailAction == null)
                return;
            ThumbnailActionData tad = new ThumbnailActionData();
            tad.Action = ThumbnailActionData.ActionType.Publish;
            tad.ActionTargetName = this.Name;
            PerformThumbnailAction(tad);
        }

        private void Plot()
        {
            if (PerformThumbnailAction == null)
                return;
            ThumbnailActionData tad = new ThumbnailActionData();
            tad.Action = ThumbnailActionData.ActionType.Plot;
            tad.ActionTargetName = this.Name;
            PerformThumbnailAction(tad);
        }

        private void ActivateLayout()
        {
            if (PerformThumbnailAction == null)
                return;
            ThumbnailActionData tad = new ThumbnailActionData();
            tad.Action = ThumbnailActionData.ActionType.ActivateLayout;
            tad.ActionTargetName = this.Name;
            PerformThumbnailAction(tad);
        }

        /// <summary>
        /// Shared by all tiles, so at most one tile is pending at any time.
        /// </summary>
        static private ThumbnailPreview s_pending_preview = null;
    }
}
