/*
 * Holds the shared singleton view models: DataSource.Instance exposes the hardware tuner options
 * and a theme dictionary. HWTunerOptions' command looks up a URL under the product's machine
 * registry key and hands it to the shell.
 */
using System.Diagnostics;
using System.Windows.Input;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using ColorControl;

namespace Autodesk.AutoCAD.ViewModel
{
    /// <summary>
    /// The view models the assembly's screens and commands share.
    /// </summary>
    public class DataSource
    {
        public static DataSource Instance { get; } = new DataSource();

        public HWTunerOptions HWTunerOptions { get; } = new HWTunerOptions();

        /// <summary>
        /// Looked up through DataProvider by key on every read; nothing is cached here.
        /// </summary>
        public ColorControlThemeDictionary ColorControlThemeDictionary => DataProvider.GetResource<ColorControlThemeDictionary>("ColorControlThemeDictionary");
    }

    /// <summary>
    /// The hardware tuner's options; CommandOpenDriverURL opens the certified-driver page the
    /// product key names (HWCertificationURL) in the shell browser.
    /// </summary>
    public class HWTunerOptions
    {
        public ICommand CommandOpenDriverURL { get; } = new OpenDriverUrlCommand();

        private sealed class OpenDriverUrlCommand : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter)
            {
                string path = HostApplicationServices.Current.MachineRegistryProductRootKey;
                // The key is opened read-only. A missing key gives null, so url is null below and
                // nothing opens.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path, false))
                {
                    string url = key?.GetValue("HWCertificationURL") as string;
                    // An empty value, or one that is not a string, also does nothing.
                    if (!string.IsNullOrEmpty(url))
                        Process.Start(new ProcessStartInfo { UseShellExecute = true, FileName = url });
                }
            }
        }
    }
}
