/*
 * Tracks which fraction stack style a text-editing control currently shows, and turns that into
 * two yes/no properties (diagonal or horizontal) that the view can bind to. Menu click handlers
 * pass each action to the static TextIPEUtils helpers. The stored style changes only when the
 * helper call for horizontal or diagonal returns true.
 */
using System.ComponentModel;
using System.Windows;

namespace Autodesk.AutoCAD.ViewModel.TextIPEControl
{
  /// <summary>
  /// Interaction logic for TextIPEStackCtrl.xaml
  /// </summary>
  public partial class TextIPEStackCtrl : System.Windows.Controls.UserControl, INotifyPropertyChanged
  {
    public enum FractionStyle
    {
      kInvalidStack = -1,
      kHorizontalStack = 0,
      kDiagonalStack = 1,
      kToleranceStack = 2,
      kDecimalStack = 3,
      kNumStackTypes = 4
    };

    /// <summary>
    /// Style held by this control. If left unset, the field would default to 0, which is
    /// kHorizontalStack.
    /// </summary>
    private FractionStyle mutexStyle;

    public event PropertyChangedEventHandler PropertyChanged;

    public FractionStyle MutexFractionStatus
    {
      get { return mutexStyle; }

      // A repeated value returns early, so no change event is raised. Otherwise only IsDiagonal
      // and IsHorizontal are announced, not MutexFractionStatus itself.
      set
      {
        if (value == mutexStyle)
        {
          return;
        }

        mutexStyle = value;

        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("IsDiagonal"));
          PropertyChanged(this, new PropertyChangedEventArgs("IsHorizontal"));
        }
      }
    }

    public bool IsDiagonal
    {
      get { return MutexFractionStatus == FractionStyle.kDiagonalStack; }
    }

    public bool IsHorizontal
    {
      get { return MutexFractionStatus == FractionStyle.kHorizontalStack; }
    }

    public TextIPEStackCtrl()
    {
      // Sets kInvalidStack (-1) before the markup loads, so IsHorizontal starts false instead of
      // true.
      this.MutexFractionStatus = TextIPEStackCtrl.FractionStyle.kInvalidStack;

      InitializeComponent();
    }

    #region EventHandler

    private void MI_Unstack_Click(object sender, RoutedEventArgs e)
    {
      Autodesk.AutoCAD.Internal.TextIPEUtils.Unstack();
    }

    private void MI_Horizontal_Click(object sender, RoutedEventArgs e)
    {
      // Skips the helper when already horizontal; a false result from Horizontal() leaves the
      // style unchanged.
      if (!IsHorizontal)
      {
        if (Autodesk.AutoCAD.Internal.TextIPEUtils.Horizontal())
        {
          MutexFractionStatus = TextIPEStackCtrl.FractionStyle.kHorizontalStack;
        }
      }
    }

    private void MI_Diagonal_Click(object sender, RoutedEventArgs e)
    {
      // Same as horizontal: runs only when not already diagonal, and keeps the old style if
      // Diagonal() returns false.
      if (!IsDiagonal)
      {
        if (Autodesk.AutoCAD.Internal.TextIPEUtils.Diagonal())
        {
          MutexFractionStatus = TextIPEStackCtrl.FractionStyle.kDiagonalStack;
        }
      }
    }

    private void MI_Stack_Properties_Click(object sender, RoutedEventArgs e)
    {
      Autodesk.AutoCAD.Internal.TextIPEUtils.StackProperties();
    }
    #endregion
  }
}
