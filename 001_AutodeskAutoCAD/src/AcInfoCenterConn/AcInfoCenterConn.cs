/*
 * Connects this assembly to the host's load and unload cycle and adds commands that open web
 * pages. Initialize starts the recent-block launcher and snapshot loader, creates the anchor-area
 * singleton and places the document switch control. Terminate disposes the InfoCenter manager if
 * one was built, then shuts the launcher and loader down. LoadInfoCenter builds that manager
 * lazily, and only when a per-user registry switch allows it. Most commands read a URL from the
 * machine registry or a resource and hand it to the shell to open.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ViewModel;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Diagnostics;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// The host calls Initialize when the assembly loads and Terminate when it unloads, while the
    /// static mICM lives independently of both, so a manager built by LoadInfoCenter persists until
    /// Terminate.
    /// </summary>
    public class AcInfoCenterConn : IExtensionApplication
    {
        /// <summary>
        /// Shared InfoCenter manager, null until LoadInfoCenter builds it, and it stays null
        /// whenever LoadInfoCenter returns early.
        /// </summary>
        static InfoCenterManager mICM;

        public void Terminate()
        {
            // mICM is still null if LoadInfoCenter never ran or skipped loading, for example when
            // InfoCenter is off or the host is an in-place server.
            if (mICM != null)
                mICM.Dispose();
            // Undoes the two Init calls made in Initialize.
            Autodesk.AutoCAD.Windows.BlockStream.RecentBlockLauncher.UninitLauncher();
            Autodesk.AutoCAD.Windows.BlockStream.RecentBlockSnapshotConfigureLoader.UninitLoader();
        }

        /// <summary>
        /// Starts what the assembly keeps running with the host: the block palette's recent
        /// blocks and their snapshot, once the block module loads, the docking of floating
        /// windows to the drawing area, and the file and layout tab bars.
        /// </summary>
        public void Initialize()
        {
            Autodesk.AutoCAD.Windows.BlockStream.RecentBlockLauncher.InitLauncher();
            Autodesk.AutoCAD.Windows.BlockStream.RecentBlockSnapshotConfigureLoader.InitLoader();
            // The discard evaluates Instance only for its side effect of creating the singleton
            // during load, because the value itself is not kept.
            _ = Autodesk.AutoCAD.Windows.Layout.AnchorArea.Instance;
            Autodesk.AutoCAD.ViewModel.DocumentSwitch.DocumentSwitchServices.PlaceDocumentSwitchControl();
        }
        /// <summary>
        /// Returns true only when the InfoCenter subkey exists under the user product root and its
        /// InfoCenterOn value is a nonzero 32-bit integer. A missing key, a missing value, a value
        /// of another type such as a string, or 0 all give false.
        /// </summary>
        internal static bool NeedInfoCenterOn()
        {
            // This starting value is always overwritten by one of the branches below.
            bool ret = true;

            string path = HostApplicationServices.Current.UserRegistryProductRootKey;
            // The key is opened read-only: for a user root R, the key read is R\InfoCenter.
            using (RegistryKey newKey = Autodesk.AutoCAD.Runtime.Registry.CurrentUser.OpenSubKey(path + "\\InfoCenter", false))
            {
                if (newKey == null)
                {
                    ret = false;
                }
                else
                {
                    Object val = newKey.GetValue("InfoCenterOn");
                    // The is Int32 test runs before the unboxing cast, so a value stored as
                    // another type yields false instead of an invalid cast.
                    if (val != null && val is Int32 && ((int)val) != 0)
                        ret = true;
                    else
                        ret = false;
                }
            }
            return ret;
        }

        public static void LoadInfoCenter()
        {
            // Returns without building anything when InfoCenter is switched off or the host runs
            // as an in-place server, which leaves mICM null.
            if (!NeedInfoCenterOn() || Autodesk.AutoCAD.ApplicationServices.Core.Application.IsInPlaceServer)
            {
                return;
            }
            // Later calls reuse the first manager, so at most one is built per session, and the
            // start and end performance events bracket only that first construction.
            if (mICM == null)
            {
                PERF_PROVIDER_AUTOCAD.EventWriteStartLoadInfoCenterEvent();
                mICM = new InfoCenterManager();
                PERF_PROVIDER_AUTOCAD.EventWriteEndLoadInfoCenterEvent();
            }
        }

        [CommandMethod("ai_download_offlinehelp")]
        public static void DownloadOfflineHelp()
        {
            // Reads HelpDownloadURL directly from the machine product root key, with no fallback
            // value, before opening it.
            string path = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey newKey = Autodesk.AutoCAD.Runtime.Registry.LocalMachine.OpenSubKey(path, false))
            {
                string url = newKey.GetValue("HelpDownloadURL").ToString();
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                // With UseShellExecute the operating system chooses the handler for the URL,
                // normally the default browser, instead of the string being run as an executable.
                startInfo.UseShellExecute = true;
                startInfo.FileName = url;
                System.Diagnostics.Process.Start(startInfo);
            }
        }

        // Add the SEND FEEDBACK Command
        [CommandMethod("ai_send_feedback")]
        public static void SendFeedback()
        {
            // Get the Url from resx
            string url = ResxResource.GetString("FEEDBACK_URL");
            // The URL comes from the resource string FEEDBACK_URL, not from the registry, and is
            // opened through the shell in the same way.
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.FileName = url;
            System.Diagnostics.Process.Start(startInfo);
        }

        [CommandMethod("ai_download_language_packs")]
        public static void DownloadLanguagePacks()
        {
            string path = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey newKey = Autodesk.AutoCAD.Runtime.Registry.LocalMachine.OpenSubKey(path, false))
            {
                // Same pattern as DownloadOfflineHelp, reading LanguagePacksDownloadURL from the
                // machine product root key.
                string url = newKey.GetValue("LanguagePacksDownloadURL").ToString();
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName = url;
                System.Diagnostics.Process.Start(startInfo);
            }
        }

        [CommandMethod("ai_open_subscription")]
        public static void OpenSubscription()
        {
            string path = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey newKey = Autodesk.AutoCAD.Runtime.Registry.LocalMachine.OpenSubKey(path))
            {
                // Reads SubscriptionURL from the CadManagerControl\Infocenter subkey, passing an
                // empty string as the fallback value.
                string url = (string)RibbonUtil.ReadProperty(
                   newKey,
                   "CadManagerControl\\Infocenter",
                   "SubscriptionURL", "");

                // A null or empty URL makes the command do nothing instead of starting a process.
                if (url != null && url.Length > 0)
                {
                    var startInfo = new System.Diagnostics.ProcessStartInfo();
                    startInfo.UseShellExecute = true;
                    startInfo.FileName = url;
                    System.Diagnostics.Process.Start(startInfo);
                }
            }

        }

        [CommandMethod("ai_open_hwcertification")]
        public static void OpenHWCertification()
        {
            // Unlike the other commands, this one reads no URL itself: it runs the hardware tuner
            // options' open-driver command with a null parameter.
            var hwttuner = DataSource.Instance.HWTunerOptions;
            hwttuner.CommandOpenDriverURL.Execute(null);
        }

        // Add the OpenYouTubeWithProduct Command
        [CommandMethod("ai_open_youtube_with_product")]
        public static void OpenYouTubeWithProduct()
        {
            string path = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey newKey = Autodesk.AutoCAD.Runtime.Registry.LocalMachine.OpenSubKey(path))
            {
                // Same pattern as OpenSubscription, reading ProductOnYouTubeURL; an empty result
                // opens nothing.
                string url = (string)RibbonUtil.ReadProperty(
                    newKey,
                    "CadManagerControl\\Infocenter",
                    "ProductOnYouTubeURL", "");

                if (url != null && url.Length > 0)
                {
                    var startInfo = new System.Diagnostics.ProcessStartInfo();
                    startInfo.UseShellExecute = true;
                    startInfo.FileName = url;
                    System.Diagnostics.Process.Start(startInfo);
                }
            }
        }

        // Add the OpenFacebookWithProduct Command
        [CommandMethod("ai_open_facebook_with_product")]
        public static void OpenFacebookWithProduct()
        {
            string path = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey newKey = Autodesk.AutoCAD.Runtime.Registry.LocalMachine.OpenSubKey(path))
            {
                // Same pattern as OpenSubscription, reading ProductOnFacebookURL; an empty result
                // opens nothing.
                string url = (string)RibbonUtil.ReadProperty(
                    newKey,
                    "CadManagerControl\\Infocenter",
                    "ProductOnFacebookURL", "");

                if (url != null && url.Length > 0)
                {
                    var startInfo = new System.Diagnostics.ProcessStartInfo();
                    startInfo.UseShellExecute = true;
                    startInfo.FileName = url;
                    System.Diagnostics.Process.Start(startInfo);
                }
            }
        }

        // Add the OpenTwitterWithProduct Command
        [CommandMethod("ai_open_twitter_with_product")]
        public static void OpenTwitterWithProduct()
        {
            string path = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey newKey = Autodesk.AutoCAD.Runtime.Registry.LocalMachine.OpenSubKey(path))
            {
                // Same pattern as OpenSubscription, reading ProductOnTwitterURL; an empty result
                // opens nothing.
                string url = (string)RibbonUtil.ReadProperty(
                    newKey,
                    "CadManagerControl\\Infocenter",
                    "ProductOnTwitterURL", "");

                if (url != null && url.Length > 0)
                {
                    var startInfo = new System.Diagnostics.ProcessStartInfo();
                    startInfo.UseShellExecute = true;
                    startInfo.FileName = url;
                    System.Diagnostics.Process.Start(startInfo);
                }
            }

        }

        // Add the OpenAutoCADBlogWithProduct Command
        [CommandMethod("ai_open_autocad_blog_with_product")]
        public static void OpenAutoCADBlogWithProduct()
        {
            string path = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey newKey = Autodesk.AutoCAD.Runtime.Registry.LocalMachine.OpenSubKey(path))
            {
                // Same pattern as OpenSubscription, reading ProductOnAutoCADBlogURL; an empty
                // result opens nothing.
                string url = (string)RibbonUtil.ReadProperty(
                    newKey,
                    "CadManagerControl\\Infocenter",
                    "ProductOnAutoCADBlogURL", "");

                if (url != null && url.Length > 0)
                {
                    var startInfo = new System.Diagnostics.ProcessStartInfo();
                    startInfo.UseShellExecute = true;
                    startInfo.FileName = url;
                    System.Diagnostics.Process.Start(startInfo);
                }
            }
        }
    }
}
