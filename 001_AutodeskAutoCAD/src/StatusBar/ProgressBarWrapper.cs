/*
 * Shows progress for the UI while the drawn progress bar can live on its own STA thread with its
 * own dispatcher. The wrapper maps Value between Minimum and Maximum to a 0–100 percentage and
 * hands it to its content. With the static multithreading flag set, the content is a
 * LiveProgressBar: on first load it starts a worker thread, hosts a ProgressBar there through a
 * HostVisual and VisualTarget, and posts value and size updates to that thread's dispatcher.
 * Hiding the wrapper puts the worker bar to sleep after a delay, and showing it wakes the bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.StatusBar
{
    class ProgressBarWrapper : ContentControl
    {
        ProgressBar mProgressBar;
        LiveProgressBar mLiveProgressBar;
        /// <summary>
        /// Shared by all wrappers; it is set to true on the first construction and decides which
        /// content each later instance gets.
        /// </summary>
        static bool? mMultithreading;

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(ProgressBarWrapper),
            new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(ProgressBarWrapper),
            new PropertyMetadata(100.0));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(ProgressBarWrapper),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnValueChanged)));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ProgressBarWrapper).OnValueChanged((double)(e.NewValue));
        }

        public ProgressBarWrapper()
        {
            if (!mMultithreading.HasValue)
            {
                mMultithreading = true;
            }

            if (mMultithreading.Value)
            {
                Content = mLiveProgressBar = new LiveProgressBar();
            }
            else
            {
                Content = mProgressBar = new ProgressBar();
            }
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(ProgressBarWrapper_IsVisibleChanged);
        }

        /// <summary>
        /// Only the threaded bar reacts: becoming hidden starts its delayed sleep, and becoming
        /// visible wakes it at once.
        /// </summary>
        void ProgressBarWrapper_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (mLiveProgressBar != null)
            {
                if ((bool)e.NewValue)
                {
                    mLiveProgressBar.WakeUp();
                }
                else
                {
                    mLiveProgressBar.Sleep();
                }
            }
        }

        void OnValueChanged(double value)
        {
            // A negative value counts back from Maximum: with Maximum 100, -20 becomes 80.
            if (value < 0)
            {
                value = Maximum + value;
            }

            // Scales to percent: Minimum 0, Maximum 200 and value 50 give 25. Equal bounds divide
            // by 1 instead of 0, which gives (value - Minimum) * 100.
            value = ((value - Minimum) * 100) / ((Maximum == Minimum) ? 1 : (Maximum - Minimum));

            if (mProgressBar != null)
            {
                mProgressBar.Value = value;
            }

            if (mLiveProgressBar != null)
            {
                mLiveProgressBar.UpdateValue(value);
            }
        }
    }

    /// <summary>
    /// Threaded progress view; InitialValue keeps the last value so that a bar created later starts
    /// from it.
    /// </summary>
    class LiveProgressBar : VisualWrapper
    {
        public LiveProgressBar()
        {
            Loaded += new RoutedEventHandler(LiveProgressBar_Loaded);
            SizeChanged += new SizeChangedEventHandler(LiveProgressBar_SizeChanged);
        }

        public double InitialValue
        {
            get;
            set;
        }
        
        void LiveProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after an unload and reload; the Child check keeps one worker
            // thread per instance.
            if (Child == null)
            {
                Child = CreateProgressBarOnWorkThread();
            }          
        }

        public void UpdateValue(double value)
        {
            // Until the worker has built its bar, the value only goes into InitialValue, which
            // CreateProgressBar reads. Afterwards it is posted, because the bar belongs to the
            // worker thread's dispatcher.
            if (mProgressBar != null)
            {
                mProgressBar.Dispatcher.BeginInvoke(new Action<double>((v) =>
                {
                    mProgressBar.Value = v;
                }), value);
            }

            InitialValue = value;
        }
        void LiveProgressBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateSize();
        }

        /// <summary>
        /// Copies this element's actual size onto the worker's bar through that thread's
        /// dispatcher; it runs on size changes and once the worker bar has loaded.
        /// </summary>
        void UpdateSize()
        {
            if (mProgressBar != null)
            {
                mProgressBar.Dispatcher.BeginInvoke(new Action<double, double>((w, h) =>
                {
                    mProgressBar.Width = w;
                    mProgressBar.Height = h;
                }), ActualWidth, ActualHeight);
            }
        }

        private AutoResetEvent mEvent = new AutoResetEvent(false);

        private Visual CreateProgressBarOnWorkThread()
        {
            HostVisual hostVisual = new HostVisual();
            Thread thread = new Thread(new ParameterizedThreadStart(WorkerThread));
            thread.ApartmentState = ApartmentState.STA;
            thread.IsBackground = true;
            thread.Start(hostVisual);
            // Blocks the UI thread until the worker has created its VisualTarget, so the returned
            // HostVisual is already connected.
            mEvent.WaitOne();
            return hostVisual;
        }

        ProgressBar mProgressBar;
        void WorkerThread(object parameter)
        {
            // The VisualTarget is created on the worker thread, which then owns the tree set as
            // its RootVisual; the event is set right after, so the UI thread goes on while the bar
            // is built.
            var presentationSource = new VisualTargetPresentationSource((HostVisual)parameter);
            mEvent.Set();

            presentationSource.RootVisual = mProgressBar = CreateProgressBar();
            // Runs this thread's message loop; all posted value, size and sleep updates run here.
            Dispatcher.Run();
        }

        private ProgressBar CreateProgressBar()
        {
            var progressBar = new ProgressBar();
            progressBar.Loaded += new RoutedEventHandler(ProgressBar_Loaded);
            progressBar.BeginInit();
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            progressBar.Value = InitialValue;

            progressBar.EndInit();
            return progressBar;
        }

        void ProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            // This Dispatcher is the UI thread's, where UpdateSize can read ActualWidth and
            // ActualHeight before posting them back to the worker.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(UpdateSize));
        }

        DispatcherTimer mTimer;

        internal void WakeUp()
        {
            if (mProgressBar == null)
            {
                return;
            }

            // Stopping the timer cancels a pending sleep, so a hide followed by a show within 500
            // ms does not mark the bar sleeping.
            mTimer?.Stop();
            mProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                mProgressBar.IsSleeping = false             
            ));   
        }       

        /// <summary>
        /// Sleep takes effect only after 500 ms. Calling it again restarts the wait, and WakeUp
        /// stops the wait and clears IsSleeping.
        /// </summary>
        internal void Sleep()
        {
            if (mProgressBar == null)
            {
                return;
            }

            if (mTimer == null)
            {
                // The timer runs on the worker's dispatcher, so its Tick can set IsSleeping on the
                // bar directly.
                mTimer = new DispatcherTimer(DispatcherPriority.Background, mProgressBar.Dispatcher) { Interval = TimeSpan.FromMilliseconds(500) };
                mTimer.Tick += new EventHandler(TimerTick);
            }

            mTimer.Stop();
            mTimer.Start();            
        }

        void TimerTick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            mProgressBar.IsSleeping = true;
        }
    }

    /// <summary>
    /// Lays out a single Visual as its only visual child; setting Child removes the old one from
    /// the visual tree first.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Child")]
    class VisualWrapper : FrameworkElement
    {
        Visual mChild;
        public Visual Child
        {
            get { return mChild; }
            set
            {
                if (mChild != null)
                {
                    base.RemoveVisualChild(mChild);
                }

                mChild = value;

                if (mChild != null)
                {
                    base.AddVisualChild(mChild);
                }
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (mChild != null && index == 0)
            {
                return mChild;
            }

            throw new ArgumentOutOfRangeException("index");
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return mChild != null ? 1 : 0;
            }
        }
    }

    /// <summary>
    /// A presentation source over a VisualTarget, which lets a visual tree on the worker thread
    /// render into a HostVisual in the UI thread's tree.
    /// </summary>
    class VisualTargetPresentationSource : PresentationSource
    {
        VisualTarget mVisualTarget;
        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            mVisualTarget = new VisualTarget(hostVisual);
        }

        public override Visual RootVisual
        {
            get
            {
                return mVisualTarget.RootVisual;
            }
            set
            {
                Visual oldRoot = mVisualTarget.RootVisual;
                mVisualTarget.RootVisual = value;
                // After the root bookkeeping is updated, the new root is measured with unlimited
                // space and arranged at its desired size, because nothing else in this source lays
                // it out.
                RootChanged(oldRoot, value);
                UIElement root = value as UIElement;
                if (root != null)
                {
                    root.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    root.Arrange(new Rect(root.DesiredSize));
                }
            }
        }

        protected override CompositionTarget GetCompositionTargetCore()
        {
            return mVisualTarget;
        }

        public override bool IsDisposed
        {
            get
            {
                return false;
            }
        }
    }
}
