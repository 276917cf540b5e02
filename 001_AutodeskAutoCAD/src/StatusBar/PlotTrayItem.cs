/*
 * Animates the plot tray item while it is in the "Image.PrintProgress" state by swapping its state
 * image every half second. OnStateChanged starts or stops the DispatcherTimer, and each tick takes
 * the next frame name from mImageCycleIndex and passes it to SetActiveStateImage.
 */
using System;
using System.Windows;
using System.Windows.Threading;


namespace Autodesk.AutoCAD.StatusBar
{
    internal class PlotTrayItem : TrayItem
    {
        /// <summary>
        /// Not reset when the timer stops, so a restarted cycle resumes from the frame where it
        /// stopped.
        /// </summary>
        private int mImageCycleIndex = 0;
        private DispatcherTimer mImageCycleTimer;

        public PlotTrayItem()
        {
            mImageCycleTimer = new DispatcherTimer();
            mImageCycleTimer.Interval = TimeSpan.FromMilliseconds(500);
            mImageCycleTimer.Tick += new EventHandler(cycleImage_Tick);
        }

        protected override bool OnStateChanged(string state, object parameter)
        {
            // Ordinal, case-sensitive match. Any other state stops the cycle, and the base class
            // still handles every state.
            if (string.Compare(state, "Image.PrintProgress", StringComparison.Ordinal) == 0)
            {
                if (!mImageCycleTimer.IsEnabled)
                {
                    mImageCycleTimer.Start();
                }
            }
            else
            {
                if (mImageCycleTimer.IsEnabled)
                {
                    mImageCycleTimer.Stop();
                }
            }
            return base.OnStateChanged(state, parameter);
        }
        private void cycleImage_Tick(object sender, EventArgs e)
        {
            try
            {
                string imageName = null;
                switch (mImageCycleIndex)
                {
                    case 0:
                        imageName = "PrintProgress_1";
                        mImageCycleIndex = ++mImageCycleIndex;
                        break;
                    case 1:
                        imageName = "PrintProgress_2";
                        mImageCycleIndex = ++mImageCycleIndex;
                        break;
                    case 2:
                        imageName = "PrintProgress_3";
                        // Wrapping to 0 gives the sequence 1, 2, 3, 1, …, one frame per 500 ms
                        // tick.
                        mImageCycleIndex = 0;
                        break;
                    default:
                        imageName = "PrintProgress_1";
                        break;
                }

                SetActiveStateImage(imageName);
            }
            catch (Exception)
            {
                mImageCycleTimer.Stop();
            }
        }
    }
}
