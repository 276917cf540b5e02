/*
 * Decides once per session whether to show an in-product profile and role page, and shows it in a
 * native modal web window. CheckAndShowDialog loads the dismissal state from an XML file, checks
 * login and the dismissal window, and asks the profile GraphQL service when the role and industry
 * fields were last changed. The dialog opens only when either field is at least a year old or
 * missing. Script injected into the page sends button clicks back through the named JavaScript
 * callbacks. Those callbacks record a dismissal or a save in ProfileState and then close the modal
 * window.
 */
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Command handler for the profile role dialog.
    /// Follows standard AutoCAD pattern of invoking a command for dialogs.
    /// </summary>
    public class ProfileRoleDialogHandler : System.Windows.Input.ICommand
    {
        /// <summary>
        /// Determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        public bool CanExecute(object parameter)
        {
            // The command is never disabled, so bound UI elements always stay enabled.
            return true;
        }

        /// <summary>
        /// Event raised when the ability of the command to execute has changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command by invoking the _profile_role AutoCAD command.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {
            // Any failure, including a missing document manager, is swallowed, so invoking the
            // command from the UI never throws.
            try
            {
                // Invoke the _profile_role command
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    // The trailing space in the string acts as Enter, so the command runs rather
                    // than waiting at the prompt; with no active document nothing is queued.
                    doc.SendStringToExecute("_profile_role ", true, false, false);
                }

                // Raise the CanExecuteChanged event
                if (CanExecuteChanged != null)
                {
                    // Raised after every execution, even when no document was active, so listeners
                    // re-query CanExecute, which still returns true.
                    CanExecuteChanged(this, new EventArgs());
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}

namespace Autodesk.AutoCAD.Windows.InfoCenterAcconn
{
    /// <summary>
    /// Represents a Web View 2 window to display ProfileMFE component.
    /// </summary>
    public static class ProfileRoleDialog
    {
        /// <summary>
        /// Native entry point that shows the modal web window. The header arrays are laid out in
        /// parallel: one URL pattern, a per-pattern count, and name and value arrays indexed in
        /// matching order. Scripts are passed with their own pattern array and an explicit count.
        /// </summary>
        [DllImport("accore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool acedShowExtendedModalWindow(
            IntPtr owner,
            string url,
            string[] headerUrlPatterns,
            int headerUrlPatternCount,
            int[] headerCountsPerUrl,
            string[] headerNames,
            string[] headerValues,
            string[] scriptUrlPatterns,
            string[] scripts,
            int scriptCount,
            int width,
            int height,
            int minWidth,
            int minHeight,
            int maxWidth,
            int maxHeight,
            bool allowResize,
            bool persistSizeAndPosition);

        /// <summary>
        /// Supplies the raw product name that GetProductAppId maps to an app id.
        /// </summary>
        private static string GetCurrentProduct()
        {
            return AcWorkItemUtils.getProductName();
        }

        /// <summary>
        /// Shows the Profile Role dialog.
        /// </summary>
        public static void Show()
        {
            // Every failure in building or showing the dialog is swallowed, so a caller such as
            // CheckAndShowDialog never sees an exception from here.
            try
            {
                // When not logged in, the interactive login is offered first, and the method stops
                // if it returns false.
                bool isLoggedIn = WSUtils.IsLoggedIn();
                if (!isLoggedIn)
                {
                    // Prompt for login
                    if (!WSUtils.Login())
                    {
                        // Login was cancelled or failed
                        return;
                    }
                }

                // Get authentication token with profile write and read scopes
                string accessToken = WSUtils.GetO2tk("account:write account:read");

                // An empty token for the scoped request leads to a second request with an empty
                // scope string before giving up.
                if (string.IsNullOrEmpty(accessToken))
                {
                    // Try without scope
                    accessToken = WSUtils.GetO2tk("");
                }

                // With no token from either request, no window is opened, because the
                // Authorization header could not be built.
                if (string.IsNullOrEmpty(accessToken))
                {
                    // Returns silently, so the caller cannot tell this outcome from a cancelled
                    // login.
                    return;
                }

                // Build the ProfileMFE URL
                string profileMFEUrl = GetProfileMFEUrl();

                // Header URL patterns
                string[] headerUrlPatterns = new string[] { profileMFEUrl };

                // Header counts per URL
                int[] headerCounts = new int[] { 3 };

                // Header names
                string[] headerNames = new string[] { "Authorization", "Accept-Language", "Cache-Control" };

                // Header values
                string[] headerValues = new string[]
                {
                    "Bearer " + accessToken,
                    "en-US,en;q=0.9",
                    "no-cache, no-store, must-revalidate"
                };

                // JavaScript to attach button listeners and disable blocked keyboard shortcuts
                var executeScript = @"
(function() { 
  try { 
    if (!window.chrome || !window.chrome.webview) { 
      return; 
    } 
    if (window.__profileDialogListenerAttached) { 
      return; 
    } 
    window.__profileDialogListenerAttached = true; 
    
    function attachButtonListeners() { 
      try { 
        document.addEventListener('click', function(e) { 
          var id = e.target.id || ''; 
          if (id === 'mfe_cancel-button') { 
            execAsync(JSON.stringify({ functionName: 'profileMFECancel', invokeAsCommand: true }), 
              function(result) { console.log('Profile dialog cancelled'); },
              function(error) { console.error('Profile cancel error:', error); }
            );
          } 
          else if (id === 'mfe_continue-button') { 
            execAsync(JSON.stringify({ functionName: 'profileMFEContinue', invokeAsCommand: true }), 
              function(result) { console.log('Profile dialog completed'); },
              function(error) { console.error('Profile continue error:', error); }
            );
          } 
        }, true); 
      } catch(ex) { 
        console.error('Error attaching profile button listeners:', ex);
      } 
    } 
    
    if (document.readyState === 'loading') { 
      document.addEventListener('DOMContentLoaded', attachButtonListeners); 
    } else { 
      attachButtonListeners(); 
    } 
    
    // Disable right-click context menu
    document.addEventListener('contextmenu', function(e) {
      e.preventDefault();
      return false;
    }, true);
    
    // Disable F5, Ctrl+R (refresh)
    document.addEventListener('keydown', function(e) {
      // F5 or Ctrl+R or Cmd+R
      if (e.key === 'F5' || (e.key === 'r' && (e.ctrlKey || e.metaKey))) {
        e.preventDefault();
        return false;
      }
      // Ctrl+Shift+R (refresh)
      if (e.key === 'R' && (e.ctrlKey || e.metaKey) && e.shiftKey) {
        e.preventDefault();
        return false;
      }
      // F12 (DevTools)
      if (e.key === 'F12') {
        e.preventDefault();
        return false;
      }
      // Ctrl+Shift+I (DevTools)
      if (e.key === 'I' && (e.ctrlKey || e.metaKey) && (e.shiftKey || e.altKey)) {
        e.preventDefault();
        return false;
      }
    }, true);
  } catch(ex) { 
    console.error('Profile Role Dialog script error:', ex);
  } 
})();";

                // Dimensions (optimized for visibility of progress icons)
                int width = 520;
                // Default size 520x580 lies within the 520x520 minimum and 800x620 maximum passed
                // alongside it.
                int height = 580;
                int minWidth = 520;
                int minHeight = 520;
                int maxWidth = 800;
                int maxHeight = 620;
                // Resizing is off, so in practice the window stays at the default size. The final
                // false argument below also keeps size and position from being persisted.
                bool allowResize = false;

                // Get current locale and product for the URL
                string locale = GetLocale();
                // The app id and locale go into the query string, while the header and script
                // patterns use the bare base URL from GetProfileMFEUrl. For example, in production
                // with no product name, the page is the base URL plus
                // "?appId=air-aec-autocad&isCompanyHidden=true&browserView=fullpage&locale=en".
                string productAppId = GetProductAppId();
                // GetProfileMFEUrl is called again here. It reads the server type on each call, so
                // both calls pick the same environment unless that setting changes in between.
                string mfeUrl = GetProfileMFEUrl() + $"?appId={productAppId}&isCompanyHidden=true&browserView=fullpage" +
                    "&locale=" + locale;

                // Get main window handle
                IntPtr owner = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;

                // The return value is not read. The outcome reaches this code only through the
                // profileMFECancel and profileMFEContinue callbacks, which the injected script
                // calls for the two button ids.
                acedShowExtendedModalWindow(
                    owner,
                    mfeUrl,
                    headerUrlPatterns,
                    headerUrlPatterns.Length,
                    headerCounts,
                    headerNames,
                    headerValues,
                    new string[] { profileMFEUrl },  // script URL patterns
                    new string[] { executeScript },  // scripts
                    1,  // script count
                    width,
                    height,
                    minWidth,
                    minHeight,
                    maxWidth,
                    maxHeight,
                    allowResize,
                    false
                );

            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Maps the product's numeric LCID to the locale code passed to the page; 1033, any
        /// unlisted LCID, and any exception all give "en".
        /// </summary>
        private static string GetLocale()
        {
            try
            {
                // The LCID is compared as a string, so each case label is the decimal text of the
                // number.
                string lcidString = Runtime.SystemObjects.DynamicLinker.ProductLcid.ToString();
                // Regional variants use an underscore form such as "fr_CA" or "zh_TW", while base
                // languages use a two-letter code.
                switch (lcidString)
                {
                    case "1029": return "cs";
                    case "1030": return "da";
                    case "1031": return "de";
                    case "1034": return "es";
                    case "1035": return "fi";
                    case "1036": return "fr";
                    case "3084": return "fr_CA";
                    case "1038": return "hu";
                    case "1040": return "it";
                    case "1041": return "ja";
                    case "1042": return "ko";
                    case "1043": return "nl";
                    case "1044": return "nb";
                    case "1045": return "pl";
                    case "1046": return "pt_BR";
                    case "2070": return "pt_PT";
                    case "1049": return "ru";
                    case "1053": return "sv";
                    case "1055": return "tr";
                    case "3076": return "zh_HK";
                    case "2052": return "zh_CN";
                    case "1028": return "zh_TW";
                    case "1033":
                    default: return "en";
                }
            }
            catch
            {
                // Errors reading the LCID fall back to the same default as unknown values.
                return "en";
            }
        }

        /// <summary>
        /// Gets the appropriate product app ID for the ProfileMFE URL.
        /// </summary>
        private static string GetProductAppId()
        {
            // Resolves the product-specific app id for the page URL. Every failure path returns
            // the generic id, so the URL always carries an appId.
            try
            {
                string product = GetCurrentProduct();

                // A null or empty product name gives the generic id before ToUpper is called on
                // it.
                if (string.IsNullOrEmpty(product))
                    return "air-aec-autocad";

                // Upper-casing makes the match case-insensitive, so "c3d" and "C3D" both give the
                // C3D id.
                product = product.ToUpper();

                switch (product)
                {
                    case "C3D":
                        return "air-aec-c3d";
                    case "MEP":
                        return "air-aec-autocad-mep";
                    case "ACA":
                        return "air-aec-autocad-architecture";
                    case "ACM":
                        return "air-aec-autocad-mechanical";
                    case "ACE":
                        return "air-aec-autocad-electrical";
                    case "ACP3D":
                        return "air-aec-autocad-plant3d";
                    case "MAP":
                        return "air-aec-autocad-map3d";
                    // This name is listed explicitly but shares the default branch, so it gives
                    // the same id as any unknown product.
                    case "QUADATOR":
                    default:
                        return "air-aec-autocad";
                }
            }
            catch (System.Exception)
            {
                // An exception from the product lookup also gives the generic id.
                return "air-aec-autocad";
            }
        }

        /// <summary>
        /// Checks if running in production environment.
        /// </summary>
        private static bool IsProductionEnvironment()
        {
            // Only the production server type counts as production; every other server type sends
            // both URL getters to the staging constants.
            return WSUtils.GetServer() == WSUtils.Server.ServerTypeProduction;
        }

        /// <summary>
        /// Gets the ProfileMFE URL based on environment.
        /// </summary>
        internal static string GetProfileMFEUrl()
        {
            // Chooses the base page URL used for the window address and for the header and script
            // patterns.
            if (!IsProductionEnvironment())
            {
                return PROFILE_MFE_STG_URL;
            }
            return PROFILE_MFE_PROD_URL;
        }

        /// <summary>
        /// Production endpoints: the page base URL and the GraphQL endpoint that
        /// QueryServerForLastModified posts to.
        /// </summary>
        private const string PROFILE_MFE_PROD_URL = "https://mfe.profile.example/";
        private const string PROFILE_API_PROD_URL = "https://api.userprofile.example/userprofile";

        /// <summary>
        /// Picks the GraphQL endpoint with the same environment rule as GetProfileMFEUrl, so page
        /// and API always come from the same environment.
        /// </summary>
        internal static string GetProfileAPIUrl()
        {
            if (!IsProductionEnvironment())
            {
                return PROFILE_API_STG_URL;
            }
            return PROFILE_API_PROD_URL;
        }

        /// <summary>
        /// Staging counterparts, used whenever the server type is not production.
        /// </summary>
        private const string PROFILE_MFE_STG_URL = "https://mfe.profile-stg.example/";
        private const string PROFILE_API_STG_URL = "https://api.userprofile-stg.example/userprofile";
    }

    /// <summary>
    /// JavaScript callbacks for ProfileMFE component events.
    /// </summary>
    public static class ProfileMFECallbacks
    {
        /// <summary>
        /// Callback for ProfileMFE close event.
        /// Handles X button, Escape key, or backdrop click.
        /// </summary>
        [JavaScriptCallback("profileMFEClose")]
        public static string OnProfileClose(string args)
        {
            // Acknowledges the close event without recording anything in ProfileState, so a close
            // does not start a new dismissal window.
            try
            {
                // Every callback answers with a JSON object whose retCode is 0 on success and 1 on
                // failure.
                return "{\"retCode\": 0}";
            }
            catch (System.Exception ex)
            {
                // The exception message is concatenated directly into the JSON text.
                return "{\"retCode\": 1, \"retErrorString\": \"" + ex.Message + "\"}";
            }
        }

        /// <summary>
        /// Callback for ProfileMFE cancel event.
        /// </summary>
        [JavaScriptCallback("profileMFECancel")]
        public static string OnProfileCancel(string args)
        {
            // Records a dismissal and then closes the modal window with a false result.
            try
            {
                // The state file is written before the window is committed, so the new dismissal
                // is stored even if closing fails afterwards.
                ProfileRoleDialogManager.OnDialogDismissed();
                // OnDialogDismissed swallows its own errors, so only a failure here reaches the
                // catch and produces retCode 1.
                Autodesk.AutoCAD.ApplicationServices.Application.CommitModalWindow(false);
                return "{\"retCode\": 0}";
            }
            catch (System.Exception ex)
            {
                return "{\"retCode\": 1, \"retErrorString\": \"" + ex.Message + "\"}";
            }
        }

        /// <summary>
        /// Callback for ProfileMFE continue event (user saved profile).
        /// </summary>
        [JavaScriptCallback("profileMFEContinue")]
        public static string OnProfileContinue(string args)
        {
            // Records a completed profile and then closes the modal window with a true result.
            try
            {
                // Replaces the stored state with a fresh one-year suppression before closing.
                ProfileRoleDialogManager.OnProfileSaved();
                Autodesk.AutoCAD.ApplicationServices.Application.CommitModalWindow(true);
                return "{\"retCode\": 0}";
            }
            catch (System.Exception ex)
            {
                return "{\"retCode\": 1, \"retErrorString\": \"" + ex.Message + "\"}";
            }
        }
    }

    /// <summary>
    /// Manages the profile role component in AutoCAD.
    /// Handles first-launch checks, dialog display, and callback processing.
    /// </summary>
    public static class ProfileRoleDialogManager
    {
        /// <summary>
        /// Guards the session flag so that, across threads, only the first caller goes past the
        /// once-per-session check.
        /// </summary>
        private static readonly object s_lock = new object();
        /// <summary>
        /// Set to true on the first check past the registry test and never reset, so later calls in
        /// the same process return at once.
        /// </summary>
        private static bool s_checkedThisSession = false;

        // Short dismiss duration in days (60 days / ~2 months)
        internal const int DISMISS_DURATION_SHORT = 60;
        // Long dismiss duration (365 days / 1 year)
        internal const int DISMISS_DURATION_LONG = 365;
        // Threshold to consider last modified date as recent (365 days / 1 year)
        internal const int LAST_MODIFIED_THRESHOLD = 365;

        /// <summary>
        /// Registry value name that, when non-zero, disables the auto-start of the profile component.
        /// </summary>
        private const string DisableAutostartValueName = "DisableProfileComponentAutostart";

        /// <summary>
        /// Reads the <c>DisableProfileComponentAutostart</c> DWORD value from the user's product registry key.
        /// </summary>
        /// <returns>true if the registry value is present and non-zero; false otherwise.</returns>
        private static bool IsAutostartDisabledByRegistry()
        {
            // Only an int value counts as set; a string "1" or a 64-bit value reads as not
            // disabled. Any registry error also counts as not disabled.
            try
            {
                // An empty product root key means nothing can be read, so autostart stays enabled.
                string rootKey = HostApplicationServices.Current.UserRegistryProductRootKey;
                if (string.IsNullOrEmpty(rootKey))
                    return false;

                // OpenSubKey returns null for a missing key; the null-conditional below turns that
                // into a null value and so into false.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(rootKey))
                {
                    object value = key?.GetValue(DisableAutostartValueName);
                    // Pattern match: a value of 0 and a non-int value both give false.
                    return value is int intVal && intVal != 0;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks whether the dialog should be shown (once per session) and shows/updates it as needed.
        /// </summary>
        public static void CheckAndShowDialog()
        {
            // Short-circuit: if "DisableProfileComponentAutostart" is set in HKCU,
            // skip the auto-start entirely.
            if (IsAutostartDisabledByRegistry())
                return;

            // The registry check runs before the lock, so a session with autostart disabled never
            // sets the flag.
            lock (s_lock)
            {
                // The flag is set inside the lock before any work runs, so a failure later in the
                // check still counts as this session's one attempt.
                if (s_checkedThisSession) return;
                s_checkedThisSession = true;
            }

            // Errors from loading state, calling the server or showing the dialog are all
            // swallowed.
            try
            {
                // Load returns defaults (no dismissal, 365-day duration) when the file is missing
                // or unreadable.
                var state = ProfileState.Load();
                if (ShouldShowDialog(state))
                {
                    ProfileRoleDialog.Show();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only when the user is logged in, no dismissal window is active, the server
        /// query succeeds, and at least one timestamp is at least LAST_MODIFIED_THRESHOLD days old.
        /// </summary>
        private static bool ShouldShowDialog(ProfileState state)
        {
            // Unlike Show, this never prompts for login; a logged-out user is simply skipped.
            if (!WSUtils.IsLoggedIn()) return false;

            // Local time is used both for the dismissal check and for the server timestamp
            // differences.
            DateTime localNow = DateTime.Now;

            // For example, a dismissal 30 days ago with duration 60 suppresses the dialog, while
            // one 61 days ago lets the check go on. MinValue means no dismissal was ever stored. A
            // stored duration of 0 never suppresses, because elapsed days cannot be below zero.
            if (state.LastDismissedDate != DateTime.MinValue &&
                (localNow - state.LastDismissedDate).TotalDays < state.DismissDuration)
            {
                return false;
            }

            // Single API call for both timestamps
            if (!QueryServerForLastModified(out DateTime industryLastModified, out DateTime roleLastModified))
                return false;

            // A timestamp the server omitted or that did not parse stays MinValue, so its elapsed
            // time is hundreds of thousands of days and passes the threshold. A missing field
            // therefore shows the dialog.
            TimeSpan industryElapsed = localNow - industryLastModified;
            TimeSpan roleElapsed = localNow - roleLastModified;

            // Either field alone is enough. For example, a role changed 10 days ago with an
            // industry changed 400 days ago still shows the dialog.
            if (industryElapsed.TotalDays >= LAST_MODIFIED_THRESHOLD || 
                roleElapsed.TotalDays >= LAST_MODIFIED_THRESHOLD)
            {
                return true;
            }

            // When both fields are recent, the loaded state is written back unchanged. If no file
            // existed, this creates one with the defaults.
            state.Save();
            return false;
        }

        /// <summary>
        /// Returns false only when the request cannot be made or the profile path is absent. A
        /// successful reply with missing or unparsable timestamps still returns true and leaves
        /// them at MinValue.
        /// </summary>
        private static bool QueryServerForLastModified(out DateTime industryLastModified, out DateTime roleLastModified)
        {
            // Out parameters start at MinValue so every return path leaves them assigned, and
            // ShouldShowDialog reads MinValue as a missing date.
            industryLastModified = DateTime.MinValue;
            roleLastModified = DateTime.MinValue;

            try
            {
                // Uses the same scopes as Show, but there is no retry with an empty scope here, so
                // an empty token ends the query.
                string accessToken = WSUtils.GetO2tk("account:write account:read");
                if (string.IsNullOrEmpty(accessToken)) return false;

                // The user id comes from the ONLINEUSERID system variable; an empty id ends the
                // query before any network call.
                string userId = GetUserId();
                if (string.IsNullOrEmpty(userId)) return false;

                // Serializing an anonymous object produces the standard GraphQL body with "query"
                // and "variables" properties, with the user id nested under variables.filter.
                string graphqlQuery = System.Text.Json.JsonSerializer.Serialize(new
                {
                    query = @"query GetUserProfile($filter: UserProfileInput!) { userProfile(filter: $filter) { userId userName personalInfo { professionalInfo { additionalProfessionalInfo { roleId roleLastModified industryLastModified } } } } }",
                    variables = new
                    {
                        filter = new
                        {
                            userId = userId
                        }
                    }
                });

                // A new client is created and disposed for each query.
                using (var httpClient = new HttpClient())
                {
                    // The Bearer token is sent as a default header on this client instance only.
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
                    httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

                    var content = new StringContent(graphqlQuery, Encoding.UTF8, "application/json");

                    // .Result blocks the calling thread until the POST completes, so the whole
                    // check runs synchronously.
                    using (var response = httpClient.PostAsync(ProfileRoleDialog.GetProfileAPIUrl(), content).Result)
                    {
                        // Any non-success HTTP status counts as a failed query.
                        if (!response.IsSuccessStatusCode) return false;

                        var responseBody = response.Content.ReadAsStringAsync().Result;
                        // Any JSON parse error goes to the outer catch and returns false.
                        using (var jsonDoc = System.Text.Json.JsonDocument.Parse(responseBody))
                        {
                            var root = jsonDoc.RootElement;
                            // The nested path
                            // data.userProfile.personalInfo.professionalInfo.additionalProfessionalInfo
                            // must exist in full, or the query counts as failed.
                            if (!root.TryGetProperty("data", out var data) ||
                                !data.TryGetProperty("userProfile", out var userProfile) ||
                                !userProfile.TryGetProperty("personalInfo", out var personalInfo) ||
                                !personalInfo.TryGetProperty("professionalInfo", out var professionalInfo) ||
                                !professionalInfo.TryGetProperty("additionalProfessionalInfo", out var additionalInfo))
                            {
                                return false;
                            }

                            // A missing property gives null. GetString throws on a non-string
                            // value such as a number, which the outer catch turns into false; a
                            // JSON null gives null.
                            string roleLastModifiedStr = additionalInfo.TryGetProperty("roleLastModified", out var roleLast) ? roleLast.GetString() : null;
                            string industryLastModifiedStr = additionalInfo.TryGetProperty("industryLastModified", out var industryLast) ? industryLast.GetString() : null;

                            // RoundtripKind keeps a trailing Z or offset as the DateTime kind; a
                            // failed parse writes the default DateTime, which equals MinValue.
                            if (!string.IsNullOrEmpty(roleLastModifiedStr))
                            {
                                DateTime.TryParse(roleLastModifiedStr, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out roleLastModified);
                            }

                            if (!string.IsNullOrEmpty(industryLastModifiedStr))
                            {
                                DateTime.TryParse(industryLastModifiedStr, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out industryLastModified);
                            }
                        }

                        // Reached once the nested path exists, whether or not either timestamp
                        // parsed.
                        return true;
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the text of the ONLINEUSERID system variable, or an empty string when it is null
        /// or reading it throws.
        /// </summary>
        private static string GetUserId()
        {
            try
            {
                // GetSystemVariable returns an object, so ToString turns it into the string the
                // GraphQL filter expects.
                object id = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ONLINEUSERID");
                if (id != null) return id.ToString();
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Handles the once-a-session case where the user dismisses the dialog.
        /// </summary>
        public static void OnDialogDismissed()
        {
            // Each dismissal flips the duration. Starting from the default 365, the first
            // dismissal stores 60, the second 365, the third 60 again. Any value other than 60,
            // including a 0 from a bad file, flips to 60.
            try
            {
                // The state is loaded fresh, so the toggle starts from what is on disk rather than
                // what ShouldShowDialog read.
                var state = ProfileState.Load();
                
                // Toggle the dismiss duration: from 1 year to 2 months,
                // or from 2 months back to 1 year.
                state.DismissDuration = (state.DismissDuration == DISMISS_DURATION_SHORT) 
                    ? DISMISS_DURATION_LONG 
                    : DISMISS_DURATION_SHORT;
                // The new window starts now, so the dialog stays hidden for the new duration in
                // days from this moment.
                state.LastDismissedDate = DateTime.Now;
                state.Save();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the case where the user makes a save. Resets the dismissal state.
        /// </summary>
        public static void OnProfileSaved()
        {
            // A fresh state is built instead of loading the file, so any earlier toggle is
            // discarded.
            try
            {
                // Reset cache - profile updated
                var state = new ProfileState();
                // Storing now with the long duration suppresses the next check for 365 days, and a
                // later dismissal then toggles to 60.
                state.LastDismissedDate = DateTime.Now;
                state.DismissDuration = DISMISS_DURATION_LONG;
                state.Save();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Dismissal state persisted in ProfileMFE.xml: the time of the last dismissal or save, and the
    /// number of days that event suppresses the dialog.
    /// </summary>
    internal class ProfileState
    {
        /// <summary>
        /// DateTime.MinValue means no dismissal or save has been recorded.
        /// </summary>
        public DateTime LastDismissedDate { get; set; }
        /// <summary>
        /// Measured in days; normally 60 or 365, but Load stores 0 when the file value does not
        /// parse.
        /// </summary>
        public int DismissDuration { get; set; }

        /// <summary>
        /// The defaults are what Load returns when there is no file.
        /// </summary>
        public ProfileState()
        {
            LastDismissedDate = DateTime.MinValue;
            DismissDuration = ProfileRoleDialogManager.DISMISS_DURATION_LONG;
        }

        /// <summary>
        /// Returns the XML path under the roamable root, creating the ProfileMFE folder if needed,
        /// or null on any error. Load and Save both treat null as "do nothing".
        /// </summary>
        private static string GetProfileFilePath()
        {
            try
            {
                // The separator check keeps the join correct whether or not the root folder ends
                // in a backslash.
                string userRoamableDir = HostApplicationServices.Current.RoamableRootFolder;
                if (!userRoamableDir.EndsWith(@"\", StringComparison.Ordinal))
                {
                    userRoamableDir += @"\";
                }

                string profileDir = userRoamableDir + @"ProfileMFE";
                // The directory is created on every path lookup, including those from Load, so
                // reading state can create an empty folder.
                if (!System.IO.Directory.Exists(profileDir))
                {
                    System.IO.Directory.CreateDirectory(profileDir);
                }

                return System.IO.Path.Combine(profileDir, "ProfileMFE.xml");
            }
            catch (System.Exception)
            {
                // A null path makes Load return defaults and Save skip writing.
                return null;
            }
        }

        /// <summary>
        /// Reads the XML written by Save. Missing elements keep their defaults, and any exception
        /// also returns the defaults along with whatever was read before it.
        /// </summary>
        public static ProfileState Load()
        {
            // The default object is created first so every return path has valid values.
            var state = new ProfileState();
            try
            {
                string filePath = GetProfileFilePath();
                // A missing file is the normal first-run case and gives defaults without an
                // exception.
                if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath)) return state;

                // The root must be named ProfileMFE; any other root leaves both defaults in place.
                var doc = System.Xml.Linq.XDocument.Load(filePath);
                var root = doc.Element("ProfileMFE");
                if (root != null)
                {
                    var lastModifiedEl = root.Element("LastDismissedDate");
                    if (lastModifiedEl != null)
                    {
                        // The date is written with the "o" format and read back with
                        // RoundtripKind, so the kind survives a save and reload. An unparsable
                        // value gives MinValue, the same as no dismissal.
                        DateTime.TryParse(lastModifiedEl.Value, System.Globalization.CultureInfo.InvariantCulture, 
                            System.Globalization.DateTimeStyles.RoundtripKind, out DateTime lastModified);
                        state.LastDismissedDate = lastModified;
                    }
                    var dismissDurationEl = root.Element("DismissDuration");
                    if (dismissDurationEl != null)
                    {
                        // A parse failure stores 0, not the default 365. ShouldShowDialog then
                        // never suppresses, and the next dismissal toggles to 60.
                        int.TryParse(dismissDurationEl.Value, out int dismissDuration);
                        state.DismissDuration = dismissDuration;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return state;
        }

        /// <summary>
        /// Overwrites the whole file with both values; I/O errors are swallowed, so a failed write
        /// is invisible to callers.
        /// </summary>
        public void Save()
        {
            try
            {
                string filePath = GetProfileFilePath();
                if (string.IsNullOrEmpty(filePath))
                    return;

                // The element names match those Load reads, and the date uses the round-trip "o"
                // format.
                var doc = new System.Xml.Linq.XDocument(
                    new System.Xml.Linq.XElement("ProfileMFE",
                        new System.Xml.Linq.XElement("LastDismissedDate", LastDismissedDate.ToString("o")),
                        new System.Xml.Linq.XElement("DismissDuration", DismissDuration)
                    )
                );
                // XDocument.Save replaces any existing file at the path.
                doc.Save(filePath);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
