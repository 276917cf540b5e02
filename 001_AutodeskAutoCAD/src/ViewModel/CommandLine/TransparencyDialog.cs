/*
 * Runs the modal dialog that sets two opacities, general and rollover, each with a slider on a
 * percent scale. Callers pass and read fractions; the constructor scales them to percent and the
 * two getters divide by 100 again. The handlers keep the rollover value no lower than the general
 * one and raise GeneralOpacityChanged whenever the general slider moves. Pressing the preview
 * button raises PreviewStart. PreviewEnd follows once, on release or when the mouse leaves the
 * button; mInPreview ensures no second PreviewEnd fires for the same start.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	public partial class TransparencyDialog : Window
	{
		/// <summary>
		/// Both arguments are fractions, where 1.0 means fully opaque.
		/// </summary>
		public TransparencyDialog(double generalOpacity, double rolloverOpacity)
        {
            InitializeComponent();

            // Set up opacity for Sliders
            mSliderGeneral.Value = CoerceOpacity(mSliderGeneral, generalOpacity);
			mSliderRollover.Value = this.CoerceOpacity(this.mSliderRollover, rolloverOpacity);
		}

		private double CoerceOpacity(Slider slider, double opacity)
		{
			if (opacity * 100.0 > slider.Maximum)
			{
				opacity = slider.Maximum;
			}
			if (opacity * 100.0 < slider.Minimum)
			{
				opacity = slider.Minimum;
			}
			// A fraction of 0.4 comes back as 40 on the slider's scale.
			return opacity * 100.0;
		}

		private void OnGeneralOpacityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
            
            // The general slider's ValueChanged can fire while InitializeComponent is still
            // running or while the constructor sets its value, before the rollover slider is
            // available, so the handler stops early then.
            if (mSliderRollover == null)
            {
                return;
            }
            
			// Raising general to 70 while rollover is 50 drags rollover up to 70.
			if (mSliderGeneral.Value > mSliderRollover.Value)
			{
                mSliderRollover.Value = mSliderGeneral.Value;
			}
			// Raised after the rollover adjustment, so a listener reading both getters sees a
			// consistent pair.
			if (GeneralOpacityChanged != null)
			{
				this.GeneralOpacityChanged(this, new EventArgs());
			}
		}

		private void OnRolloverOpacityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Moving rollover to 40 while general is 60 snaps it back to 60.
			if (this.mSliderGeneral.Value > this.mSliderRollover.Value)
			{
				this.mSliderRollover.Value = this.mSliderGeneral.Value;
			}
		}

		private void OnPreviewClicked(object sender, RoutedEventArgs e)
		{
			this.mInPreview = true;
			if (this.PreviewStart != null)
			{
				this.PreviewStart(this, new EventArgs());
			}
		}

		/// <summary>
		/// Without this guard, a release after the mouse left the button would raise PreviewEnd a
		/// second time, since OnMouseMove has already raised it.
		/// </summary>
		private void OnPreviewReleased(object sender, MouseEventArgs e)
		{
			if (!this.mInPreview)
			{
				return;
			}
			this.mInPreview = false;
			if (this.PreviewEnd != null)
			{
				this.PreviewEnd(this, new EventArgs());
			}
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!this.mInPreview)
			{
				return;
			}
			Point position = e.GetPosition(this.mButtonPreview);
			// The rectangle is in the button's own coordinates, matching the position taken
			// relative to the button.
			Rect rect = new Rect(0.0, 0.0, this.mButtonPreview.ActualWidth, this.mButtonPreview.ActualHeight);
			if (rect.Contains(position))
			{
				return;
			}
			this.mInPreview = false;
			if (this.PreviewEnd != null)
			{
				this.PreviewEnd(this, new EventArgs());
			}
		}

		private void OnOK(object sender, EventArgs e)
		{
			base.DialogResult = new bool?(true);
			base.Close();
		}

		public double GeneralOpacity
		{
			get
			{
				// Converts the percent back to a fraction, for example 40 to 0.4.
				return this.mSliderGeneral.Value / 100.0;
			}
		}

		public double RolloverOpacity
		{
			get
			{
				return this.mSliderRollover.Value / 100.0;
			}
		}

		public event EventHandler GeneralOpacityChanged;

		public event EventHandler PreviewStart;

		public event EventHandler PreviewEnd;

		private bool mInPreview;
	}
}
