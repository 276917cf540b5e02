using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Internal.Windows;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using ColorDialog = Autodesk.AutoCAD.Windows.ColorDialog;
using DataBindings = Autodesk.AutoCAD.Windows.Data.DataBindings;
using NonEditableType = Autodesk.AutoCAD.Windows.Data.Selection.NonEditableType;
using Timer = System.Windows.Forms.Timer;

namespace Autodesk.AutoCAD.Ribbon
{
	/// <summary>
	/// This event associates the cloned object and the source.
	/// </summary>
	internal class ObjectClonedEventArgs : EventArgs
	{
		private object mObjFrom;
		private object mObjTo;

		public ObjectClonedEventArgs(object objFrom, object objTo)
		{
			mObjFrom = objFrom;
			mObjTo = objTo;
		}

		public object Source
		{
			get
			{
				return mObjFrom;
			}
		}

		public object Target
		{
			get
			{
				return mObjTo;
			}
		}
	}

	internal class BindableAppMenuItem : ApplicationMenuItem, INotifyObjectCloned
	{
		public event EventHandler<ObjectClonedEventArgs> ObjectCloned;

		/// <summary>
		/// Raised on the source item, with this as Source and the new copy as Target.
		/// </summary>
		private void OnObjectCloned(object clonedObj)
		{
			if (ObjectCloned != null)
			{
				ObjectCloned(this, new ObjectClonedEventArgs(this, clonedObj));
			}
		}

		/// <summary>
		/// Allows Ribbon component to clone an instance of the button.
		/// </summary>
		///
		/// <param name="source">The source object that is being cloned.</param>
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			//Avoid fire ObjectClonedEvent on a non-cloned object
			BindableAppMenuItem src = source as BindableAppMenuItem;
			if (src != null)
			{
				src.OnObjectCloned(this);
			}
		}
	}

	/// <summary>
	/// A split button that also copies <see cref="RibbonListButton.SynchronizeOption"/> when it is cloned.
	/// </summary>
	public class FixedRibbonSplitButton : RibbonSplitButton
	{
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			// SynchronizeOption is copied only when the source is a RibbonListButton. Otherwise
			// the base copy alone applies.
			RibbonListButton src = source as RibbonListButton;
			if (src == null)
				return;

			base.SynchronizeOption = src.SynchronizeOption;
		}
	}

	internal class BindableRibbonCombo : RibbonCombo, INotifyObjectCloned
	{
		public event EventHandler<ObjectClonedEventArgs> ObjectCloned;

		private void OnObjectCloned(object clonedObj)
		{
			if (ObjectCloned != null)
			{
				ObjectCloned(this, new ObjectClonedEventArgs(this, clonedObj));
			}
		}

		/// <summary>
		/// Allows Ribbon component to clone an instance of the button.
		/// </summary>
		///
		/// <param name="source">The source object that is being cloned.</param>
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			//Avoid fire ObjectClonedEvent on a non-cloned object
			BindableRibbonCombo src = source as BindableRibbonCombo;
			if (src != null)
			{
				src.OnObjectCloned(this);
			}
		}
	}

	internal class BindableRibbonGallery : RibbonGallery, INotifyObjectCloned
	{
		public event EventHandler<ObjectClonedEventArgs> ObjectCloned;

		private void OnObjectCloned(object clonedObj)
		{
			if (ObjectCloned != null)
			{
				ObjectCloned(this, new ObjectClonedEventArgs(this, clonedObj));
			}
		}

		/// <summary>
		/// Allows Ribbon component to clone an instance of the button.
		/// </summary>
		///
		/// <param name="source">The source object that is being cloned.</param>
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			//Avoid fire ObjectClonedEvent on a non-cloned object
			BindableRibbonGallery src = source as BindableRibbonGallery;
			if (src != null)
			{
				src.OnObjectCloned(this);
			}
		}
	}

	internal class BindableRibbonSlider : RibbonSlider, INotifyObjectCloned
	{
		public event EventHandler<ObjectClonedEventArgs> ObjectCloned;

		private void OnObjectCloned(object clonedObj)
		{
			if (ObjectCloned != null)
			{
				ObjectCloned(this, new ObjectClonedEventArgs(this, clonedObj));
			}
		}

		/// <summary>
		/// Allows Ribbon component to clone an instance of the button.
		/// </summary>
		///
		/// <param name="source">The source object that is being cloned.</param>
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			//Avoid fire ObjectClonedEvent on a non-cloned object
			BindableRibbonSlider src = source as BindableRibbonSlider;
			if (src != null)
			{
				src.OnObjectCloned(this);
			}
		}
	}

	internal class BindableButton : RibbonButton, INotifyObjectCloned
	{
		public event EventHandler<ObjectClonedEventArgs> ObjectCloned;

		private void OnObjectCloned(object clonedObj)
		{
			if (ObjectCloned != null)
			{
				ObjectCloned(this, new ObjectClonedEventArgs(this, clonedObj));
			}
		}

		/// <summary>
		/// Allows Ribbon component to clone an instance of the button.
		/// </summary>
		///
		/// <param name="source">The source object that is being cloned.</param>
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			//Avoid fire ObjectClonedEvent on a non-cloned object
			BindableButton src = source as BindableButton;
			if (src != null)
			{
				src.OnObjectCloned(this);
			}
		}
	}

	internal class BindableToggleButton : RibbonToggleButton, INotifyObjectCloned
	{
		public event EventHandler<ObjectClonedEventArgs> ObjectCloned;

		private void OnObjectCloned(object clonedObj)
		{
			if (ObjectCloned != null)
			{
				ObjectCloned(this, new ObjectClonedEventArgs(this, clonedObj));
			}
		}

		/// <summary>
		/// Allows Ribbon component to clone an instance of the button.
		/// </summary>
		///
		/// <param name="source">The source object that is being cloned.</param>
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			//Avoid fire ObjectClonedEvent on a non-cloned object
			BindableToggleButton src = source as BindableToggleButton;
			if (src != null)
			{
				src.OnObjectCloned(this);
			}
		}
	}

	internal class BindableSplitButton : RibbonSplitButton, INotifyObjectCloned
	{
		public event EventHandler<ObjectClonedEventArgs> ObjectCloned;

		private void OnObjectCloned(object clonedObj)
		{
			if (ObjectCloned != null)
			{
				ObjectCloned(this, new ObjectClonedEventArgs(this, clonedObj));
			}
		}

		/// <summary>
		/// Allows Ribbon component to clone an instance of the button.
		/// </summary>
		///
		/// <param name="source">The source object that is being cloned.</param>
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			//Avoid fire ObjectClonedEvent on a non-cloned object
			BindableSplitButton src = source as BindableSplitButton;
			if (src != null)
			{
				src.OnObjectCloned(this);
			}
		}
	}

	internal class ShowColorDialogCommand : IGalleryCommand, ICommand
	{
		public event EventHandler CanExecuteChanged;

		/// <summary>
		/// One dialog is shared by every instance, created lazily on first use and never released.
		/// </summary>
		private static ColorDialog mColorDialog;

		/// <summary>
		/// Gets the Singleton instance of ColorDialog.
		/// </summary>
		private static ColorDialog ColorDialog
		{
			get
			{
				if (mColorDialog == null)
				{
					mColorDialog = new ColorDialog();
				}
				return mColorDialog;
			}
		}

		private bool mIncludeByLayerByBlock = true;
		/// <summary>
		/// The index used with ColorMethod.None when the control holds no colour value.
		/// </summary>
		private readonly short mNoneColorIndex = 257;

		public ShowColorDialogCommand()
		{
			// A new instance has no subscribers yet, so this branch never runs. CanExecuteChanged
			// is never raised, which fits CanExecute always returning true.
			if (CanExecuteChanged != null)
			{
				CanExecuteChanged = null;
			}
		}

		/// <summary>
		/// This is the implementation of <see cref="System.Windows.Input.ICommand.CanExecute"/>.
		/// Always return true.
		/// </summary>
		public bool CanExecute(object parameter)
		{
			return true;
		}

		/// <summary>
		/// This is the implementation of <see cref="System.Windows.Input.ICommand.Execute"/>.
		/// It shows the ColorDialog. If the user click OK in the dialog,
		/// the selected color will save in the control's Value.
		/// </summary>
		public void Execute(object parameter)
		{
			// Any other parameter type is ignored without error.
			if (!(parameter is ItemsControlCommandParameter param))
			{
				return;
			}
			INamedValue value = param.Control.GetValue(param.CurrentProperty) as INamedValue;
			if (value != null)
			{
				// A named value whose Value is not a Color presets the dialog to null.
				ColorDialog.Color = value.Value as Color;
			}
			else
			{
				Color noneColor = Color.FromColorIndex(ColorMethod.None, mNoneColorIndex);
				//Preset the dialog's selected color to none, if the control's Value is null
				ColorDialog.Color = noneColor;
			}
			ColorDialog.IncludeByBlockByLayer = IncludeByLayerByBlock;
			// The control's value changes only when the dialog returns true. Cancel leaves it
			// untouched.
			if (ColorDialog.ShowModal() == true)
			{
				// The chosen Color is stored as the converter's output, so the control's value
				// stays in the same form it was read back as above.
				ColorToNamedValueConverter cvt = new ColorToNamedValueConverter();
				System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
				param.Control.SetValue(param.CurrentProperty, cvt.Convert(ColorDialog.Color, null, null, culture));
			}
		}

		/// <summary>
		/// Get/Set whether include ByLayer and ByBlock entries.
		/// </summary>
		public bool IncludeByLayerByBlock
		{
			get { return mIncludeByLayerByBlock; }
			set { mIncludeByLayerByBlock = value; }
		}
	}

  /// <summary>
  /// Base convert use for IsOptimizationEnabled feature.
  /// It has a HoldOnTimer that holds back the operation for a short
  /// time (250 ms) while the value keeps changing.
  /// </summary>
  internal class OptimizeBaseConverter : DependencyObject, IValueConverter
  {
    private object _value;
    private Type _targetType;
    private object _parameter;
    private System.Globalization.CultureInfo _culture;
    private Timer _holdOnTimer;
    private Document _document;

    public static readonly DependencyProperty IsOptimizationEnabledProperty =
      DependencyProperty.Register(
        "IsOptimizationEnabled",
        typeof(bool),
        typeof(OptimizeBaseConverter),
        new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Check if TargetPropertyChanged event happend.
    /// </summary>
    private static void TargetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      OptimizeBaseConverter converter = d as OptimizeBaseConverter;
      if (converter != null)
      {
        converter.OnTargetPropertyChanged(e);
      }
    }

    /// <summary>
    /// Constructor. creat timer and bind it with tick event. 
    /// </summary>
    public OptimizeBaseConverter() : base()
    {
      // This is a Windows Forms timer, so Tick runs on the thread that started it and Apply needs
      // no marshalling.
      _holdOnTimer = new Timer();
      _holdOnTimer.Interval = 250;
      _holdOnTimer.Tick += new EventHandler(holdOnTimer_Tick);
    }

    /// <summary>
    /// The tick event handler of HoldOnTimer.
    /// </summary>
    /// <param name="sender">this converter object</param>
    private void holdOnTimer_Tick(object sender, EventArgs e)
    {
      // Stopped before Apply so each held value is applied once, not on every 250 ms tick.
      _holdOnTimer.Stop();
      Apply(_value, _targetType, _parameter, _culture, _document);
    }

    /// <summary>
    /// Implementation of IValueConverter.Convert()
    /// if the HoldOnTimer is Enabled return DoNothing directly.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // While a held value is pending, source updates are dropped. This keeps the control from
      // jumping back to the old value before Apply runs.
      if (_holdOnTimer.Enabled == true)
        return Binding.DoNothing;
      return OnConvertTo(value, targetType, parameter, culture);
    }

    /// <summary>
    /// Implementation of IValueConverter.ConvertBack(). if IsOptimizationEnabled
    /// property is true back up params and start HoldOnTimer, Wait for a tick then reanalysis
    /// a command. if IsOptimizationEnabled is false invoke virtual method OnConvertBack
    /// to reanalysis a command directly.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (IsOptimizationEnabled)
      {
        BackUpAndHoldOn(value, targetType, parameter, culture);
        // UnsetValue stops the binding from writing to the source now. The write happens later
        // through Apply.
        return DependencyProperty.UnsetValue;
      }
      else
      {
        // Turning optimisation off drops any pending held value, so a stale value is not applied
        // after this direct one.
        if (_holdOnTimer.Enabled == true)
          _holdOnTimer.Stop();
        return OnConvertBack(value, targetType, parameter, culture);
      }
    }

    /// <summary>
    /// Back up parames and start/restart HoldOnTimer.
    /// </summary>
    private void BackUpAndHoldOn(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The timer restarts only when idle or when the value differs by reference. A value that
      // keeps changing keeps pushing the tick back, so only the last value within 250 ms is
      // applied.
      if (!_holdOnTimer.Enabled || _value != value)
      {
        _value = value;
        _targetType = targetType;
        _parameter = parameter;
        _culture = culture;
        // The active document is captured now so Apply can detect that the user switched documents
        // during the delay.
        _document = AcAp.DocumentManager.MdiActiveDocument;
        _holdOnTimer.Start();
      }
    }


    /// <summary>
    /// Convert source's value and pass the result as the parameter of Apply method.
    /// Derived class chould overrid this and retrun DoNothing to prevent the converter
    /// to invoke Apply method.
    /// </summary>
    protected virtual object OnConvertTo(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }

    /// <summary>
    /// Convert TargetType's value and pass the result as the parameter of Apply method.
    /// Derived class chould overrid this and retrun DoNothing to prevent the converter
    /// to invoke Apply method.
    /// </summary>
    protected virtual object OnConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }

    /// <summary>
    /// Analysis a command.
    /// </summary>
    protected virtual void Apply(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture, Document document)
    {
    }

    /// <summary>
    /// Gets/Set whether the optimize function to start
    /// </summary>
    public bool IsOptimizationEnabled
    {
      get { return (bool)this.GetValue(IsOptimizationEnabledProperty); }
      set { base.SetValue(IsOptimizationEnabledProperty, value); }
    }

    /// <summary>
    /// Stops any pending apply. The shown callback is not registered in the property metadata.
    /// </summary>
    private void OnTargetPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      _holdOnTimer.Stop();
    }
  }

  /// <summary>
  /// Use a command string to execute a command.
  /// </summary>
  internal class OptimizeCommandConverter : OptimizeBaseConverter
  {
    /// <summary>
    /// The command string. use the value as parameter. for example the Command property
    /// is "CMDECHO {0}"(without ""), this Command will execute "CMDECHO 0" if the value
    /// is number 0.
    /// </summary>
    public string Command
    {
      get;
      set;
    }

    /// <summary>
    /// Indicate whether the string as a MenuMacro.
    /// </summary>
    public bool IsMenuMacro
    {
      get;
      set;
    }

    protected override object OnConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      DoCommand(value);
      return DependencyProperty.UnsetValue;
    }

    protected override void Apply(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture, Document document)
    {
      // A value held while another document was active is discarded rather than sent to the
      // current one.
      if (document != AcAp.DocumentManager.MdiActiveDocument)
        return;
      DoCommand(value);
    }

    private void DoCommand(object value)
    {
      // UnsetValue, DoNothing and null mark "no value" and send nothing.
      if (value == DependencyProperty.UnsetValue)
        return;
      if (value == DataBindings.DoNothing)
        return;
      if (value == null)
        return;

      INamedValue nameV = value as INamedValue;
      if (nameV != null)
        value = nameV.Value;

      // The value fills the {0} placeholder. With Command "CMDECHO {0}" and value 0, the command
      // sent is "CMDECHO 0". Command must not be null.
      string cmd = string.Format(Command, value.ToString());
      // Marked as continuing so the current selection is kept while the command runs.
      AcAp.UIBindings.Collections.Selection.IsContinuing = true;
      RibbonUtil.SendStringToExecute(cmd, true, false, false, IsMenuMacro, null, RibbonItemHost.Ribbon, true, true);
    }
  }

  internal class HatchCommand : DependencyObject, ICommand
  {
    public event EventHandler CanExecuteChanged;

    private string mCommandString;

    public string CommandString
    {
      get { return mCommandString; }
      set { mCommandString = value; }
    }

    private ICommand mCommandHandler;

    public ICommand CommandHandler
    {
      get { return mCommandHandler; }
      set { mCommandHandler = value; }
    }

    private void DoCommand(object parameter)
    {
      // Same flow as Execute. CommandString takes precedence over CommandHandler.
      if (!CheckObjectsOnLockedLayer())
      {
        if (!string.IsNullOrEmpty(CommandString))
        {
          AcAp.UIBindings.Commands[CommandString].Execute(parameter);
        }
        else if (CommandHandler != null)
        {
          CommandHandler.Execute(parameter);
        }
      }
    }

    private bool mCanExecute = true;

    /// <summary>
    /// isOptimized is ignored. Such an instance has neither a command string nor a handler, so
    /// Execute does nothing.
    /// </summary>
    public HatchCommand(bool isOptimized)
    {

    }

    public HatchCommand(string cmdStr)
    {
      CommandString = cmdStr;
    }

    public HatchCommand(ICommand cmdHdr)
    {
      CommandHandler = cmdHdr;
    }

    public bool CanExecute(object parameter)
    {
      return mCanExecute;
    }

    public void SetCanExecute(bool value)
    {
      // The event fires only on an actual change, so setting the same value twice notifies no one.
      if (mCanExecute != value)
      {
        mCanExecute = value;
        if (CanExecuteChanged != null)
        {
          CanExecuteChanged(this, EventArgs.Empty);
        }
      }
    }

    public void Execute(object parameter)
    {
      // The locked-layer check runs first and also removes those objects from the selection. When
      // it reports true, nothing is executed.
      if (!CheckObjectsOnLockedLayer())
      {
        if (!string.IsNullOrEmpty(CommandString))
        {
          AcAp.UIBindings.Commands[CommandString].Execute(parameter);
        }
        else if (CommandHandler != null)
        {
          CommandHandler.Execute(parameter);
        }
      }
    }

    /// <summary>
    /// Removes selected objects on locked layers. Returns true, after telling the user,
    /// if any were found outside hatch creation, so the command is not run.
    /// </summary>
    private bool CheckObjectsOnLockedLayer()
    {
      // The removal happens even during hatch creation. Only the warning and the stop are skipped
      // there.
      int numberObjectsOnLockedLayer = AcAp.UIBindings.Collections.Selection.RemoveNonEditableObjects(NonEditableType.LockedLayer);
      if (numberObjectsOnLockedLayer > 0 && !AcAp.UIBindings.HatchCommands.IsHatchCreation)
      {
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("NumberOfObjectsOnLockedLayer", numberObjectsOnLockedLayer.ToString());
        // The dialog is modal over the main window and gets the count as a named parameter.
        TaskDialog.CreateFromFile(QuadatorTaskDialogs.Source(), QuadatorTaskDialogs.PropertiesObjectsOnLockedLayers, paramDic).Show(AcAp.MainWindow.Handle);
        return true;
      }
      return false;
    }
  }

  internal class HatchCommands : ILookup<HatchCommand>
  {
    Dictionary<string, HatchCommand> mCommands;

    /// <summary>
    /// This constructor cache all HatchCommand which are often used in Ribbon.
    /// </summary>
    public HatchCommands()
    {
      mCommands = new Dictionary<string, HatchCommand>();
      // These names map to the built-in hatch commands as handlers. Any other key falls back to
      // the string lookup in the indexer.
      mCommands.Add("PickPoints", new HatchCommand(AcAp.UIBindings.HatchCommands.PickPoints));
      mCommands.Add("SelectObjects", new HatchCommand(AcAp.UIBindings.HatchCommands.SelectObjects));
      mCommands.Add("RemoveBoundaries", new HatchCommand(AcAp.UIBindings.HatchCommands.RemoveBoundaries));
      mCommands.Add("LaunchDialog", new HatchCommand(AcAp.UIBindings.HatchCommands.LaunchDialog));
      mCommands.Add("SetOrigin", new HatchCommand(AcAp.UIBindings.HatchCommands.SetOrigin));
      mCommands.Add("MatchProperties", new HatchCommand(AcAp.UIBindings.HatchCommands.MatchProperties));
      mCommands.Add("RecreateBoundaries", new HatchCommand(AcAp.UIBindings.HatchCommands.RecreateBoundaries));
    }

    /// <summary>
    /// key is the name(string) of command.
    /// </summary>
    public HatchCommand this[string key]
    {
      get
      {
        HatchCommand command = null;
        // An unknown key creates a command that treats the key as a CommandString and caches it,
        // so later lookups return the same instance. A null key throws.
        if (mCommands.TryGetValue(key, out command))
          return command;
        command = new HatchCommand(key);
        mCommands.Add(key, command);
        return command;
      }
    }

    /// <summary>
    /// Returns this instance so bindings can reach the indexer through a Commands path.
    /// </summary>
    public HatchCommands Commands
    {
      get
      {
        return this;
      }
    }
  }
}
