/*
 * Opens the quick views of the open drawings and of the active drawing's layouts, and supplies
 * their rows. Each manager is one lazily created instance whose InvokeQVCtrl puts the control from
 * CreateControl in a frame owned by the host's main window and tracks that frame in QVFrame. The
 * controls call back for rows by level, and layout rows come from LayoutData in tab order. The
 * drawings view's menu commands return through PerformCommand, which runs host commands on the
 * active or the chosen drawing.
 */
using System.Windows;
using System.Windows.Interop;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Windows.QuickView
{
    /// <summary>
    /// The rows of a quick view, level by level.
    /// </summary>
    internal abstract class QuickViewDataManager
    {
        public abstract List<QuickViewData> GetListBoxData(int iLevel, int iPrevLevelItem);
    }

    /// <summary>
    /// Opens one kind of quick view in its frame, a tool window owned by the main window, and
    /// closes it. The frame is null while the view is closed; an unpinned view closes when its
    /// frame loses the focus to anything but the layout menu it opened.
    /// </summary>
    internal abstract class QuickViewManager
    {
        /// <summary>
        /// Thumbnails a wheel notch scrolls.
        /// </summary>
        protected const int MouseWheelItems = 1;

        /// <summary>
        /// Set just before the frame is shown and cleared by CloseQVCtrl or by the frame's Closed
        /// handler, so a frame the user closes leaves no stale reference.
        /// </summary>
        public System.Windows.Window QVFrame { get; private set; }

        protected abstract QuickViewControl CreateControl();

        protected abstract string Title { get; }

        public void InvokeQVCtrl()
        {
            QuickViewControl control = CreateControl();
            var frame = new System.Windows.Window
            {
                Title = Title,
                Content = control,
                WindowStyle = WindowStyle.ToolWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
            };
            // The frame becomes a Win32 owned window of the host's main window, so it stays above
            // that window and is minimized with it.
            new WindowInteropHelper(frame).Owner = Application.MainWindow.Handle;
            // The comparison keeps a late Closed from an earlier frame from clearing QVFrame after
            // a newer frame has replaced it.
            frame.Closed += (sender, e) => { if (QVFrame == frame) QVFrame = null; };
            frame.Deactivated += (sender, e) =>
            {
                // A pinned view, or a drawings or layouts control whose InvokedExternalUI is set,
                // stays open when its frame is deactivated; every other deactivation closes it.
                if (!control.IsPinned && !(control is QuickViewDocumentsControl { InvokedExternalUI: true }) && !(control is QuickViewLayoutsControl { InvokedExternalUI: true }))
                    CloseQVCtrl();
            };
            QVFrame = frame;
            frame.Show();
        }

        public void CloseQVCtrl()
        {
            System.Windows.Window frame = QVFrame;
            // Clearing before Close lets the Closed handler find QVFrame already null, and makes a
            // repeated call, or a call with no view open, do nothing.
            QVFrame = null;
            frame?.Close();
        }

        /// <summary>
        /// A thumbnail the host keeps, or null when it has none.
        /// </summary>
        protected static System.Windows.Media.Imaging.BitmapSource Thumbnail(System.Drawing.Bitmap bitmap)
        {
            return bitmap == null ? null : QuickViewManagerUtility.CreateBitmapSourceFromBitmap(bitmap);
        }

        /// <summary>
        /// The layouts of a drawing in tab order, as thumbnails of the level given.
        /// </summary>
        protected static List<QuickViewData> LayoutData(Document doc, int level)
        {
            var data = new List<QuickViewData>();
            if (doc == null)
                return data;
            var layouts = new List<DatabaseServices.Layout>();
            using (Transaction trans = doc.Database.TransactionManager.StartOpenCloseTransaction())
            {
                var dictionary = (DBDictionary)trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead);
                foreach (DBDictionaryEntry entry in dictionary)
                    layouts.Add((DatabaseServices.Layout)trans.GetObject(entry.Value, OpenMode.ForRead));
            }
            // Rows are numbered in tab order: layouts read as A, B, C with TabOrder 2, 0, 1 become
            // rows B = 0, C = 1, A = 2.
            int index = 0;
            foreach (DatabaseServices.Layout layout in layouts.OrderBy(l => l.TabOrder))
            {
                data.Add(new QuickViewData(level, index++)
                {
                    ImageName = layout.LayoutName,
                    Image = Thumbnail(layout.Thumbnail),
                    IsImageNameEditable = !layout.ModelType,
                    Current = string.Equals(layout.LayoutName, LayoutManager.Current.CurrentLayout, StringComparison.OrdinalIgnoreCase),
                    CustomData = doc,
                });
            }
            return data;
        }
    }

    /// <summary>
    /// QVDRAWING: the open drawings, and below the one the pointer rests on its layouts.
    /// </summary>
    internal class DocumentsQuickViewManager : QuickViewManager
    {
        static DocumentsQuickViewManager mInstance;

        public static DocumentsQuickViewManager GetInstance() => mInstance ??= new DocumentsQuickViewManager();

        protected override string Title => ResxResource.GetString("QV_Title_Drawings");

        protected override QuickViewControl CreateControl()
        {
            return new QuickViewDocumentsControl(GetListBoxData, PerformCommand, MouseWheelItems);
        }

        static List<Document> Documents()
        {
            return Application.DocumentManager.Cast<Document>().ToList();
        }

        List<QuickViewData> GetListBoxData(int level, int prevLevelItem)
        {
            // Level 0 lists every open drawing in the document manager's order; the captured index
            // numbers them 0, 1, 2, the positions PerformCommand and later levels use.
            if (level == 0)
            {
                int index = 0;
                return Documents().Select(doc => new QuickViewData(0, index++)
                {
                    ImageName = doc.Name,
                    Image = Thumbnail(doc.Database.ThumbnailBitmap),
                    HasChild = true,
                    Current = doc == Application.DocumentManager.MdiActiveDocument,
                    CustomData = doc,
                }).ToList();
            }
            // The documents are listed again, so prevLevelItem is read against the drawings open
            // now; -1 or an index past the end gives an empty list.
            List<Document> documents = Documents();
            return LayoutData(prevLevelItem >= 0 && prevLevelItem < documents.Count ? documents[prevLevelItem] : null, level);
        }

        /// <summary>
        /// The drawings menu's commands, for the drawing at the index of the first row.
        /// </summary>
        void PerformCommand(QuickViewDocumentsControl.QVCommand command, int level, int index)
        {
            List<Document> documents = Documents();
            // An index outside the list falls back to the active drawing, so index -1 with
            // CloseFile closes the active drawing.
            Document doc = index >= 0 && index < documents.Count ? documents[index] : Application.DocumentManager.MdiActiveDocument;
            Document active = Application.DocumentManager.MdiActiveDocument;
            switch (command)
            {
                // Window arrangement and session-wide commands run in the active drawing, whatever
                // row was chosen.
                case QuickViewDocumentsControl.QVCommand.WindowsArrangeIcons: Util.RunCommand(active, "_SYSWINDOWS _A", "", true); break;
                case QuickViewDocumentsControl.QVCommand.WindowsTileVertically: Util.RunCommand(active, "_SYSWINDOWS _V", "", true); break;
                case QuickViewDocumentsControl.QVCommand.WindowsTileHorizontally: Util.RunCommand(active, "_SYSWINDOWS _H", "", true); break;
                case QuickViewDocumentsControl.QVCommand.WindowsCascade: Util.RunCommand(active, "_SYSWINDOWS _C", "", true); break;
                case QuickViewDocumentsControl.QVCommand.CopyFileAsALink:
                    // Only a drawing with a file name is copied; otherwise the clipboard is left
                    // as it was.
                    if (!string.IsNullOrEmpty(doc?.Database.Filename))
                        Clipboard.SetText(doc.Database.Filename);
                    break;
                case QuickViewDocumentsControl.QVCommand.CloseAll: Util.RunCommand(active, "_CLOSEALL", "", true); break;
                case QuickViewDocumentsControl.QVCommand.CloseOtherFiles:
                    // Every drawing but the chosen one is sent a close; with the fallback above,
                    // an out-of-range index keeps the active drawing and closes the rest.
                    foreach (Document other in documents.Where(d => d != doc))
                        other.SendStringToExecute("_CLOSE ", false, true, false);
                    break;
                case QuickViewDocumentsControl.QVCommand.SaveAll: Util.RunCommand(active, "_SAVEALL", "", true); break;
                case QuickViewDocumentsControl.QVCommand.CloseFile: doc?.SendStringToExecute("_CLOSE ", true, true, false); break;
            }
        }
    }

    /// <summary>
    /// QVLAYOUT: the layouts of the active drawing.
    /// </summary>
    internal class LayoutsQuickViewManager : QuickViewManager
    {
        static LayoutsQuickViewManager mInstance;

        public static LayoutsQuickViewManager GetInstance() => mInstance ??= new LayoutsQuickViewManager();

        protected override string Title => ResxResource.GetString("QV_Title_Layouts");

        protected override QuickViewControl CreateControl()
        {
            // Whatever level is asked for, the rows are the active drawing's layouts tagged with
            // that level; the previous row index is ignored.
            return new QuickViewLayoutsControl((level, prev) => LayoutData(Application.DocumentManager.MdiActiveDocument, level), MouseWheelItems);
        }
    }
}
