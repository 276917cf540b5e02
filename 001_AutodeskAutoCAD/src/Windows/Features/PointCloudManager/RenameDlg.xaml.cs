/*
 * Modal rename dialog. The name-taking constructor stores the name in TextName, and the Loaded
 * handler copies it into the text box, selects it and focuses it. OK closes with DialogResult true
 * only if TextName passes validation, while Cancel closes without setting DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace Autodesk.AutoCAD.Windows.Features.PointCloudManager {
  /// <summary>
  /// Interaction logic for RenameDlg.xaml
  /// </summary>
  public partial class RenameDlg : System.Windows.Window, IComponentConnector {
    public string TextName { get; set; }

    public RenameDlg() {
      DataContext = this;
      InitializeComponent();
      // The text box is filled on Loaded rather than in the constructor because the name-taking
      // constructor sets TextName only after this() has returned.
      this.Loaded += (a, b) => {
        textBox.Text = TextName;
        textBox.SelectAll();
        textBox.Focus();
      };
    }

    public RenameDlg(string name) : this() {
      TextName = name;
    }

    /// <summary>
    /// Shows an error box and returns false for a null or empty name, or for one containing any
    /// listed character such as "a:b"; whitespace-only names pass.
    /// </summary>
    private bool CheckName(string name) {
      if (name == null || name.Length == 0) {
        MessageBox.Show(ResxResource.GetString("POINTCLOUD_MsgPointCloudNameEmpty"), ResxResource.GetString("POINTCLOUD_ErrorInfo"), MessageBoxButton.OK, MessageBoxImage.Error);
        return false;
      }
      if (name.IndexOfAny(new Char[] { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`' }) != -1) {
        MessageBox.Show(ResxResource.GetString("POINTCLOUD_MsgPointCloudNameInvalid"), ResxResource.GetString("POINTCLOUD_ErrorInfo"), MessageBoxButton.OK, MessageBoxImage.Error);
        return false;
      }

      return true;
    }

    #region Button Clicks

    private void OKClick(object sender, RoutedEventArgs e) {
      if (!CheckName(TextName)) {
        return;
      }

      DialogResult = true;
      Close();
    }

    private void CancelClick(object sender, RoutedEventArgs e) {
      Close();
    }

    #endregion
  }
}
