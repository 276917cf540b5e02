/*
 * Holds the app-store settings. A static constructor reads an enable flag once from the product's
 * machine registry key, and a lazily created single instance builds URLs from redirected registry
 * values. ServerUrl is the base that QueryUrl and HomePageUrl put in front of a registry template
 * filled with the product line, release and a language. Each value is cached once it is usable,
 * and an empty or unusable value is looked up again on the next access.
 */
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Globalization;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ApplicationServices;


namespace Autodesk.AutoCAD.ExchangeServices
{
    internal class ExchangeSettings
    {
        public static bool IsFeaturedAppsEnabled = false;
        public static bool IsButtonVisible = false;
        // The singleton instance.
        private static ExchangeSettings mInstance = null;
        private Uri mQueryUrl = null;
        private string mServerUrl = null;
        private string mHomePageUrl = null;

        static ExchangeSettings()
        {
            string ProductRootKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey quadatorKey = Registry.LocalMachine.OpenSubKey(ProductRootKey))
            {
                // Read the EnableExchangeApps flags: bit 0 shows the button, bit 1 enables featured apps.
                int data = (int)RibbonUtil.ReadProperty(quadatorKey, "CadManagerControl\\InfoCenter", "EnableExchangeApps", 0);
                // A stored value of 2 hides the button but enables featured apps, 3 turns on both,
                // and the default 0 leaves both false.
                IsButtonVisible = (data & (1 << 0)) != 0;
                IsFeaturedAppsEnabled = (data & (1 << 1)) != 0;
            }
        }

        /// <summary>
        /// Created on first access and reused after that; construction does no work, so every URL
        /// is loaded on demand.
        /// </summary>
        internal static ExchangeSettings Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ExchangeSettings();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// Only an absolute URI is cached, so a relative result from TryCreate, for example when
        /// ServerUrl is empty, is rebuilt on each access. The template takes {0} product line, {1}
        /// release and {2} the two-letter product language. With no template the previous value,
        /// possibly null, is returned.
        /// </summary>
        internal Uri QueryUrl
        {
            get
            {
                // return the cached url if existed.
                if (((object)mQueryUrl) != null && mQueryUrl.IsAbsoluteUri)
                {
                    return mQueryUrl;
                }

                var query = Autodesk.AutoCAD.Runtime.Utilities.GetRedirectedRegistryValue("RibbonControls\\FeaturedApps", "FeedsQueryString");
                if (!string.IsNullOrEmpty(query))
                {
                    UPIData data = UPIService.UPIData;
                    string language = UPIService.Language;

                    query = string.Format(query, data.Productline, data.Release, language);
                    Uri.TryCreate(string.Format("{0}{1}", ServerUrl, query), UriKind.RelativeOrAbsolute, out mQueryUrl);
                }

                return mQueryUrl;
            }
        }


        /// <summary>
        /// A null or empty registry value is not cached, so the registry is read again on every
        /// access until a value appears.
        /// </summary>
        internal string ServerUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(mServerUrl))
                {
                    return mServerUrl;
                }
                else
                {
                    mServerUrl = Autodesk.AutoCAD.Runtime.Utilities.GetRedirectedRegistryValue("RibbonControls\\FeaturedApps", "ExchangeServerURL");
                }

                return mServerUrl;
            }
        }

        /// <summary>
        /// Unlike QueryUrl, this uses the full UI culture name, such as "en-US". Without a template
        /// the home page is ServerUrl itself, and if that is empty too the lookup repeats next
        /// time.
        /// </summary>
        internal string HomePageUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(mHomePageUrl))
                {
                    return mHomePageUrl;
                }
                else
                {
                    string pageString = Autodesk.AutoCAD.Runtime.Utilities.GetRedirectedRegistryValue("RibbonControls\\FeaturedApps", "HomePageString");
                    if (!string.IsNullOrEmpty(pageString))
                    {
                        UPIData data = UPIService.UPIData;
                        string language = CultureInfo.CurrentUICulture.Name;

                        pageString = string.Format(pageString, data.Productline, data.Release, language);

                        mHomePageUrl = string.Format("{0}{1}", ServerUrl, pageString);
                    }
                    else
                    {
                        mHomePageUrl = ServerUrl;
                    }
                }

                return mHomePageUrl;
            }
        }
    }
}
