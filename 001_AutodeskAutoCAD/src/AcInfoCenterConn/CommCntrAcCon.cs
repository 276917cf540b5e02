/*
 * Gives the InfoCenter communication center product data from the AutoCAD host. CommCntrAcCon
 * implements ICommunicationCenterConnector. GetProdProfile builds a ProductProfile and a build
 * string from host services, the machine registry product key and UPI data, and GetProductProfile
 * and GetProductInfo rebuild it on every call. ReadProperty reads registry values with a typed
 * default. CurrentProfileKey parses a number from the user product key and returns a per-profile
 * registry path only for listed values, else an empty string; both service URLs are null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.Internal.Subscription;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Pairs the profile with the build string taken from UPI data.
    /// </summary>
    class ProductInfo
    {
        public ProductProfile Profile { get; set; }
        public string Build { get; set; }

    }

    internal class CommCntrAcCon : ICommunicationCenterConnector
    {  
        #region ICommunicationCenterConnector members

        /// <summary>
        /// Raised only through OnCurrentProfileChanged.
        /// </summary>
        public event EventHandler<EventArgs> CurrentProfileChanged;

        // Gets app product root key
        string GetRegProdRootKey()
        {
            // grab the User Product id from host app services
            return Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.UserRegistryProductRootKey;
        }

        /// <summary>
        /// Builds the profile from the machine registry product key, for example a key ending in
        /// "QUADATOR-A000:409" gives locale "409" and product code "A000".
        /// </summary>
        ProductInfo GetProdProfile()
        {
            ProductProfile prodProfile = new ProductProfile();

            // grab the path data from services 
            string prodKey = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.MachineRegistryProductRootKey;
            string program = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.Program;

            prodProfile.UserDataFilePath = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.LocalRootFolder;
            prodProfile.ProductHKCUPath = prodKey;
            prodProfile.ProductHKLMPath = prodKey;
            // The locale is everything after the last colon.
            prodProfile.Locale = prodKey.Substring(prodKey.LastIndexOf(":", StringComparison.Ordinal) + 1);

            string productNameVersion = "QUADATOR";

            // Text after the last hyphen, e.g. "A000:409"; the part before its first colon becomes
            // the product code.
            string azOrc = prodKey.Substring(prodKey.LastIndexOf("-", StringComparison.Ordinal) + 1);
            string currVersion = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.ToString();

            productNameVersion += ":";
            productNameVersion += program;
            productNameVersion += ":";
            // add product code 
            productNameVersion += azOrc.Substring(0, azOrc.IndexOf(":", StringComparison.Ordinal));
            productNameVersion += ":";
            // add version
            RegistryKey machineKey = Registry.LocalMachine.OpenSubKey(prodKey);
            prodProfile.SerialNumber = (string)ReadProperty(machineKey, null, "SerialNumber", "");
            prodProfile.ProductPath = (string)ReadProperty(machineKey, null, "Location", "");
            prodProfile.ProductMsiGuid = (string)ReadProperty(machineKey, null, "ProductCode", "");
            // A Release value in the registry overrides the application version, which is kept
            // only as the default.
            currVersion = (string)ReadProperty(machineKey, null, "Release", currVersion);
            // An "R" is added when missing, so "24.0" becomes "R24.0" and the name reads, e.g.,
            // "QUADATOR:" + program + ":A000:R24.0".
            if (!currVersion[0].Equals('R'))
                currVersion = 'R' + currVersion;
            productNameVersion += currVersion;

            prodProfile.ProductNameVersion = productNameVersion;
            prodProfile.ProductName = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.Product;

            Autodesk.AutoCAD.ExchangeServices.UPIData upiData = Autodesk.AutoCAD.ExchangeServices.UPIService.UPIData;
            prodProfile.ProductLine = upiData.Productline;
            prodProfile.Release = upiData.Release;

            ProductInfo prodInfo = new ProductInfo();
            prodInfo.Profile = prodProfile;
            prodInfo.Build = upiData.Build;

            return prodInfo;
        }
        
        /// <summary>
        /// Reads name from rootKey, or from subKey under it when subKey is given, and returns value
        /// when nothing is found. A string result is converted to the default's type: a default of
        /// 0 with a stored "5" returns int 5. A default of null returns the raw value unconverted,
        /// and a non-string result is returned as is.
        /// </summary>
        public object ReadProperty(RegistryKey rootKey, string subKey, string name, object value)
        {
            RegistryKey key = rootKey;
            try
            {
                if (subKey != null && key != null)
                {
                    key = rootKey.OpenSubKey(subKey);
                }

                object retvalue = null;
                if (key != null)
                {
                    retvalue = key.GetValue(name, value);
                }
                if (value == null)
                {
                    return retvalue;
                }
                string s = retvalue as string;
                if (s == null)
                {
                    if (retvalue != null)
                    {
                        return retvalue;
                    }
                    else
                    {
                        return value;
                    }
                }

                return System.ComponentModel.TypeDescriptor.GetConverter(value.GetType()).ConvertFromInvariantString(s);
            }
            finally
            {
                // Closes only a subkey this method opened; the caller's rootKey stays open.
                if (key != rootKey && key != null)
                {
                    key.Close();
                }
            }
        }

        // Executes subscribed event
        internal void OnCurrentProfileChanged()
        {
            if (CurrentProfileChanged != null)
                CurrentProfileChanged(this, new EventArgs());
        }

        public ProductProfile GetProductProfile()
        {
            // Each call rebuilds the whole profile, reading the registry again.
            return GetProdProfile().Profile;
        }

        public ProductInfo GetProductInfo()
        {
            return GetProdProfile();
        }

        public string ProductRootKey
        {
            get
            {
                return GetRegProdRootKey();
            }
        }

        // Return subaware client info
        public string SubAwareClientInfo
        {
            get
            {
                return Autodesk.AutoCAD.ApplicationServices.Application.InfoCenter.SubAwareClientInfo;
            }
        }


        // Launch subaware module
        public void LaunchSubAwareModule(short resReqId, string CourseId, string ModuleId)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.InfoCenter.LaunchSubAwareModule(resReqId, CourseId, ModuleId);
        }

        public CultureInfo CurrentUICulture()
        {
            // The culture comes from the product LCID, with user overrides enabled.
            return new CultureInfo(SystemObjects.DynamicLinker.ProductLcid, true);
        }

        /// <summary>
        /// The registry path of the current profile settings.
        /// </summary>
        public string CurrentProfileKey
        {
            get
            {                
                String ret = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.UserRegistryProductRootKey;

                // e.g azORCACADM-023F:409\QUADATOR-A000:409, parse version number from "QUADATOR-A000:409"
                String subRet = ret.Substring(ret.LastIndexOf("-", StringComparison.Ordinal) + 1);
                subRet = subRet.Substring(0, subRet.IndexOf(":", StringComparison.Ordinal));
                // The first character is dropped before parsing, e.g. "A013" gives 13 and "A000"
                // gives 0.
                int year = Convert.ToInt32(subRet.Remove(0, 1));

                if (EnableProfileBasedInfoCenter(year))
                {
                    // For an accepted value the result is the user root key plus "\Profiles\" and
                    // the current CPROFILE name.
                    ret = ret + "\\Profiles\\" +
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CPROFILE");
                    return ret;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        #endregion ICommunicationCenterConnector members

        /// <summary>
        /// This connector supplies no service URLs; both properties return null.
        /// </summary>
        public string SubAwareServiceUrl
        {
            get
            {
                return null;
            }
        }

        public string SearchServiceUrl
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Whether the infocenter settings are kept per profile
        /// for the given version number.
        /// </summary>
        private bool EnableProfileBasedInfoCenter(int currentVersion)
        {
            // Only the listed values return true; any other number, including 0, disables the
            // profile-based key.
            switch (currentVersion)
            {
                case 3:
                case 5:
                case 13:
                case 14:
                case 15:
                    return true; //profile-based infocenter

                default:
                    return false;
            }
        }
    }
}
