/*
 * Builds the entries for a two-level quick-view list of Show Motion data. Level 0 yields one
 * expandable entry per sequence id from SMManager, labelled by its category. Level 1 yields one
 * leaf entry per shot in the Show Motion dialog's active category. Each record is opened read-only
 * and closed in a finally block. When an open fails with WasOpenForWrite, the cache is refreshed,
 * partial results are discarded and the enumeration restarts from the first id.
 */
#pragma warning disable 1591

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows.QuickView;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Quick-view data source backed by SMManager's sequence and shot ids and by the dialog held
    /// through a ShowMotionManager.
    /// </summary>
    class ShowMotionDataManager : QuickViewDataManager
    {
        /// <summary>
        /// Its SMControl is cast to ShowMotionViewsControl at level 1 for the active category, the
        /// node index and the play mask image.
        /// </summary>
        private ShowMotionManager mSMManager;

        public ShowMotionDataManager(ShowMotionManager sm)
        {
            mSMManager = sm;
        }

        /// <summary>
        /// Returns items for the requested level. Any level other than 0 or 1 returns an empty
        /// list.
        /// </summary>
        public override List<QuickViewData> GetListBoxData(int iLevel, int iPrevLevelItem)
        {
            // These play-status values are filled only at level 1, by GetPlayStatus.
            string sSequenceName = null, sActiveShot = null;
            SMManager.PlayMode playMode = default(SMManager.PlayMode);
            SMManager.PlayAction playAction = default(SMManager.PlayAction);
            bool bPaused = false;

            List<QuickViewData> data = new List<QuickViewData>();

            if (iLevel == 0)
            {
                // Show Motion categories will be displayed as parent nodes

                List<string> categoryList = new List<string>();

                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                // The flag means "restart needed". It starts true so the loop runs once, and it
                // becomes true again only on WasOpenForWrite.
                bool done = true;
                while (done)
                {
                    done = false;
                    int index = 0;
                    foreach (ObjectId objId in SMManager.GetSequenceIds())
                    {
                        ViewTableRecord seq = null;
                        try
                        {
                            seq = (ViewTableRecord)objId.Open(OpenMode.ForRead);

                            categoryList.Add(seq.CategoryName);
                            // The index counts records that opened, so a record whose Open throws
                            // takes no position.
                            QuickViewData item = new QuickViewData(iLevel, index++);
                            // An empty category name is shown with a localized placeholder label
                            // instead.
                            if (seq.CategoryName.Length == 0)
                                item.ImageName = ResxResource.GetString("QV_ShowMotion_Cat_None");
                            else
                                item.ImageName = seq.CategoryName;
                            item.HasChild = true;
                            data.Add(item);
                            Bitmap thumb = seq.Thumbnail;
                            item.Image = QuickViewManagerUtility.CreateBitmapSourceFromBitmap(thumb);
                            // Freezing makes the bitmap source immutable, so WPF can share it
                            // without change tracking.
                            item.Image.Freeze();
                            item.IsImageNameEditable = true;
                            BitmapImage leftImage = new BitmapImage();
                            leftImage.BeginInit();
                            // The relative pack URIs point at icons compiled into the AcWindows
                            // assembly. The left button gets the play icon and the right button
                            // gets the go icon.
                            leftImage.UriSource = new Uri("/AcWindows;component/Resources/Images/SMPlay.ico", UriKind.Relative);
                            leftImage.EndInit();
                            item.LeftButtonImage = leftImage;
                            BitmapImage rightImage = new BitmapImage();
                            rightImage.BeginInit();
                            rightImage.UriSource = new Uri("/AcWindows;component/Resources/Images/SMGo.ico", UriKind.Relative);
                            rightImage.EndInit();
                            item.RightButtonImage = rightImage;
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception e)
                        {
                            // A record that is open for write triggers a cache refresh and a
                            // rebuild of the whole list. Any other AutoCAD error skips only that
                            // record. An item already added to the data stays there.
                            if (e.ErrorStatus == ErrorStatus.WasOpenForWrite) // Fix issue when erasing a shot
                            {
                                SMManager.UpdateCachedData();
                                data.Clear();
                                categoryList.Clear();
                                done = true;
                                break;
                            }
                            continue;
                        }
                        catch (NullReferenceException)
                        {
                            // A null reference at any step also skips only this record. Entries
                            // added before the failure remain in the result.
                            continue;
                        }
                        finally
                        {
                            // The record is closed even when a step failed or the loop broke for a
                            // restart.
                            if (seq != null) seq.Close();
                        }
                    }
                }
            }
            else if (iLevel == 1)
            {
                // Fetches the current sequence name and play action. Further down they decide
                // whether a shot gets the play overlay.
                SMManager.GetPlayStatus(ref sSequenceName, ref sActiveShot, ref playMode, ref playAction, ref bPaused);

                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                ShowMotionViewsControl svdlg = (ShowMotionViewsControl)mSMManager.SMControl;
                Array shots = SMManager.GetShotIds(svdlg.ActiveCategoryName);
                // If the active category has no shots, the list falls back to the category of the
                // first sequence id. It also resets the dialog's node index to 0 and makes that
                // category active.
                if (shots.Length == 0)
                {
                    svdlg.NodeIndexArray = 0;
                    shots = SMManager.GetSequenceIds();
                    if (shots.Length > 0)
                    {
                        ObjectId objId = (ObjectId)shots.GetValue(0);
                        ViewTableRecord seq = null;
                        try
                        {
                            // Any failure here is swallowed, and shots keeps the empty result from
                            // the lookup above.
                            seq = (ViewTableRecord)objId.Open(OpenMode.ForRead);
                            shots = SMManager.GetShotIds(seq.CategoryName);
                            svdlg.ActiveCategoryName = seq.CategoryName;
                        }
                        catch { }
                        finally
                        {
                            if (seq != null) seq.Close();
                        }
                    }
                }

                bool done = true;
                while (done)
                {
                    done = false;
                    int index = 0;
                    foreach (ObjectId objId in shots)
                    {
                        ViewTableRecord shot = null;
                        try
                        {
                            shot = (ViewTableRecord)objId.Open(OpenMode.ForRead);
                            QuickViewData item = new QuickViewData(iLevel, index++);
                            item.ImageName = shot.Name;
                            item.HasChild = false;
                            item.IsImageNameEditable = true;
                            data.Add(item);
                            // The play-mask composite is used only for the shot whose name matches
                            // the playing sequence name, and only while the action is not
                            // Continue.
                            if (sSequenceName == item.ImageName && playAction != SMManager.PlayAction.Continue)
                            {

                                // The thumbnail is fitted into a fixed 256×256 transparent square
                                // so the mask lines up with it.
                                int width = 256;
                                int height = 256;

                                Bitmap composite = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                Graphics graphics = Graphics.FromImage(composite);

                                Bitmap thumb = shot.Thumbnail;

                                int x = 0;
                                int y = 0;

                                int newWidth = 0;
                                int newHeight = 0;

                                // Aspect-fit example: a 320×240 thumb has ratio 1.33 > 1, so
                                // newWidth is 256 and newHeight is 256·240/320 = 192, centred at y
                                // = 32. A 200×400 thumb has ratio 0.5, so newHeight is 256 and
                                // newWidth is 128, centred at x = 64.
                                double imageRat = (double)thumb.Width / (double)thumb.Height;
                                double viewRat = (double)width / (double)height;
                                if (imageRat > viewRat)
                                {
                                    newWidth = width;
                                    newHeight = (int)((double)newWidth * (double)thumb.Height / (double)thumb.Width);
                                    y = (height - newHeight) / 2;
                                }
                                else
                                {
                                    newHeight = height;
                                    newWidth = (int)((double)newHeight * imageRat);
                                    x = (width - newWidth) / 2;
                                }

                                graphics.DrawImage(thumb, x, y, newWidth, newHeight);
                                item.Image = QuickViewManagerUtility.CreateBitmapSourceFromBitmap(composite);
                                // The mask is stretched over the full square on top of the
                                // thumbnail. The next conversion captures both layers.
                                graphics.DrawImage(svdlg.GetPlayMaskImage(), 0, 0, width, height);
                                item.Image = QuickViewManagerUtility.CreateBitmapSourceFromBitmap(composite);
                                BitmapImage leftImage = new BitmapImage();
                                leftImage.BeginInit();
                                leftImage.UriSource = new Uri("/AcWindows;component/Resources/Images/SMPlay.ico", UriKind.Relative);
                                leftImage.EndInit();
                                item.LeftButtonImage = leftImage;
                                BitmapImage rightImage = new BitmapImage();
                                rightImage.BeginInit();
                                rightImage.UriSource = new Uri("/AcWindows;component/Resources/Images/SMGo.ico", UriKind.Relative);
                                rightImage.EndInit();
                                item.RightButtonImage = rightImage;
                            }
                            else
                            {
                                // Shots that are not playing use their stored thumbnail unchanged.
                                Bitmap thumb = shot.Thumbnail;
                                item.Image = QuickViewManagerUtility.CreateBitmapSourceFromBitmap(thumb);
                            }
                            item.Image.Freeze();
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception e)
                        {
                            // After the refresh the shot ids are fetched again for the active
                            // category, because the erased shot changes the set being iterated.
                            if (e.ErrorStatus == ErrorStatus.WasOpenForWrite) // Fix issue when erasing a shot
                            {
                                SMManager.UpdateCachedData();
                                shots = SMManager.GetShotIds(svdlg.ActiveCategoryName);
                                data.Clear();
                                done = true;
                                break;
                            }
                            continue;
                        }
                        catch (NullReferenceException)
                        {
                            continue;
                        }
                        finally
                        {
                            if (shot != null) shot.Close();
                        }
                    }
                }
            }

            // After a restart this holds only the entries gathered in the final pass.
            return data;
        }
    }
}
